/*
 * Checks how ExtendedFieldHelper converts string values to the type a DataFieldType selects, how
 * it validates a value against an EntityFieldMetaData's type and length, and what SQL fragment
 * ExtendedFieldsSearchService's private static FormQuery writes for one condition. FormQuery is
 * reached through reflection, so its name, its static non-public binding and its three arguments
 * (builder, field dictionary, condition) must stay as used here.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using NorbeVex.Model.DataManagement;
using NorbeVex.SqlDAL;
using Xunit;

namespace NorbeVex.Tests.SqlDAL
{
    /// <summary>The conversions and checks of extended field values by the field's type id, and their place in a search.</summary>
    public class ExtendedFieldHelperTests
    {
        [Fact]
        public void ValuesAreConvertedToTheTypeOfTheirField()
        {
            // Int gives an int and Float a double. Boolean text is accepted with surrounding
            // spaces, Varchar and PickUpField return the text unchanged, and unreadable Date text
            // gives DateTime.MinValue rather than an exception.
            Assert.Equal(42, ExtendedFieldHelper.GetFieldValue(DataFieldType.Int, "42"));
            Assert.Equal(1.5d, ExtendedFieldHelper.GetFieldValue(DataFieldType.Float, "1.5"));
            Assert.Equal(true, ExtendedFieldHelper.GetFieldValue(DataFieldType.Boolean, " True "));
            Assert.Equal("42", ExtendedFieldHelper.GetFieldValue(DataFieldType.Varchar, "42"));
            Assert.Equal("42", ExtendedFieldHelper.GetFieldValue(DataFieldType.PickUpField, "42"));
            Assert.Equal(DateTime.MinValue, ExtendedFieldHelper.GetFieldValue(DataFieldType.Date, "no date"));
        }

        [Fact]
        public void ANumberInAnotherFormatIsNotConverted()
        {
            // Unlike Date, these conversions throw: a thousands separator is refused for Int, and
            // "1" is not a Boolean.
            Assert.Throws<FormatException>(() => ExtendedFieldHelper.GetFieldValue(DataFieldType.Int, "1,000"));
            Assert.Throws<FormatException>(() => ExtendedFieldHelper.GetFieldValue(DataFieldType.Boolean, "1"));
        }

        [Fact]
        public void TextLengthIsCheckedOnlyWhenTheFieldHasALength()
        {
            // With Length 5, "abcde" passes, "abcdef" fails, and null fails.
            var limited = new EntityFieldMetaData { TypeID = DataFieldType.Varchar, Length = 5 };
            Assert.True(ExtendedFieldHelper.IsValidFieldValue(limited, "abcde"));
            Assert.False(ExtendedFieldHelper.IsValidFieldValue(limited, "abcdef"));
            Assert.False(ExtendedFieldHelper.IsValidFieldValue(limited, null));

            // Length 0 sets no limit, and this Entity field accepts null.
            var unlimited = new EntityFieldMetaData { TypeID = DataFieldType.Entity, Length = 0 };
            Assert.True(ExtendedFieldHelper.IsValidFieldValue(unlimited, null));
        }

        [Fact]
        public void TypedValuesMustParseAsTheirType()
        {
            // Int refuses "12.5" while Float accepts it. Boolean refuses "yes".
            Assert.True(ExtendedFieldHelper.IsValidFieldValue(new EntityFieldMetaData { TypeID = DataFieldType.Int }, "12"));
            Assert.False(ExtendedFieldHelper.IsValidFieldValue(new EntityFieldMetaData { TypeID = DataFieldType.Int }, "12.5"));
            Assert.False(ExtendedFieldHelper.IsValidFieldValue(new EntityFieldMetaData { TypeID = DataFieldType.Boolean }, "yes"));
            Assert.True(ExtendedFieldHelper.IsValidFieldValue(new EntityFieldMetaData { TypeID = DataFieldType.Float }, "12.5"));
        }

        [Fact]
        public void ATextValueWithACommaIsSearchedAsOneLiteral()
        {
            // One Varchar field, keyed by "1" and named "City", stored in extended column Col1. A
            // condition names the field by its Name.
            var fields = new Dictionary<string, EntityFieldMetaData> { { "1", new EntityFieldMetaData { Name = "City", TypeID = DataFieldType.Varchar, entityExtnColumnDetails = new EntityExtendedColumnDetails { ColumnName = "Col1" } } } };
            MethodInfo formQuery = typeof(ExtendedFieldsSearchService).GetMethod("FormQuery", BindingFlags.NonPublic | BindingFlags.Static);
            Func<ExtendedFieldsOperators, string> search = op =>
            {
                var query = new StringBuilder();
                // The fragment is appended to the builder that is passed in.
                formQuery.Invoke(null, new object[] { query, fields, new Condition { LHSOperand = new FieldCondition { Value = "City", DataType = ExtendedFieldDataType.Varchar }, RHSOperand = new ValueCondition { Value = "Paris, TX" }, Operator = op } });
                return query.ToString();
            };
            // The comma stays inside one quoted literal. LIKE wraps the value in % on both sides,
            // and each fragment has one space before and after it.
            Assert.Equal(" Col1 = 'Paris, TX' ", search(ExtendedFieldsOperators.Equals));
            Assert.Equal(" Col1 LIKE '%Paris, TX%' ", search(ExtendedFieldsOperators.Like));
        }
    }
}
