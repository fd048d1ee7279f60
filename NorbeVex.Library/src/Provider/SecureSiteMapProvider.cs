/*
 * Filters site map nodes by calling UISecurityManager.CheckPermission with each node's URL, unless
 * the request sets the skip flag.
 */
using NorbeVex.Library;
using System;
using System.Web;

namespace NorbeVex.Library.Provider
{
	public class SecureSiteMapProvider : System.Web.XmlSiteMapProvider
	{
		public override bool IsAccessibleToUser(System.Web.HttpContext context, System.Web.SiteMapNode node)
		{			
			if(context.Items[SkipSecurityContextKey]!=null && context.Items[SkipSecurityContextKey].ToString().Equals("true"))
			{
				return true;
			}

			string url = node.Url;

			if (string.IsNullOrWhiteSpace(url))
			{
				return false;
			}

			// Strips every tilde, so ~/Admin/Users.aspx is checked as /Admin/Users.aspx.
			url = url.Replace("~","");
			return UISecurityManager.CheckPermission(url);
		}

		public const string SkipSecurityContextKey = "SecureSiteMap_SkipSecurity";
    }
}
