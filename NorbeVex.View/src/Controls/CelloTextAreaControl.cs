namespace NorbeVex.View.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Mvc.Html;
    using NorbeVex.ServiceProxies.AccessControlManagement;


    /// <summary>
    /// Generates Textarea control
    /// </summary>
    public class CelloTextAreaControl : BaseControl
    {
        /// <summary>
        /// Gets or sets the number of rows.
        /// </summary>
        /// <value>
        /// The number of rows.
        /// </value>
        public int NoOfRows { get; set; }
        /// <summary>
        /// Gets or sets the number of columns.
        /// </summary>
        /// <value>
        /// The number of columns.
        /// </value>
        public int NoOfColumns { get; set; } 
        /// <summary>
        /// Gets or sets the required permissions for editbaility.
        /// </summary>
        /// <value>
        /// The required permissions for editbaility.
        /// </value>
        public string RequiredPermissionsForEditbaility { get; set; } 


        /// <summary>
        /// Initializes a new instance of the < see cref="CelloTextAreaControl" /> class.
        /// </summary>
        /// <param name="htmlHelper">The HTML helper.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <param name="htmlAttributes">The HTML attributes.</param>
        public CelloTextAreaControl(HtmlHelper htmlHelper, string name, object value) : this(htmlHelper, name, value, null) { }

        public CelloTextAreaControl(HtmlHelper htmlHelper, string name, object value, Dictionary<string, object> htmlAttributes)
        {
            this.HtmlHelper = htmlHelper;
            this.Name = name;
            this.Value = value;
            this.HtmlAttributes = htmlAttributes;
        }

        /// <summary>
        /// Initializes a new instance of the CelloTextAreaControl class.
        /// </summary>
        /// <param name="htmlHelper">The HTML helper.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <param name="noOfRows">The no of rows.</param>
        /// <param name="noOfColumns">The no of columns.</param>
        /// <param name="htmlAttributes">The HTML attributes.</param>
        /// <param name="requiredPermissionForVisibility">The required permission for visibility.</param>
        /// <param name="requiredPermissionForEditability">The required permission for editability.</param>
        public CelloTextAreaControl(HtmlHelper htmlHelper, string name, object value, int noOfRows, int noOfColumns, Dictionary<string, object> htmlAttributes, string requiredPermissionForVisibility, string requiredPermissionForEditability)
        {
            this.HtmlHelper = htmlHelper;
            this.Name = name;
            this.Value = value;
            this.NoOfColumns = noOfColumns;
            this.NoOfRows = noOfRows;
            this.HtmlAttributes = htmlAttributes;
            this.RequiredPermissionForVisibility = requiredPermissionForVisibility;
            this.RequiredPermissionsForEditbaility = requiredPermissionForEditability;
        }

        /// <summary>
        /// Renders this instance.
        /// </summary>
        /// <returns>Textarea Control</returns>
        public override string Render()
        {
            string str = string.Empty;
            if (this.RequiredPermissionForVisibility != null)
            {
                if (!AccessControlProxy.CheckPermission(this.RequiredPermissionForVisibility))
                {
                    // Without view rights nothing is rendered, not even a hidden value. Any
                    // existing value for this field is therefore not posted back.
                    return str;
                }
            }

            if (this.RequiredPermissionsForEditbaility != null && !AccessControlProxy.CheckPermission(this.RequiredPermissionsForEditbaility))
            {
                var attributes = this.HtmlAttributes != null ? new Dictionary<string, object>(this.HtmlAttributes) : new Dictionary<string, object>();
                attributes["readonly"] = "readonly";
                this.HtmlAttributes = attributes;
            }

            // If either dimension is below 1, the overload without rows and columns is used. For
            // example, 5 rows and 0 columns falls back to the default size. The four-argument
            // constructor leaves both at 0, so it always takes this branch.
            if (this.NoOfColumns < 1 || this.NoOfRows < 1)
            {
                // The value is converted with the current culture, so numbers and dates appear in
                // the user's regional format.
                str = HtmlHelper.TextArea(this.Name, Convert.ToString(this.Value, CultureInfo.CurrentCulture), this.HtmlAttributes).ToHtmlString();
            }
            else
            {
                // Explicit size, used only when both rows and columns are at least 1.
                str = HtmlHelper.TextArea(this.Name, Convert.ToString(this.Value, CultureInfo.CurrentCulture), this.NoOfRows, this.NoOfColumns, this.HtmlAttributes).ToHtmlString();
            }
            return str;
        }

    }
}
