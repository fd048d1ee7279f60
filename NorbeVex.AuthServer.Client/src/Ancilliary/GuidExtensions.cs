/*
 * Adds an IsEmpty extension that reports whether a Guid equals Guid.Empty.
 */
using System;

namespace NorbeVex.AuthServer.Client.Ancilliary
{
    public static class GuidExtensions
    {
        public static bool IsEmpty(this Guid input)
        {
            return input == Guid.Empty;
        }
    }
}
