using System.Collections.Generic;
using System.Diagnostics;

namespace NorbeVex.AuthServer.Core.Ancilliary
{
    [DebuggerStepThrough]
    public static class GenericExtensions
    {
        public static bool Equals<T>(this T obj)
        {
            return EqualityComparer<T>.Default.Equals(obj, default(T));
        }
    }
}
