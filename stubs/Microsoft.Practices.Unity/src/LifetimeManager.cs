// Stand-in for the Unity 2 lifetime managers (Microsoft.Practices.Unity); each hands on to the
// Unity 5 manager of the same name, made anew for every registration.
namespace Microsoft.Practices.Unity
{
    /// <summary>
    /// Each registration gets a fresh Unity 5 manager here, so one instance can serve several
    /// registrations, which Unity 2 refuses.
    /// </summary>
    public abstract class LifetimeManager
    {
        internal abstract global::Unity.Lifetime.LifetimeManager Create();
    }

    public class ContainerControlledLifetimeManager : LifetimeManager
    {
        internal override global::Unity.Lifetime.LifetimeManager Create() { return new global::Unity.Lifetime.ContainerControlledLifetimeManager(); }
    }

    public class TransientLifetimeManager : LifetimeManager
    {
        internal override global::Unity.Lifetime.LifetimeManager Create() { return new global::Unity.Lifetime.TransientLifetimeManager(); }
    }

    public class PerThreadLifetimeManager : LifetimeManager
    {
        internal override global::Unity.Lifetime.LifetimeManager Create() { return new global::Unity.Lifetime.PerThreadLifetimeManager(); }
    }

    public class ExternallyControlledLifetimeManager : LifetimeManager
    {
        internal override global::Unity.Lifetime.LifetimeManager Create() { return new global::Unity.Lifetime.ExternallyControlledLifetimeManager(); }
    }

    public class HierarchicalLifetimeManager : LifetimeManager
    {
        internal override global::Unity.Lifetime.LifetimeManager Create() { return new global::Unity.Lifetime.HierarchicalLifetimeManager(); }
    }
}
