// Stand-in for Enterprise Library's Microsoft.Practices.EnterpriseLibrary.Common.Configuration.Design namespace
// (design-time support). The project only imports it and uses none of its types, so it holds nothing
// but this marker, which lets the project's using lines stand.
namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration.Design
{
    internal static class NamespaceMarker
    {
    }
}
