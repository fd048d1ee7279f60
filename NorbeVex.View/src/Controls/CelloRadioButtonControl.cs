namespace NorbeVex.View.Controls
{
    using System.Collections.Generic;
    using System.Web;
    using System.Web.Mvc;
    using System.Web.Mvc.Html;
    using NorbeVex.ServiceProxies.AccessControlManagement;

    /// <summary>
    /// Generates Radio button control
    /// </summary>
    public class CelloRadioButtonControl : BaseControl
    {
        /// <summary>
        /// Gets or sets the required permissions for editbaility.
        /// </summary>
        /// <value>
        /// The required permissions for editbaility.
        /// </value>
        public string RequiredPermissionsForEditbaility { get; set; } 
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CelloRadioButtonControl"/> is checked.
        /// </summary>
        /// <value>
        ///   <c>true</c> if checked; otherwise, <c>false</c>.
        /// </value>
        public bool IsChecked { get; set; }

        /// <summary>
        /// Initializes a new instance of the < see cref="CelloRadioButtonControl" /> class.
        /// </summary>
        /// <param name="htmlHelper">The HTML helper.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <param name="isChecked">if set to <c>true</c> [is checked].</param>
        /// <param name="htmlAttributes">The HTML attributes.</param>
        public CelloRadioButtonControl(HtmlHelper htmlHelper, string name, object value, bool isChecked) : this(htmlHelper, name, value, isChecked, new Dictionary<string, object>()) { }

        public CelloRadioButtonControl(HtmlHelper htmlHelper, string name, object value, bool isChecked, Dictionary<string, object> htmlAttributes)
        {
            this.HtmlHelper = htmlHelper;
            this.Name = name;
            this.Value = value;
            this.IsChecked = isChecked;
            this.HtmlAttributes = htmlAttributes;
        }
      
        /// <summary>
        /// Initializes a new instance of the CelloRadioButtonControl class.
        /// </summary>
        /// <param name="htmlHelper">The HTML helper.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <param name="htmlAttributes">The HTML attributes.</param>
        /// <param name="requiredPermissionForVisibility">The required permission for visibility.</param>
        public CelloRadioButtonControl(HtmlHelper htmlHelper, string name, object value, Dictionary<string, object> htmlAttributes, string requiredPermissionForVisibility)
        {
            this.HtmlHelper = htmlHelper;
            this.Name = name;
            this.Value = value;
            this.HtmlAttributes = htmlAttributes;
            this.RequiredPermissionForVisibility = requiredPermissionForVisibility;
        }


        /// <summary>
        /// Renders this instance.
        /// </summary>
        /// <returns>RadioButton Control</returns>
        public override string Render()
        {
            // A null visibility permission means the field is always visible, and only the edit
            // check applies.
            if (this.RequiredPermissionForVisibility != null)
            {
                if (!AccessControlProxy.CheckPermission(this.RequiredPermissionForVisibility))
                {
                    // Without view rights the radio button is replaced by a hidden input, so its
                    // value still posts back with the form.
                    return HtmlHelper.Hidden(Name, Value).ToHtmlString();
                }
            }
            // The edit permission is checked even when no visibility permission was given.
            if (!AccessControlProxy.CheckPermission(this.RequiredPermissionsForEditbaility))
            {
                // The editability flag is overwritten or added, so a caller-supplied key never
                // causes a duplicate-key exception. This changes the caller's dictionary in place.
                if (HtmlAttributes.ContainsKey(EditabilityAttribute))
                {
                    HtmlAttributes[EditabilityAttribute] = false;
                }
                else
                {
                    HtmlAttributes.Add(EditabilityAttribute, false);
                }
            }
            // HtmlHelper.RadioButton receives the possibly updated attributes, so the editability
            // flag is rendered on the input.
            return this.HtmlHelper.RadioButton(this.Name, this.Value, this.IsChecked, this.HtmlAttributes).ToHtmlString();
        }

    }
}
