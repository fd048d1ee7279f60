namespace NorbeVex.BusinessRules.UI.ViewModel
{
    /// <summary>
    /// Represents a select item which is bound to the combo box later.
    /// </summary>
    public class SelectListItem
    {
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectListItem"/> class.
        /// </summary>
        public SelectListItem()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectListItem"/> class.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="value">The value.</param>
        public SelectListItem(string text, string value)
        {
            // Text is what the combo box shows and Value is what the selection carries; both may
            // be null.
            Text = text;
            Value = value;
        }
    }
}
