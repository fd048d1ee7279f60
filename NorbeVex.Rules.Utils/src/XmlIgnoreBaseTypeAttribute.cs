/*
 * Marker attribute with no data, allowed only on classes and structs; its presence alone carries
 * the meaning.
 */
using System;

namespace NorbeVex.Rules.Utils
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class XmlIgnoreBaseTypeAttribute : Attribute
    {
        public XmlIgnoreBaseTypeAttribute()
        {
        }
    }
}
