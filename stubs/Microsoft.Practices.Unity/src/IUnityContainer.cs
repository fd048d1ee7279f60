// Stand-in for the Unity 2 container interface (Microsoft.Practices.Unity), with the members the code calls.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Unity
{
    public interface IUnityContainer : IDisposable
    {
        IUnityContainer RegisterType(Type from, Type to, string name, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers);

        IUnityContainer RegisterInstance(Type t, string name, object instance, LifetimeManager lifetime);

        object Resolve(Type t, string name);

        IEnumerable<object> ResolveAll(Type t);

        bool IsRegistered(Type t, string name);

        IUnityContainer CreateChildContainer();
    }
}
