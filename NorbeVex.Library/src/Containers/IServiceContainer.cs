using System;
using Microsoft.Practices.Unity;

namespace NorbeVex.Library.Containers
{

    /// <summary>
    /// Container for registering the types for Services
    /// </summary>
    public interface IServiceContainer
    {
        /// <summary>
        /// Adds an a new [from, interface] => to. 
        /// </summary>
        /// <typeparam name="TFrom"></typeparam>
        /// <typeparam name="TTo"></typeparam>
        /// <param name="interfaceType">The type of the interface to be associated.</param>
        /// <param name="implementation">Derived Type to be added</param>
        void RegisterType<TFrom, TTo>(TFrom interfaceType, TTo implementation)
        where TFrom : Type
        where TTo : Type, TFrom;

        void RegisterType(Type from, Type to, string name, LifetimeManager lifetimeManager = null);

        void RegisterType<TFrom, TTo>(string name, LifetimeManager lifetimeManager = null)
            where TTo : TFrom;

        /// <summary>
        /// Unlike IDALContainer, name has no default on this and the next overload, so callers
        /// always pass one.
        /// </summary>
        void RegisterType<T>(string name, LifetimeManager lifetimeManager = null);

        void RegisterType(Type t, string name, LifetimeManager lifetimeManager = null);

        void RegisterInstance(Type t, object instance, string name = null, LifetimeManager lifetime = null);

        /// <summary>
        /// Name precedes the instance here, the reverse of IDALContainer's overload.
        /// </summary>
        void RegisterInstance<TInterface>(string name, TInterface instance, LifetimeManager lifetimeManager = null);

        /// <summary>
        /// T occurs in no parameter, so it can't be inferred and must be written at each call.
        /// </summary>
        void RegisterInstance<T>(Type t, object instance);

        /// <summary>
        /// Resolves an Instance of the specified type.
        /// </summary>
        T Resolve<T>(string registrationName = null);

        /// <summary>
        /// Resolves an Instance of the specified type.
        /// </summary>
        object Resolve(Type interfaceType, string registrationName = null);
    }
}
