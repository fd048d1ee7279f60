/*
 * Marker attribute with no data, applicable to a property at most once.
 */
using System;

namespace NorbeVex.Library
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class IgnoreAttribute : Attribute
    {
    }
}
