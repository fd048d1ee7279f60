/*
 * Reads a tenant id and tenant name for a given entity from a request cookie, and can expire that
 * cookie. The cookie value holds '^'-separated entries of three '~'-separated fields: entity id,
 * tenant id and tenant name. GetCookieValueAt returns one field from the first entry whose entity
 * id matches.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using NorbeVex.Library;
using NorbeVex.ServiceProxies.TenantManagement;
using System.Net.Http;
 
public static class TenantContext
{
    public const string TenantContextCookieName = "TenantContextCookie";
    public static string GetTenantId(string entityId)
    {
        string tenantId = GetCookieValueAt(entityId, 1);
        // The cookie comes from the client: it names a tenant only when that tenant is a child
        // of the signed-in user's tenant; any other id falls back to the user's own tenant.
        if (!string.IsNullOrEmpty(tenantId) && !string.IsNullOrEmpty(UserIdentity.TenantID)
            && TenantRelationProxy.GetAllChildTenants(UserIdentity.TenantID).ContainsKey(tenantId))
            return tenantId;
        else
            return UserIdentity.TenantID;
    }

    public static string GetTenantName(string entityId)
    {
        string tenantName = GetCookieValueAt(entityId, 2);
        return tenantName;
    }

    /// <summary>
    /// Returns an empty string when the cookie is missing or empty, or when no three-field entry
    /// matches. For example, "A~T1~Acme^B~T2~Beta" with entity "B" and index 2 gives "Beta".
    /// </summary>
    private static string GetCookieValueAt(string entityId, int index)
    {
        HttpCookie cookie = HttpContext.Current.Request.Cookies[TenantContextCookieName];
        if (cookie != null && !string.IsNullOrEmpty(cookie.Value))
        {
            string cookieValue = cookie.Value;
            string[] tenantContext = cookieValue.Split('^');
            if (tenantContext.Length > 0)
            {
                foreach (string str in tenantContext)
                {
                    string[] strTenantContext = str.Split('~');
                    if (strTenantContext.Length == 3 && strTenantContext[0] == entityId)
                    {
                        return strTenantContext[index];
                    }
                }
            }

        }
        return string.Empty;
    }

    public static void Clear()
    {
        HttpResponse response = HttpContext.Current.Response;
        HttpCookie cookie = new HttpCookie(TenantContextCookieName);
        // A past expiry on a cookie with the same name makes the browser discard its stored copy.
        cookie.Expires = DateTime.Now.AddDays(-365);
        response.Cookies.Add(cookie);
    }
}
