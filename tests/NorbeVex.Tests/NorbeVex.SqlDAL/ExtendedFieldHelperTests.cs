using System;
using NorbeVex.Model.DataManagement;
using NorbeVex.SqlDAL;
using Xunit;

namespace NorbeVex.Tests.SqlDAL
{
    /// <summary>The conversions and checks of extended field values by the field's type id.</summary>
    public class ExtendedFieldHelperTests
    {
        [Fact]
        public void ValuesAreConvertedToTheTypeOfTheirField()
        {
            Assert.Equal(42, ExtendedFieldHelper.GetFieldValue(DataFieldType.Int, "42"));
            Assert.Equal(1.5d, ExtendedFieldHelper.GetFieldValue(DataFieldType.Float, "1.5"));
            // Surrounding spaces are allowed for Boolean, so " True " gives true.
            Assert.Equal(true, ExtendedFieldHelper.GetFieldValue(DataFieldType.Boolean, " True "));
            Assert.Equal("42", ExtendedFieldHelper.GetFieldValue(DataFieldType.Varchar, "42"));
            // A pick-up field keeps its value as text.
            Assert.Equal("42", ExtendedFieldHelper.GetFieldValue(DataFieldType.PickUpField, "42"));
            // An unreadable date gives DateTime.MinValue instead of an error.
            Assert.Equal(DateTime.MinValue, ExtendedFieldHelper.GetFieldValue(DataFieldType.Date, "no date"));
        }

        [Fact]
        public void ANumberInAnotherFormatIsNotConverted()
        {
            // A thousands separator is not accepted, so "1,000" throws; "1" is no Boolean either.
            Assert.Throws<FormatException>(() => ExtendedFieldHelper.GetFieldValue(DataFieldType.Int, "1,000"));
            Assert.Throws<FormatException>(() => ExtendedFieldHelper.GetFieldValue(DataFieldType.Boolean, "1"));
        }

        [Fact]
        public void TextLengthIsCheckedOnlyWhenTheFieldHasALength()
        {
            var limited = new EntityFieldMetaData { TypeID = DataFieldType.Varchar, Length = 5 };
            Assert.True(ExtendedFieldHelper.IsValidFieldValue(limited, "abcde"));
            // Five characters fit a length of 5; six do not.
            Assert.False(ExtendedFieldHelper.IsValidFieldValue(limited, "abcdef"));
            // With a length set, null is invalid. With length 0 nothing is checked, and null
            // passes.
            Assert.False(ExtendedFieldHelper.IsValidFieldValue(limited, null));

            var unlimited = new EntityFieldMetaData { TypeID = DataFieldType.Entity, Length = 0 };
            Assert.True(ExtendedFieldHelper.IsValidFieldValue(unlimited, null));
        }

        [Fact]
        public void TypedValuesMustParseAsTheirType()
        {
            Assert.True(ExtendedFieldHelper.IsValidFieldValue(new EntityFieldMetaData { TypeID = DataFieldType.Int }, "12"));
            // "12.5" is not an Int, but it is a valid Float.
            Assert.False(ExtendedFieldHelper.IsValidFieldValue(new EntityFieldMetaData { TypeID = DataFieldType.Int }, "12.5"));
            Assert.False(ExtendedFieldHelper.IsValidFieldValue(new EntityFieldMetaData { TypeID = DataFieldType.Boolean }, "yes"));
            Assert.True(ExtendedFieldHelper.IsValidFieldValue(new EntityFieldMetaData { TypeID = DataFieldType.Float }, "12.5"));
        }
    }
}
