namespace NorbeVex.View.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Web;
    using System.Web.Mvc;

    /// <summary>
    /// Generates label control 
    /// </summary>
    public class CelloLabelControl : BaseControl
    {

        /// <summary>
        /// Initializes a new instance of the < see cref="T:CelloLabelControl" /> class.
        /// </summary>
        /// <param name="htmlHelper">The HTML helper.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <param name="htmlAttributes">The HTML attributes.</param>
        public CelloLabelControl(HtmlHelper htmlHelper, string name, object value, Dictionary<string, object> htmlAttributes)
        {
            this.HtmlHelper = htmlHelper;
            this.Name = name;
            this.Value = value;
            this.HtmlAttributes = htmlAttributes;
        }

        /// <summary>
        /// Initializes a new instance of the < see cref="T:CelloLabelControl" /> class.
        /// </summary>
        /// <param name="htmlHelper">The HTML helper.</param>
        /// <param name="name">The control ID.</param>
        /// <param name="value">The control value.</param>
        /// <param name="htmlAttributeString">The HTML attributes string.</param>
        public CelloLabelControl(HtmlHelper htmlHelper, string name, object value, string htmlAttributeString)
        {
            this.HtmlHelper = htmlHelper;
            this.Name = name;
            this.Value = value;
            this.HtmlAttributeString = htmlAttributeString;
        }

        /// <summary>
        /// Renders this instance.
        /// </summary>
        /// <returns>Label Control.</returns>
        public override string Render()
        {
            StringBuilder builder = new StringBuilder();
            // The id is attribute-encoded so a name containing quotes or angle brackets cannot
            // break out of the id attribute.
            builder.Append("<label id=\"" + HttpUtility.HtmlAttributeEncode(this.Name) + "\" ");

            // Add Attributes
            if (this.HtmlAttributes != null)
            {
                // Each dictionary value is converted with Convert.ToString and attribute-encoded.
                // A null value becomes an empty attribute value.
                foreach (KeyValuePair<string, object> attribute in this.HtmlAttributes)
                {
                    builder.Append(attribute.Key + " = \"" + HttpUtility.HtmlAttributeEncode(Convert.ToString(attribute.Value)) + "\" ");
                }
            }

            // Add Attribute string
            if (!string.IsNullOrEmpty(this.HtmlAttributeString))
            {
                // The attribute string is appended exactly as given, so callers must pass
                // well-formed, already-encoded attribute markup.
                builder.Append(this.HtmlAttributeString);
            }

            builder.Append(" >");
            // The value is HTML-encoded as the label text. A null value renders an empty label,
            // because Convert.ToString of a null object returns an empty string.
            builder.Append(HttpUtility.HtmlEncode(Convert.ToString(this.Value)) + "</label>");

            return builder.ToString();
        }
    }
}
