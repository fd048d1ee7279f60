// Stand-in for Unity 2's UnityContainerExtensions (Microsoft.Practices.Unity): the short forms the
// code calls, each passed to the full IUnityContainer members.
using System;

namespace Microsoft.Practices.Unity
{
    public static class UnityContainerExtensions
    {
        public static IUnityContainer RegisterType(this IUnityContainer container, Type from, Type to, params InjectionMember[] injectionMembers)
        {
            return container.RegisterType(from, to, null, null, injectionMembers);
        }

        public static IUnityContainer RegisterType(this IUnityContainer container, Type from, Type to, string name, params InjectionMember[] injectionMembers)
        {
            return container.RegisterType(from, to, name, null, injectionMembers);
        }

        public static IUnityContainer RegisterType(this IUnityContainer container, Type from, Type to, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
        {
            return container.RegisterType(from, to, null, lifetimeManager, injectionMembers);
        }

        public static IUnityContainer RegisterType(this IUnityContainer container, Type t, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
        {
            return container.RegisterType(t, t, null, lifetimeManager, injectionMembers);
        }

        public static IUnityContainer RegisterType(this IUnityContainer container, Type t, string name, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
        {
            return container.RegisterType(t, t, name, lifetimeManager, injectionMembers);
        }

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, params InjectionMember[] injectionMembers) where TTo : TFrom
        {
            return container.RegisterType(typeof(TFrom), typeof(TTo), null, null, injectionMembers);
        }

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, string name, params InjectionMember[] injectionMembers) where TTo : TFrom
        {
            return container.RegisterType(typeof(TFrom), typeof(TTo), name, null, injectionMembers);
        }

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers) where TTo : TFrom
        {
            return container.RegisterType(typeof(TFrom), typeof(TTo), null, lifetimeManager, injectionMembers);
        }

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, string name, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers) where TTo : TFrom
        {
            return container.RegisterType(typeof(TFrom), typeof(TTo), name, lifetimeManager, injectionMembers);
        }

        public static IUnityContainer RegisterType<T>(this IUnityContainer container, string name, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
        {
            return container.RegisterType(typeof(T), typeof(T), name, lifetimeManager, injectionMembers);
        }

        public static IUnityContainer RegisterInstance(this IUnityContainer container, Type t, object instance)
        {
            return container.RegisterInstance(t, null, instance, null);
        }

        public static IUnityContainer RegisterInstance(this IUnityContainer container, Type t, string name, object instance)
        {
            return container.RegisterInstance(t, name, instance, null);
        }

        public static IUnityContainer RegisterInstance<TInterface>(this IUnityContainer container, TInterface instance)
        {
            return container.RegisterInstance(typeof(TInterface), null, instance, null);
        }

        public static IUnityContainer RegisterInstance<TInterface>(this IUnityContainer container, string name, TInterface instance)
        {
            return container.RegisterInstance(typeof(TInterface), name, instance, null);
        }

        public static IUnityContainer RegisterInstance<TInterface>(this IUnityContainer container, TInterface instance, LifetimeManager lifetimeManager)
        {
            return container.RegisterInstance(typeof(TInterface), null, instance, lifetimeManager);
        }

        public static IUnityContainer RegisterInstance<TInterface>(this IUnityContainer container, string name, TInterface instance, LifetimeManager lifetimeManager)
        {
            return container.RegisterInstance(typeof(TInterface), name, instance, lifetimeManager);
        }

        public static bool IsRegistered(this IUnityContainer container, Type t)
        {
            return container.IsRegistered(t, null);
        }

        public static object Resolve(this IUnityContainer container, Type t)
        {
            return container.Resolve(t, null);
        }

        public static T Resolve<T>(this IUnityContainer container)
        {
            return (T)container.Resolve(typeof(T), null);
        }

        public static T Resolve<T>(this IUnityContainer container, string name)
        {
            return (T)container.Resolve(typeof(T), name);
        }
    }
}
