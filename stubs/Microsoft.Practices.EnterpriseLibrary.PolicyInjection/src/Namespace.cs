// Stand-in for Enterprise Library's Microsoft.Practices.EnterpriseLibrary.PolicyInjection namespace. The
// PolicyInjector the project's PolicyInjectionInstanceProvider would use needs Unity 2 interception to do
// its work, so it is not here; this marker lets the project's using lines stand.
namespace Microsoft.Practices.EnterpriseLibrary.PolicyInjection
{
    internal static class NamespaceMarker
    {
    }
}
