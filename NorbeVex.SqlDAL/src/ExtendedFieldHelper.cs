/*
 * Converts and validates extended-field values that arrive as strings, choosing the rule by the
 * field's type id. GetFieldValue turns a string into the value for that type, and
 * IsValidFieldValue checks whether that conversion, or a length limit for text, would accept it.
 * Both try a general date parse first and then the exact format from DateTimeHelper.
 */
using System;
using System.Data.Entity;
using System.Globalization;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.DataManagement;

namespace NorbeVex.SqlDAL
{
    /// <summary>
    /// Search wrapper helper class
    /// </summary>
    public static class ExtendedFieldHelper
    {
        /// <summary>
        /// Gets field value
        /// </summary>
        /// <param name="fieldTypeId">Type id</param>
        /// <param name="fieldValue">Field value</param>
        /// <returns>Returns field value</returns>
        public static object GetFieldValue(string fieldTypeId, string fieldValue)
        {
            // Type ids that match no case fall through to the final return, so the string comes
            // back unchanged.
            switch (fieldTypeId)
            {
            case ExtendedFieldDataTypes.NVARCHAR:
            case ExtendedFieldDataTypes.VARCHAR:
                return fieldValue;
            case ExtendedFieldDataTypes.INT:            
                return Convert.ToInt32(fieldValue, CultureInfo.InvariantCulture);
            case ExtendedFieldDataTypes.FLOAT:
                // Unlike INT and BIT, the number is read with the current culture, so the accepted
                // decimal separator depends on the thread's culture.
                return Convert.ToDouble(fieldValue, CultureInfo.CurrentCulture);
            case ExtendedFieldDataTypes.BIT:
                return Convert.ToBoolean(fieldValue, CultureInfo.InvariantCulture);
            case ExtendedFieldDataTypes.DATE:
                DateTime fieldValueDate;
                // A general parse is tried first and the configured format only if it fails. If
                // both fail, the out value is default(DateTime), and that is returned instead of
                // an error.
                if (!DateTime.TryParse(fieldValue, out fieldValueDate))
                    DateTime.TryParseExact(fieldValue, DateTimeHelper.GetDateFormat(), CultureInfo.CurrentCulture, DateTimeStyles.None, out fieldValueDate);
                return fieldValueDate;
            }
            return fieldValue;
        }

        /// <summary>
        /// Checks whether the given value valid or not
        /// </summary>
        /// <param name="fieldMetadata">Entity field metadata</param>
        /// <param name="fieldValue">Field types</param>
        /// <returns>Returns true/false</returns>
        public static bool IsValidFieldValue(EntityFieldMetaData fieldMetadata, string fieldValue)
        {
            string fieldTypeId = fieldMetadata.TypeID;
            switch (fieldTypeId)
            {
            case ExtendedFieldDataTypes.NVARCHAR:
            case ExtendedFieldDataTypes.VARCHAR:
            // Text types and any unlisted type id share the length rule. With Length 3, null fails
            // and "abcd" fails. A Length of zero or less accepts any value, null included.
            default:
                // Length limit is set
                if (fieldMetadata.Length > 0)
                    return (fieldValue != null && fieldValue.Length <= fieldMetadata.Length);
                return true;
            case ExtendedFieldDataTypes.INT:
                int fieldInt;
                // These TryParse calls only test whether the value converts and discard the
                // result. A null or empty string fails each of them.
                return int.TryParse(fieldValue, out fieldInt);
            case ExtendedFieldDataTypes.FLOAT:
                double fieldFloat;
                return double.TryParse(fieldValue, out fieldFloat);
            case ExtendedFieldDataTypes.BIT:
                bool fieldBool;
                return bool.TryParse(fieldValue, out fieldBool);
            case ExtendedFieldDataTypes.DATE:
                DateTime fieldValueDate;
                return (DateTime.TryParse(fieldValue, out fieldValueDate) || DateTime.TryParseExact(fieldValue, DateTimeHelper.GetDateFormat(), CultureInfo.CurrentCulture, DateTimeStyles.None, out fieldValueDate));
            }
        }
    }
}
