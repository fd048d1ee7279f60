namespace NorbeVex.View
{
    using System;
    using System.Web;
    using System.Web.Mvc;
    using NorbeVex.Model;
    using NorbeVex.View;
    using NorbeVex.Library;
    using NorbeVex.ServiceProxies.SettingsManagement;

   /// <summary>
    /// View Engine for multi tenant support.
    /// </summary>
    public class MultiTenantViewEngine : WebFormViewEngine
    {
        /// <summary>
        /// Finds the view.
        /// </summary>
        /// <param name="controllerContext">The controller context.</param>
        /// <param name="viewName">Name of the view.</param>
        /// <param name="masterName">Name of the master view.</param>
        /// <param name="useCache">if set to <c>true</c> [use cache].</param>
        /// <returns>The view engine result.</returns>
        public override ViewEngineResult FindView(ControllerContext controllerContext, string viewName, string masterName, bool useCache)
        {
            // Pure pass-through; the tenant-specific path lookup happens in CreateView.
            return base.FindView(controllerContext, viewName, masterName, useCache);
        }

        /// <summary>
        /// Creates the view.
        /// </summary>
        /// <param name="controllerContext">The controller context.</param>
        /// <param name="viewPath">The view path.</param>
        /// <param name="masterPath">The master path.</param>
        protected override IView CreateView(ControllerContext controllerContext, string viewPath, string masterPath)
        {
            if (!string.IsNullOrEmpty(UserIdentity.TenantID))
            {
                // For example, "~/Views/Home/Index.aspx" with tenant "t1" becomes
                // "~/Views/Home/t1/Index.aspx".
                int lastSlashIndex = viewPath.LastIndexOf('/');
                // A path with no slash, or with a slash only at the start, keeps the shared view.
                if (lastSlashIndex > 0)
                {
                    string tenantSpecificViewPath = viewPath.Substring(0, lastSlashIndex) + "/" + UserIdentity.TenantID + viewPath.Substring(lastSlashIndex, viewPath.Length - lastSlashIndex);

                    // When no tenant-specific file exists, the shared view path is used.
                    if (base.FileExists(controllerContext, tenantSpecificViewPath))
                    {
                        viewPath = tenantSpecificViewPath;
                    }
                }
            }

            return base.CreateView(controllerContext, viewPath, masterPath);
        }
    }
}
