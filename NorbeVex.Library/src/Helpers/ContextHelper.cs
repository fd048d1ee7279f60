using System.Globalization;
using System.Threading;

namespace NorbeVex.Library.Helpers
{
    /// <summary>
    /// Settings of the current request's thread.
    /// </summary>
    public static class ContextHelper
    {
        /// <summary>
        /// Makes the tenant's date format the short date format of the current thread's culture.
        /// </summary>
        public static void SetDateFormat(string dateFormat)
        {
            if (string.IsNullOrEmpty(dateFormat))
            {
                return;
            }
            CultureInfo culture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
            culture.DateTimeFormat.ShortDatePattern = dateFormat;
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }
}
