// Stand-in for Unity 2's UnityContainer (Microsoft.Practices.Unity): registrations and resolving
// are handed on to a Unity 5 container; the injection members given with a registration act on
// each object resolved through it.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Unity
{
    public class UnityContainer : IUnityContainer
    {
        private readonly global::Unity.IUnityContainer inner;

        private readonly UnityContainer parent;

        private readonly Dictionary<Tuple<Type, string>, InjectionMember[]> members = new Dictionary<Tuple<Type, string>, InjectionMember[]>();

        public UnityContainer()
            : this(new global::Unity.UnityContainer(), null)
        {
        }

        private UnityContainer(global::Unity.IUnityContainer inner, UnityContainer parent)
        {
            this.inner = inner;
            this.parent = parent;
            // Classes built by the container may take the container itself, as in Unity 2.
            inner.RegisterInstance(typeof(IUnityContainer), null, this, new global::Unity.Lifetime.ExternallyControlledLifetimeManager());
        }

        public IUnityContainer RegisterType(Type from, Type to, string name, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
        {
            name = string.IsNullOrEmpty(name) ? null : name;
            var lifetime = lifetimeManager == null ? null : (global::Unity.Lifetime.ITypeLifetimeManager)lifetimeManager.Create();
            inner.RegisterType(from, to ?? from, name, lifetime);
            SetMembers(from, name, injectionMembers);
            return this;
        }

        public IUnityContainer RegisterInstance(Type t, string name, object instance, LifetimeManager lifetime)
        {
            name = string.IsNullOrEmpty(name) ? null : name;
            var manager = (lifetime == null ? null : lifetime.Create() as global::Unity.Lifetime.IInstanceLifetimeManager)
                ?? new global::Unity.Lifetime.ContainerControlledLifetimeManager();
            inner.RegisterInstance(t, name, instance, manager);
            SetMembers(t, name, null);
            return this;
        }

        public object Resolve(Type t, string name)
        {
            name = string.IsNullOrEmpty(name) ? null : name;
            var result = inner.Resolve(t, name);
            var found = FindMembers(t, name);
            if (found != null)
            {
                foreach (var member in found)
                {
                    // Members act only on the object this call returns, not on the dependencies
                    // the inner container builds for it, unlike Unity 2, which applies them
                    // whenever the registration is built.
                    result = member.OnResolved(this, t, result, found);
                }
            }

            return result;
        }

        public IEnumerable<object> ResolveAll(Type t)
        {
            // Results here skip the registrations' injection members, so no interception proxy
            // wraps them, unlike Unity 2.
            return global::Unity.UnityContainerExtensions.ResolveAll(inner, t);
        }

        public bool IsRegistered(Type t, string name)
        {
            return inner.IsRegistered(t, string.IsNullOrEmpty(name) ? null : name);
        }

        public IUnityContainer CreateChildContainer()
        {
            return new UnityContainer(inner.CreateChildContainer(), this);
        }

        public void Dispose()
        {
            inner.Dispose();
        }

        private void SetMembers(Type t, string name, InjectionMember[] injectionMembers)
        {
            lock (members)
            {
                // A new registration replaces the old one, members included.
                if (injectionMembers != null && injectionMembers.Length > 0)
                    members[Tuple.Create(t, name)] = injectionMembers;
                else
                    members.Remove(Tuple.Create(t, name));
            }
        }

        private InjectionMember[] FindMembers(Type t, string name)
        {
            InjectionMember[] found;
            lock (members)
            {
                if (members.TryGetValue(Tuple.Create(t, name), out found))
                    return found;
            }

            // A registration made in a parent is seen through its children.
            return parent != null ? parent.FindMembers(t, name) : null;
        }
    }
}
