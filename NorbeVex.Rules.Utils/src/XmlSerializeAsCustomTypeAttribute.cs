/*
 * Marker attribute without members, usable on classes and structs only.
 */
using System;

namespace NorbeVex.Rules.Utils
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class XmlSerializeAsCustomTypeAttribute : Attribute
    {
    }
}
