using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace NorbeVex.Rules.Utils
{
    /// <summary>
    /// Creates objects by reflection, fills them from named values, and builds types whose
    /// public fields are the names of a set of values.
    /// </summary>
    public static class DynamicType
    {
        private static readonly ModuleBuilder module = AppDomain.CurrentDomain
            .DefineDynamicAssembly(new AssemblyName("NorbeVex.Rules.DynamicTypes"), AssemblyBuilderAccess.Run)
            .DefineDynamicModule("NorbeVex.Rules.DynamicTypes");

        private static int typeCount;

        /// <summary>
        /// Creates an instance through the type's parameterless constructor, public or not.
        /// </summary>
        public static object CreateInstance(Type type)
        {
            return Activator.CreateInstance(type, true);
        }

        /// <summary>
        /// Creates an instance and sets each of its writable properties and fields whose name is a
        /// key of the values, converting the value to the member's type.
        /// </summary>
        public static object CreateInstance(Type type, IDictionary<string, object> values)
        {
            object instance = CreateInstance(type);
            foreach (KeyValuePair<string, object> pair in values)
            {
                PropertyInfo property = type.GetProperty(pair.Key, BindingFlags.Public | BindingFlags.Instance);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(instance, Convert(pair.Value, property.PropertyType), null);
                    continue;
                }

                FieldInfo field = type.GetField(pair.Key, BindingFlags.Public | BindingFlags.Instance);
                if (field != null && !field.IsInitOnly)
                {
                    field.SetValue(instance, Convert(pair.Value, field.FieldType));
                }
            }

            return instance;
        }

        /// <summary>
        /// Builds a new class with one public field a value, typed as the value (object when null).
        /// </summary>
        public static Type CreateType(string typeName, IDictionary<string, object> values)
        {
            lock (module)
            {
                TypeBuilder builder = module.DefineType(typeName + "_" + (++typeCount), TypeAttributes.Public | TypeAttributes.Class);
                foreach (KeyValuePair<string, object> pair in values)
                {
                    builder.DefineField(pair.Key, pair.Value == null ? typeof(object) : pair.Value.GetType(), FieldAttributes.Public);
                }

                return builder.CreateType();
            }
        }

        /// <summary>
        /// Invokes a constructor, public or not, with the parameters.
        /// </summary>
        public static object InvokeConstructor(ConstructorInfo constructor, object[] parameters)
        {
            return constructor.Invoke(parameters);
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }

            Type target = Nullable.GetUnderlyingType(type) ?? type;
            return target.IsEnum ? Enum.Parse(target, value.ToString(), true) : System.Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
