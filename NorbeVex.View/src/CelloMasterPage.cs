/*
 * Declares a memberless ASP.NET master page, so content pages using it get only MasterPage's
 * inherited behavior.
 */
namespace NorbeVex.View
{
    using System.Security.Principal;
    using System.Web;
    using System.Web.Security;

    using NorbeVex.Model.TenantManagement;
    using NorbeVex.Model.UserManagement;
    using NorbeVex.ServiceContracts.UserManagement;
    using NorbeVex.ServiceProxies.UserManagement;

    public class CelloMasterPage : System.Web.UI.MasterPage
    {

    }
}
