/*
 * Sets the tenant's chosen master page on Web Forms pages. Init hooks PreRequestHandlerExecute,
 * and when the request handler is a Page, page_PreInit is attached to it. page_PreInit reads the
 * tenant settings and, when they hold a MasterPage attribute, assigns it as the page's
 * MasterPageFile.
 */
namespace NorbeVex.View
{
    using System;
    using System.Web;
    using System.Web.UI;
    using NorbeVex.Model.SettingsManagement;
    using NorbeVex.ServiceProxies.SettingsManagement;
    using NorbeVex.Library;

    /// <summary>
    /// Applies the tenant specific master page to Web Forms pages.
    /// </summary>
    public class PageLayoutModule : IHttpModule
    {
        private const string MasterPage = "MasterPage";
        #region IHttpModule Members

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Begin Request event
        /// </summary>
        public void Init(HttpApplication context)
        {
            context.PreRequestHandlerExecute += new EventHandler(context_PreRequestHandlerExecute);
        }

        private void context_PreRequestHandlerExecute(object sender, EventArgs e)
        {
            Page page = HttpContext.Current.Handler as Page;
            if (page != null)
            {
                // MasterPageFile can only be changed in PreInit or earlier, so the handler is
                // attached here, before the page lifecycle starts.
                page.PreInit += new EventHandler(page_PreInit);
            }
        }

        private void page_PreInit(object sender, EventArgs e)
        {
            Page page = sender as Page;
            if (page == null)
            {
                return;
            }

            TenantSetting setting = TenantSettingsProxy.GetTenantSettings(UserIdentity.TenantID);
            // If any level of this chain is missing, the page keeps its declared master page.
            if (setting != null && setting.Setting != null && setting.Setting.Attributes != null && setting.Setting.Attributes.ContainsKey(MasterPage))
            {
                page.MasterPageFile = setting.Setting.Attributes[MasterPage];
            }
        }

        #endregion
    }
}
