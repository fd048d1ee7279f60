/*
 * A checkbox form control that renders through MVC's CheckBox helper from its name, checked state
 * and attributes.
 */
namespace NorbeVex.View.Controls
{
    using System.Collections.Generic;
    using System.Web.Mvc;
    using System.Web.Mvc.Html;

    /// <summary>
    /// Generates checkbox control
    /// </summary>
    public class CelloCheckboxControl : BaseControl
    {
        public bool IsChecked { get; set; }

        /// <summary>
        /// Without attributes, null is passed on as the attribute dictionary.
        /// </summary>
        public CelloCheckboxControl(HtmlHelper htmlHelper, string name, bool isChecked) : this(htmlHelper, name, isChecked, null) { }

        public CelloCheckboxControl(HtmlHelper htmlHelper, string name, bool isChecked, Dictionary<string, object> htmlAttributes)
        {
            this.HtmlHelper = htmlHelper;
            this.Name = name;
            this.IsChecked = isChecked;
            this.HtmlAttributes = htmlAttributes;
        }

        public override string Render()
        {
            // MVC's CheckBox helper also writes a hidden input with value false under the same
            // name, so an unchecked box still posts a value.
            return this.HtmlHelper.CheckBox(this.Name, this.IsChecked, this.HtmlAttributes).ToHtmlString();
        }
    }
}
