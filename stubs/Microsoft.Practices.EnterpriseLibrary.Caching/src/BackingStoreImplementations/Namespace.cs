// Stand-in for Enterprise Library's Microsoft.Practices.EnterpriseLibrary.Caching.BackingStoreImplementations
// namespace (cache backing stores). The project only imports it and uses none of its types, so it holds
// nothing but this marker, which lets the project's using line stand.
namespace Microsoft.Practices.EnterpriseLibrary.Caching.BackingStoreImplementations
{
    internal static class NamespaceMarker
    {
    }
}
