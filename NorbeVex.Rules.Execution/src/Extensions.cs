/*
 * Works out an entity identifier from a type's EntityIdentifierAttribute, including one inherited
 * from a base type.
 */
using NorbeVex.Model;
using System;
using System.Linq;


namespace NorbeVex.Rules.Execution
{
    internal static class Extensions
    {
        public static string GetEntityIdentifier(this Type type)
        {
            var attributes = type.GetCustomAttributes(typeof(EntityIdentifierAttribute), true);
            if (attributes != null && attributes.Count() > 0)
            {
                var identifier = ((EntityIdentifierAttribute)attributes[0]).Name;
                // An attribute with no name falls back to the type name, so an unnamed attribute
                // on Customer gives 'Customer'. A type without the attribute gives an empty
                // string.
                return string.IsNullOrEmpty(identifier) ? type.Name : identifier;
            }

            return string.Empty;
        }
    }
}
