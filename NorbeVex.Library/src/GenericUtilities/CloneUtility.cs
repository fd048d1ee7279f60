/*
 * Copy recurses through array elements and through the fields of every class in the source's
 * hierarchy, sharing one identity-keyed table per DeepClone call. Each reference-type copy enters
 * that table before its contents are filled, so a cycle such as a node pointing to itself ends at
 * the copy already made.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace NorbeVex.GenericUtilities
{
    /// <summary>
    /// Deep copies of any object graph, made field by field: shared references and cycles are
    /// copied once, strings and delegates are shared.
    /// </summary>
    public static class CloneUtility
    {
        public static object DeepClone(object source)
        {
            // A fresh table for each call, so copies made by separate calls never share objects.
            return Copy(source, new Dictionary<object, object>(new ReferenceComparer()));
        }

        private static object Copy(object source, Dictionary<object, object> copies)
        {
            if (source == null)
            {
                return null;
            }

            Type type = source.GetType();
            if (type.IsPrimitive || type.IsEnum || source is string || source is Delegate || source is Type || type == typeof(decimal) || type == typeof(DateTime))
            {
                return source;
            }

            object copy;
            // Value types are neither looked up nor stored in the table, so each one met is copied
            // anew.
            if (!type.IsValueType && copies.TryGetValue(source, out copy))
            {
                return copy;
            }

            Array array = source as Array;
            if (array != null)
            {
                Array arrayCopy = (Array)array.Clone();
                copies[source] = arrayCopy;
                // Array.Clone gave a shallow copy; only one-dimensional arrays of non-primitive
                // elements then get their elements copied, so a multidimensional array keeps the
                // source's element references.
                if (!type.GetElementType().IsPrimitive && array.Rank == 1)
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(Copy(array.GetValue(i), copies), i);
                    }
                }

                return arrayCopy;
            }

            // No constructor or field initializer runs; every field is then set from the source
            // below.
            copy = FormatterServices.GetUninitializedObject(type);
            if (!type.IsValueType)
            {
                copies[source] = copy;
            }

            for (Type current = type; current != null; current = current.BaseType)
            {
                // DeclaredOnly together with the BaseType walk reads each field once, including
                // private fields of base classes that GetFields on the derived type would not
                // return.
                foreach (FieldInfo field in current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    field.SetValue(copy, Copy(field.GetValue(source), copies));
                }
            }

            return copy;
        }

        /// <summary>
        /// Compares by identity, not Equals, so two equal but distinct objects each get their own
        /// copy, and an overridden GetHashCode is never called.
        /// </summary>
        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            int IEqualityComparer<object>.GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
