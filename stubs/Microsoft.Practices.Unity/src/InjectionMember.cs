// Stand-in for Unity 2's InjectionMember and InjectionConstructorAttribute (Microsoft.Practices.Unity).
using System;

namespace Microsoft.Practices.Unity
{
    /// <summary>
    /// A member given with a registration. The stand-in lets it act on each object resolved through
    /// that registration (interception wraps it in a proxy); the others are handed the result.
    /// </summary>
    public abstract class InjectionMember
    {
        public virtual object OnResolved(IUnityContainer container, Type type, object instance, InjectionMember[] members)
        {
            return instance;
        }
    }

    /// <summary>
    /// Marks the constructor to build with. Unity 5 takes the constructor with the most
    /// parameters it can resolve, which is the marked one for every class that carries it here
    /// (each has a single public constructor).
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor)]
    public sealed class InjectionConstructorAttribute : Attribute
    {
    }
}
