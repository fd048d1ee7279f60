namespace NorbeVex.View.Controls
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Mvc.Html;
    using NorbeVex.ServiceProxies.AccessControlManagement;


    /// <summary>
    /// Text box that is hidden without view rights. Without edit rights it is replaced by a
    /// read-only label plus a hidden input carrying the same value.
    /// </summary>
    public class CelloTextBoxControl : BaseControl
    {
        /// <summary>
        /// The label prefix for cloning the TextboxControl
        /// </summary>
        private const string LabelPrefix="Lbl_";

        /// <summary>
        /// Gets or sets the required permissions for editbaility.
        /// </summary>
        /// <value>
        /// The required permissions for editbaility.
        /// </value>
        public string RequiredPermissionsForEditbaility { get; set; }



        /// <summary>
        /// Initializes a new instance of the < see cref="CelloTextBoxControl" /> class.
        /// </summary>
        /// <param name="htmlHelper">The HTML helper.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <param name="htmlAttributes">The HTML attributes.</param>
        public CelloTextBoxControl(HtmlHelper htmlHelper, string name, object value, Dictionary<string, object> htmlAttributes)
        {
            this.HtmlHelper = htmlHelper;
            this.Name = name;
            this.Value = value;
            this.HtmlAttributes = htmlAttributes;
        }

        /// <summary>
        /// Initializes a new instance of the CelloTextBoxControl class.
        /// </summary>
        /// <param name="htmlHelper">The HTML helper.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <param name="htmlAttributes">The HTML attributes.</param>
        /// <param name="requiredPermissionForVisibility">The required permission for visibility.</param>
        /// <param name="requiredPermissionForEditability">The required permission for editability.</param>
        public CelloTextBoxControl(HtmlHelper htmlHelper, string name, object value, Dictionary<string, object> htmlAttributes, string requiredPermissionForVisibility, string requiredPermissionForEditability)
        {
            this.HtmlHelper = htmlHelper;
            this.Name = name;
            this.Value = value;
            this.HtmlAttributes = htmlAttributes;
            this.RequiredPermissionForVisibility = requiredPermissionForVisibility;
            this.RequiredPermissionsForEditbaility = requiredPermissionForEditability;
        }

        /// <summary>
        /// Renders this instance.
        /// </summary>
        /// <returns>TextBox Control</returns>
        public override string Render()
        {

            if (this.RequiredPermissionForVisibility != null)
            {
                if (!AccessControlProxy.CheckPermission(RequiredPermissionForVisibility))
                {
                    // Hidden fields render nothing at all, unlike the radio button, which keeps a
                    // hidden value.
                    return string.Empty;
                }
            }
            if (AccessControlProxy.CheckPermission(RequiredPermissionsForEditbaility))
            {
                // Users with edit rights get an ordinary editable text box.
                return this.HtmlHelper.TextBox(this.Name, this.Value, this.HtmlAttributes).ToHtmlString();
            }
            StringBuilder builder = new StringBuilder();
            // The label's id gets the "Lbl_" prefix so it does not clash with the hidden input's
            // name. For example, Name "City" gives the label id "Lbl_City". The same attribute
            // dictionary is passed to the label.
            CelloLabelControl cloneControl = new CelloLabelControl(HtmlHelper, LabelPrefix + Name, Value, HtmlAttributes);
            // The hidden input keeps the value in the form post while the label only displays it.
            builder.Append(this.HtmlHelper.Hidden(Name, Value));
            builder.Append(cloneControl.Render());
            return builder.ToString();
        }
    }
}
