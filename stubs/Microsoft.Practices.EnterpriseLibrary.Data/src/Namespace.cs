// Stand-in for Enterprise Library's Microsoft.Practices.EnterpriseLibrary.Data namespace. The files that import
// it use none of its types: their Database comes from NorbeVex.Library.DataAccessLayer, and a Database here
// would make that name ambiguous where both are imported. It holds nothing but this marker, which lets
// the project's using lines stand.
namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    internal static class NamespaceMarker
    {
    }
}
