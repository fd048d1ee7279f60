/*
 * A drop-down form control that renders through MVC's DropDownList helper from its name, items and
 * attributes.
 */
namespace NorbeVex.View.Controls
{
    using System.Collections.Generic;
    using System.Web.Mvc;
    using System.Web.Mvc.Html;

    /// <summary>
    /// Generates drop down control
    /// </summary>
    public class CelloDropDownControl : BaseControl
    {
        public IEnumerable<SelectListItem> SelectListItems { get; set; }

        public CelloDropDownControl(HtmlHelper htmlHelper, string name, IEnumerable<SelectListItem> selectListItems, Dictionary<string, object> htmlAttributes)
        {
            this.HtmlHelper = htmlHelper;
            this.Name = name;
            this.SelectListItems = selectListItems;
            this.HtmlAttributes = htmlAttributes;
        }

        public override string Render()
        {
            // The markup comes from Name, SelectListItems and HtmlAttributes only; Value and
            // HtmlAttributeString play no part in it.
            return this.HtmlHelper.DropDownList(this.Name, this.SelectListItems, this.HtmlAttributes).ToHtmlString();
        }
    }
}
