/*
 * Loads an assembly from a file and returns one new instance of each public, non-abstract class in
 * it that implements interface T, created through DynamicType.CreateInstance. Errors are logged
 * through the optional LogSession rather than thrown, and the list keeps whatever was built before
 * a failure.
 */
using System;
using System.Linq;
using System.Reflection;

namespace NorbeVex.Rules.Utils
{
    public static class PluginLoader
    {
        public static PluginList<T> LoadPlugins<T>(string file, LogSession Log)
        {
            var list = new PluginList<T>();
            var asm = default(Assembly);

            try
            {
                // Assembly.LoadFile requires an absolute path.
                asm = Assembly.LoadFile(file);
            }

            catch (Exception ex)
            {
                if (Log != null)
                {
                    Log.Exception(ex, "while reading plugin dll!");
                }
            }

            try
            {
                // If loading failed, asm is still null, so this throws and the catch below logs
                // it, leaving the list empty.
                foreach (var type in asm.GetTypes())
                {

                    // GetInterfaces lists only interfaces, so a T that is a class never matches
                    // and nothing is loaded.
                    if (type.IsClass
                        && !type.IsAbstract
                        && !type.IsNotPublic
                        && type.GetInterfaces().Contains(typeof(T)))
                    {
                        T func = (T)DynamicType.CreateInstance(type);
                        list.Add(func);
                    }
                }
            }

            catch (Exception ex)
            {
                if (Log != null)
                {
                    Log.Exception(ex, "while loading plugins from dll!");
                }
            }

            return list;
        }
    }
}
