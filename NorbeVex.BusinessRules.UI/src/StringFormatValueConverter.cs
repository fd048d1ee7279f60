using System;
using System.Windows.Data;
using System.Globalization;

namespace NorbeVex.BusinessRules.UI
{
    /// <summary>
    /// One-way converter that formats the bound value with a format string fixed at construction.
    /// </summary>
    public class StringFormatValueConverter : IValueConverter
    {
        /// <summary>
        /// format string in proper format
        /// </summary>
        private readonly string formatString;

        /// <summary>
        /// Initializes a new instance of the <see cref="StringFormatValueConverter" /> class.
        /// </summary>
        /// <param name="formatString"></param>
        public StringFormatValueConverter(string formatString)
        {
            this.formatString = formatString;
        }

        #region IValueConverter methods

        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Uses the UI culture, not the culture argument. Only one argument is passed, so the
            // format may use only {0}; "{1}" would throw FormatException. Example: "{0:N2}" with
            // 1234.5 gives "1,234.50" under en-US.
            return string.Format(CultureInfo.CurrentUICulture, formatString, value);
        }

        /// <summary>
        /// not supported function Convert back
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only for one-way bindings. A two-way binding throws here on write-back.
            throw new NotSupportedException();
        }

        #endregion
    }
}
