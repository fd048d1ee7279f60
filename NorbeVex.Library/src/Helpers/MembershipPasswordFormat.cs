/*
 * Lists three password storage formats, Clear, Hashed and Encrypted, with fixed numeric values 0,
 * 1 and 2.
 */
using System.ServiceModel;
using System.Security.Principal;
using System.Web;
using System.Web.Configuration;
using System.Transactions;
using System.Web.Hosting;
using System.Web.UI.WebControls;
using NorbeVex.Library;

namespace NorbeVex.Library.Helpers
{
    public enum MembershipPasswordFormat
    {
        Clear = 0,
        Hashed = 1,
        Encrypted = 2
    }
}
