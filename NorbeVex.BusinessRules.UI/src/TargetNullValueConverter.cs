using System;
using System.Windows.Data;
using System.Globalization;

namespace NorbeVex.BusinessRules.UI
{
    /// <summary>
    /// used to convert null values.
    /// </summary>
    public class TargetNullValueConverter : IValueConverter
    {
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
            // Null and empty strings both become null. Values that are not strings pass through
            // unchanged.
            var stringValue = value as string;
            return (value == null || stringValue == string.Empty) ? null : value;
            
        }

        /// <summary>
        /// converts a null value to string.empty
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null turns back into an empty string. A cleared field is therefore written as ""
            // rather than null.
            return value ?? string.Empty;
        }

        #endregion
    }
}
