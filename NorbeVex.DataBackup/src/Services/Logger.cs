/*
 * Formats messages with the invariant culture and writes them, and full exception text, to the
 * General log category through LogService.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace NorbeVex.DataBackup.Services
{
    internal static class Logger
    {
        /// <summary>
        /// message is a composite format string filled from args, e.g. "Copying [{0}] " with the
        /// query text.
        /// </summary>
        internal static void Trace(string message, params object[] args)
        {
            string text = String.Format(
               CultureInfo.InvariantCulture,
               message, args);
            NorbeVex.Library.LogService.Write("General", text);
        }

        internal static void Debug(Exception ex)
        {
            NorbeVex.Library.LogService.Write("General", ex.ToString());
        }
    }
}
