namespace NorbeVex.View.Controls
{
    using System.Collections.Generic;
    using System.Web.Mvc;

    /// <summary>
    /// What every Cello form control holds: the helper it renders with, its name, value and
    /// attributes (as a dictionary or as a ready attribute string) and the privilege needed to see it.
    /// </summary>
    public abstract class BaseControl : IControl
    {
        /// <summary>
        /// Attribute set to false on a control the user may see but not edit.
        /// </summary>
        protected const string EditabilityAttribute = "data-editable";

        public HtmlHelper HtmlHelper { get; set; }

        public string Name { get; set; }

        public Dictionary<string, object> HtmlAttributes { get; set; }

        public string HtmlAttributeString { get; set; }

        public object Value { get; set; }

        public string RequiredPermissionForVisibility { get; set; }

        public abstract string Render();
    }
}
