namespace NorbeVex.View
{
    using System;
    using System.Web.Mvc;

    /// <summary>
    /// Represents the Cello MVC view page base class.
    /// It appends the tenant theme stylesheet to the &lt;header&gt;.
    /// </summary>
    public class CelloViewPage : System.Web.Mvc.ViewPage
    {
        /// <summary>
        /// Called on the PreInit event.
        /// </summary>
        /// <param name="e">The event arguments</param>
        protected override void OnPreInit(EventArgs e)
        {
            // Base.OnPreInit is intentionally not called because the theme file is been parsed before 
            // the page init event.
        }

        /// <summary>
        /// Called on the Init event.
        /// </summary>
        /// <param name="e">The event arguments</param>
        protected override void OnInit(EventArgs e)
        {
            // The base Init runs first, so the page's controls, including Header, exist before
            // theme links are added. The view needs a server-side head element, because
            // Page.Header is null without one.
            base.OnInit(e);

            SetTheme();
        }

        /// <summary>
        /// Sets the theme stylesheet of be tenant.
        /// </summary>
        protected virtual void SetTheme()
        {
            // Get the tenant theme stylesheets path in the configuration.
            string theme = this.Html.Theme(NorbeVex.Library.UserIdentity.TenantID, NorbeVex.Library.UserIdentity.UserId, true);
            // With no theme configured, the header is left unchanged.
            if (string.IsNullOrEmpty(theme))
            {
                return;
            }

            // The theme value is a comma-separated list of stylesheet paths, and each entry
            // becomes one link, in order. Entries are used as given, without trimming; for example
            // "a.css,b.css" adds two links.
            string[] styleSheets = theme.Split(',');

            // Parse the path list and add reference to the page.
            foreach (string styleSheet in styleSheets)
            {
                System.Web.UI.HtmlControls.HtmlLink link = new System.Web.UI.HtmlControls.HtmlLink();
                link.Href = styleSheet;
                link.Attributes.Add("rel", "stylesheet");
                link.Attributes.Add("type", "text/css");
                this.Header.Controls.Add(link);
            }

        }
    }

    /// <summary>
    /// Represents the Cello MVC view page base class.
    /// </summary>
    /// <typeparam name="T">The type of model.</typeparam>
    public class CelloViewPage<T> : System.Web.Mvc.ViewPage<T>
    {
        /// <summary>
        /// Called on the PreInit event.
        /// </summary>
        /// <param name="e">The event arguments</param>
        protected override void OnPreInit(EventArgs e)
        {
            // Base.OnPreInit is intentionally not called because the theme file is been parsed before 
            // the page init event.
        }

        /// <summary>
        /// Called on the Init event.
        /// </summary>
        /// <param name="e">The event arguments</param>
        protected override void OnInit(EventArgs e)
        {
            // The theme handling here matches the non-generic CelloViewPage, so keep the two
            // classes in step.
            base.OnInit(e);

            SetTheme();
        }

        /// <summary>
        /// Sets the theme stylesheet of be tenant.
        /// </summary>
        protected virtual void SetTheme()
        {
            // Get the tenant theme stylesheets path in the configuration.
            string theme = this.Html.Theme(NorbeVex.Library.UserIdentity.TenantID, NorbeVex.Library.UserIdentity.UserId, true);
            if (string.IsNullOrEmpty(theme))
            {
                return;
            }

            string[] styleSheets = theme.Split(',');

            // Parse the path list and add reference to the page.
            foreach (string styleSheet in styleSheets)
            {
                System.Web.UI.HtmlControls.HtmlLink link = new System.Web.UI.HtmlControls.HtmlLink();
                link.Href = styleSheet;
                link.Attributes.Add("rel", "stylesheet");
                link.Attributes.Add("type", "text/css");
                this.Header.Controls.Add(link);
            }
        }
    }
}
