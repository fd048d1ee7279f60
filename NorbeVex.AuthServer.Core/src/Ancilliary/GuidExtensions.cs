/*
 * Adds an IsEmpty extension to Guid that is true exactly when the value equals Guid.Empty.
 */
using System;

namespace NorbeVex.AuthServer.Core.Ancilliary
{
    using System.Diagnostics;

    [DebuggerStepThrough]
    public static class GuidExtensions
    {
        public static bool IsEmpty(this Guid input)
        {
            return input == Guid.Empty;
        }
    }
}
