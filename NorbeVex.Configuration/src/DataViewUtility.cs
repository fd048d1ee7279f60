/*
 * Maps a CLR Type, or a type name written as text, onto a few field categories: Boolean, date/time
 * and, for the entity data type, integer and non-integer numbers, with anything else falling to a
 * default. GetFieldType returns a FieldType enum value cast to int. The two GetEntityFieldDataType
 * overloads instead return one of five fixed identifier strings, checking the categories in the
 * same order and sharing the same strings.
 */
using System;
using FieldTypeEnum = NorbeVex.Model.ViewManagement.FieldType;

namespace NorbeVex.Configuration
{
    public static class DataViewUtility
    {
        /// <summary>
        /// Each check compares Type identity, so a nullable such as bool? matches only because it
        /// is listed on its own. Numeric types are not checked here, so typeof(int) falls through
        /// to FieldType.String. A null argument also returns String, because each == comparison
        /// against null is false.
        /// </summary>
        public static int GetFieldType(Type dataType)
        {
            if (
               dataType == typeof(System.Boolean)
               ||
               dataType == typeof(Boolean)
               ||
               dataType == typeof(System.Boolean?)
               ||
               dataType == typeof(Boolean?)
               )
                return (int)FieldTypeEnum.Boolean;

            // TimeSpan is grouped with DateTime, so a TimeSpan value is reported as a DateTime
            // field.
            if (
              dataType == typeof(System.DateTime)
              ||
              dataType == typeof(System.DateTime?)
              ||
              dataType == typeof(System.TimeSpan)
              ||
              dataType == typeof(System.TimeSpan?)
              )
                return (int)FieldTypeEnum.DateTime;

            return (int)FieldTypeEnum.String;
        }

        /// <summary>
        /// Follows the same order of checks as GetFieldType, but splits numbers into integer and
        /// non-integer groups. A null Type matches nothing and gets the last string.
        /// </summary>
        public static string GetEntityFieldDataType(Type dataType)
        {
            if (
                dataType == typeof(System.Boolean)
                ||
                dataType == typeof(Boolean)
                ||
                dataType == typeof(System.Boolean?)
                ||
                dataType == typeof(Boolean?)
                )
                return "7a31dc0a-6e6e-4284-88c1-cef92aa54782";

            if (
              dataType == typeof(System.DateTime)
              ||
              dataType == typeof(System.DateTime?)
              ||
              dataType == typeof(System.TimeSpan)
              ||
              dataType == typeof(System.TimeSpan?)
             )
                return "904da674-2436-43c3-be5e-422b46d73c84";

            // Only 16- and 32-bit signed integers are listed. Types such as typeof(long) or
            // typeof(byte) skip this block and the next one and get the fallback string at the
            // end.
            if (
              dataType == typeof(System.Int16)
              ||
              dataType == typeof(Int16)
              ||
              dataType == typeof(System.Int32)
              ||
              dataType == typeof(Int32)
              ||
              dataType == typeof(System.Int16?)
              ||
              dataType == typeof(System.Int32?)
              ||
              dataType == typeof(Int16?)
              ||
              dataType == typeof(Int32?)
             )
                return "0cb87b97-1064-4bd5-9446-19f63cb44913";

            // Covers float, double and decimal together with their nullable forms, so all of them
            // share one identifier.
            if (
              dataType == typeof(float)
              ||
              dataType == typeof(double)
              ||
              dataType == typeof(float?)
              ||
              dataType == typeof(double?)
              ||
              dataType == typeof(Double?)
              ||
              dataType == typeof(decimal)
              ||
              dataType == typeof(decimal)
              ||
              dataType == typeof(decimal?)
              ||
             dataType == typeof(decimal?)
             )
                return "18dd64f3-330a-40ce-8777-c8a0256f6df6";

            return "0886b5c3-ac29-495b-891f-a3518080f119";
        }

        /// <summary>
        /// Text counterpart of the Type overload. It uses string.Equals, which is ordinal and
        /// case-sensitive, so "Int32" matches but "int32" or "System.Int32" returns the fallback
        /// string.
        /// </summary>
        public static string GetEntityFieldDataType(string dataType)
        {
            // Null, empty or whitespace-only input returns null, which is a different result from
            // the fallback string returned for a name that is not recognised.
            if (!string.IsNullOrWhiteSpace(dataType))
            {
                if (
                   dataType.Equals("bool")
                   ||
                   dataType.Equals("Boolean")
                   ||
                   dataType.Equals("Boolean?")
                   ||
                   dataType.Equals("bool?")
                   )
                    return "7a31dc0a-6e6e-4284-88c1-cef92aa54782";

                if (
                  dataType.Equals("DateTime")
                  ||
                  dataType.Equals("DateTime?")
                  ||
                  dataType.Equals("TimeSpan")
                  ||
                  dataType.Equals("TimeSpan?")
                 )
                    return "904da674-2436-43c3-be5e-422b46d73c84";

                // A name missing from every list, such as "long", reaches the fallback at the end.
                if (
                  dataType.Equals("int")
                  ||
                  dataType.Equals("Int16")
                  ||
                  dataType.Equals("Int32")
                  ||
                  dataType.Equals("int?")
                  ||
                  dataType.Equals("Int16?")
                  ||
                  dataType.Equals("Int32?")
                 )
                    return "0cb87b97-1064-4bd5-9446-19f63cb44913";

                // Lowercase "double", with or without "?", is matched here as a numeric type.
                if (
                  dataType.Equals("float")
                  ||
                  dataType.Equals("double")
                  ||
                  dataType.Equals("Double")
                  ||
                  dataType.Equals("float?")
                  ||
                  dataType.Equals("Double?")
                  ||
                  dataType.Equals("double?")
                  ||
                  dataType.Equals("decimal")
                  ||
                  dataType.Equals("Decimal")
                  ||
                  dataType.Equals("decimal?")
                  ||
                 dataType.Equals("Decimal?")
                 )
                    return "18dd64f3-330a-40ce-8777-c8a0256f6df6";

                return "0886b5c3-ac29-495b-891f-a3518080f119";
            }

            return null;
        }
    }
}
