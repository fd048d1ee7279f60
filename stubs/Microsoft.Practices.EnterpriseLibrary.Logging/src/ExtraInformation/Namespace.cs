// Stand-in for Enterprise Library's Microsoft.Practices.EnterpriseLibrary.Logging.ExtraInformation namespace
// (providers of extra entry details). The project only imports it and uses none of its types, so it
// holds nothing but this marker, which lets the project's using line stand.
namespace Microsoft.Practices.EnterpriseLibrary.Logging.ExtraInformation
{
    internal static class NamespaceMarker
    {
    }
}
