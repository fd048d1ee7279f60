/*
 * Converts decision tables between the rules engine's DecisionTable and the designer's
 * DecisionTableRuleData through DTConvertor, and checks the designer's XML form, row validation
 * and column editing. Row properties are added and removed at run time through the static
 * CustomTypeHelper<DTRowData>, which keeps them from one test to the next. So each test that
 * builds rows clears it first, and the XML tests clear it again before reading back, so that
 * whatever properties exist afterwards were rebuilt from the XML.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using NorbeVex.BusinessRules.UI.Helpers;
using NorbeVex.BusinessRules.UI.Models;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
using Xunit;

namespace NorbeVex.Tests.BusinessRulesUI
{
    /// <summary>
    /// Decision tables in the rules designer: a stored table opened into the designer's columns
    /// and rows and converted back when saved, rows checked against the mandatory columns, the
    /// columns edited in the designer. The rows share one row type whose properties are the
    /// columns, so these tests stay in one class. (The designer's view models hold MVVM Light's
    /// RelayCommand, whose .NET 4.0 build needs WPF's PresentationCore, which Mono lacks; they are
    /// not loaded here.)
    /// </summary>
    public class DecisionTableDesignerTests
    {
        [Fact]
        public void StoredTableOpensInTheDesignerAndSavesBackToTheSameRules()
        {
            var table = new DecisionTable();
            // Each column's statement holds @va where the cell's value goes, and its cell type is
            // given as an assembly-qualified name.
            table.Columns.Add(new ConditionColumn { Id = "c1", ColumnCode = "Age", VariableName = "Age", Condition = "Age >= @va", ControlName = "Text Box", DefaultCellTypeName = typeof(IntValue).AssemblyQualifiedName });
            table.Columns.Add(new ActionColumn { Id = "a1", ColumnCode = "Discount", VariableName = "Discount", Action = "Discount = @va", ControlName = "Text Box", DefaultCellTypeName = typeof(DecimalValue).AssemblyQualifiedName });
            // Initialise is called after the columns are added and before NewRow; the row's cells
            // then follow column order, 0 for Age and 1 for Discount.
            table.Initialise();
            var row = table.NewRow();
            row[0].Value.FromString("18");
            row[1].Value.FromString("5");
            var ruleset = new Ruleset();
            ruleset.Add(table);

            // As the designer opens the rule service's answer.
            var opened = (Ruleset)XmlRepresentation.FromXML(XmlRepresentation.ToXML<Ruleset>(ruleset));
            // The table comes from the ruleset read back from XML, not the one built above, so the
            // conversion sees only what the XML keeps.
            DecisionTableRuleData data = DTConvertor.FromDecisionTable(opened[0] as DecisionTable);

            Assert.Equal(new[] { "Age", "Discount" }, data.Columns.Select(c => c.ColumnName));
            Assert.Equal(new[] { "Condition", "Action" }, data.Columns.Select(c => c.SelectedColumnType));
            // The Age cell comes back as an IntValue holding 18, read through the row's run-time
            // Age property.
            Assert.Equal(18, ((IntValue)data.Rows.Single().GetPropertyValue("Age")).Value);

            DecisionTable saved = DTConvertor.ToDecisionTable(data);
            // The single row yields rule 0, whose condition and action have @va replaced by 18 and
            // 5.
            var rule = (ConditionActionRule)saved.ToRuleObjects(ExecutionMode.ActionMode, new WorkingMemory())[0];

            Assert.Equal("(Age >= 18)", rule.Conditions.Single().ToRuleString().Trim());
            Assert.Equal("Discount = 5", rule.ThenActions.Single().ToRuleString().Trim());
        }

        [Fact]
        public void RowWithoutAMandatoryColumnsValueIsInvalid()
        {
            // Clearing first removes properties that other tests left on the shared row type.
            CustomTypeHelper<DTRowData>.ClearProperties();
            CustomTypeHelper<DTRowData>.AddProperty("Age", typeof(int));
            CustomTypeHelper<DTRowData>.AddProperty("Note", typeof(string));
            var empty = new DTRowData();
            empty.SetPropertyValue("Note", "x");
            var filled = new DTRowData();
            filled.SetPropertyValue("Age", 30);
            var designed = new DecisionTableRuleData();
            designed.Columns.Add(new DTColumnDetails { ColumnName = "Age", ColumnDataType = typeof(int), IsMandatory = true });
            designed.Columns.Add(new DTColumnDetails { ColumnName = "Note", ColumnDataType = typeof(string), SelectedColumnType = "Action" });
            designed.Rows.Add(empty);
            designed.Rows.Add(filled);

            // The designer's own XML form of the table; a mandatory column comes back Required.
            string xml = XmlSerializer.Serialize(designed);
            // With the row type cleared, the Age and Note properties that exist after Deserialize
            // come from the XML.
            CustomTypeHelper<DTRowData>.ClearProperties();
            DecisionTableRuleData read = XmlSerializer.Deserialize(xml);

            Assert.True(read.Columns.Single(c => c.ColumnName == "Age").IsMandatory);
            Assert.Null(read.Rows[0].GetPropertyValue("Age"));
            Assert.Equal(30, read.Rows[1].GetPropertyValue("Age"));
            var results = new List<ValidationResult>();
            // The row holding only Note fails validation on Age alone, while the filled row
            // passes.
            Assert.False(Validator.TryValidateObject(read.Rows[0], new ValidationContext(read.Rows[0]), results));
            Assert.Equal("Age", results.Single().MemberNames.Single());
            Assert.True(Validator.TryValidateObject(read.Rows[1], new ValidationContext(read.Rows[1]), new List<ValidationResult>()));
        }

        [Fact]
        public void RowSavedUnderACommaDecimalCultureLoadsTheSameNumber()
        {
            CustomTypeHelper<DTRowData>.ClearProperties();
            CustomTypeHelper<DTRowData>.AddProperty("Rate", typeof(decimal));
            var row = new DTRowData();
            row.SetPropertyValue("Rate", 1.5m);
            var designed = new DecisionTableRuleData();
            designed.Columns.Add(new DTColumnDetails { ColumnName = "Rate", ColumnDataType = typeof(decimal) });
            designed.Rows.Add(row);
            var culture = CultureInfo.CurrentCulture;
            string xml;
            try
            {
                // Under de-DE the decimal separator is a comma, so the test passes only if what is
                // written under it reads back as 1.5m later.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                xml = XmlSerializer.Serialize(designed);
            }
            finally
            {
                // Restoring the culture in finally keeps a failing Serialize from leaving later
                // tests on de-DE.
                CultureInfo.CurrentCulture = culture;
            }
            // Deserialize then runs under the original culture with the row type cleared.
            CustomTypeHelper<DTRowData>.ClearProperties();

            Assert.Equal(1.5m, XmlSerializer.Deserialize(xml).Rows.Single().GetPropertyValue("Rate"));
        }

        [Fact]
        public void ColumnsControlFollowsItsVariableAndGivesTheCellType()
        {
            var column = new DTColumnDetails();
            // An Int variable gives the IntValue cell type; choosing the range control below
            // changes it to IntValueRange.
            column.SelectedVariable = new Variable { Name = "Age", Type = VariableType.Int };
            Assert.Equal(typeof(IntValue), column.ColumnDataType);
            column.SelectedControlType = "Text Box Range";
            // Choosing Condition builds the statement from the variable's name: Age = @va.
            column.SelectedColumnType = "Condition";
            var text = new DTColumnDetails();
            text.SelectedVariable = new Variable { Name = "City", Type = VariableType.String };

            Assert.Contains("Spin Box Range", column.ControlTypes);
            Assert.Equal(typeof(IntValueRange), column.ColumnDataType);
            Assert.Equal("Age = @va", column.Statement);
            // A string variable offers only the plain text box.
            Assert.Equal(new[] { "Text Box" }, text.ControlTypes);
        }

        [Fact]
        public void RemovedColumnLeavesTheRowType()
        {
            CustomTypeHelper<DTRowData>.ClearProperties();
            CustomTypeHelper<DTRowData>.AddProperty("Age", typeof(IntValue));
            CustomTypeHelper<DTRowData>.AddProperty("Discount", typeof(DecimalValue));

            // Removing Discount takes it off newly built rows, and the type lookup returns null
            // for it.
            CustomTypeHelper<DTRowData>.RemoveProperty("Discount");

            Assert.Equal(new[] { "Age" }, new DTRowData().GetProperties().Select(p => p.Name));
            Assert.Null(CustomTypeHelper<DTRowData>.GetPropertyType("Discount"));
        }
    }
}
