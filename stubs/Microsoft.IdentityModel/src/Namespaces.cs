// Stand-in for WIF 3.5 (Microsoft.IdentityModel): namespaces the code imports without calling any of
// their types. Each holds a marker only, so that those using lines compile.
namespace Microsoft.IdentityModel
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.IdentityModel.Web
{
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.IdentityModel.Web.Configuration
{
    internal static class NamespaceMarker
    {
    }
}
