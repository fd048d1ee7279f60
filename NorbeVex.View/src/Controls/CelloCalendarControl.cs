/*
 * Renders a date field as an MVC text box whose class attribute gains the calendar class while
 * keeping any class the caller passed.
 */
namespace NorbeVex.View.Controls
{
    using System.Collections.Generic;
    using System.Web.Mvc;
    using System.Web.Mvc.Html;

    /// <summary>
    /// Generates calendar control: a text box marked with the "celloCalendar" class, which the
    /// page's script turns into a date picker.
    /// </summary>
    public class CelloCalendarControl : BaseControl
    {
        private const string CalendarClass = "celloCalendar";

        public CelloCalendarControl(HtmlHelper htmlHelper, string name, string value, Dictionary<string, object> htmlAttributes)
        {
            this.HtmlHelper = htmlHelper;
            this.Name = name;
            this.Value = value;
            this.HtmlAttributes = htmlAttributes;
        }

        public override string Render()
        {
            // Works on a copy, so adding the class leaves the dictionary this control holds
            // unchanged; null attributes give an empty set.
            var attributes = this.HtmlAttributes != null ? new Dictionary<string, object>(this.HtmlAttributes) : new Dictionary<string, object>();
            object cssClass;
            // Appends rather than replaces: a class of "wide" becomes "wide celloCalendar", and a
            // missing or null class gives just "celloCalendar".
            attributes["class"] = attributes.TryGetValue("class", out cssClass) && cssClass != null ? cssClass + " " + CalendarClass : CalendarClass;
            return this.HtmlHelper.TextBox(this.Name, this.Value, attributes).ToHtmlString();
        }
    }
}
