/*
 * Static entry point that hands every lookup, whether by interface type, by generic type or
 * through Resolve, to one shared container instance.
 */
using System;
using NorbeVex.Library.Containers;

namespace NorbeVex.Library.DataAccessLayer
{
    /// <summary>
    /// Resolves DAL implementations through the "DataAccess" containers of the unity configuration.
    /// </summary>
    public static class DALImplementationFactory
    {
        /// <summary>
        /// Initialized once, before the class is first used, and shared by all three methods.
        /// </summary>
        private static readonly SingletonDALContainer container = new SingletonDALContainer();

        public static object GetDALImplementation(Type interfaceType)
        {
            return container.GetDALImplementation(interfaceType);
        }

        public static T GetDALImplementation<T>() where T : class
        {
            return container.GetDALImplementation<T>();
        }

        public static T Resolve<T>() where T : class
        {
            return container.Resolve<T>();
        }
    }
}
