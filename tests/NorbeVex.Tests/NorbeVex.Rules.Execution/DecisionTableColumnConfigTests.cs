/*
 * Writes the Columns XML to a new temporary folder and loads it through
 * DecisionTableColumnConfigLoader into a registry. The tests then ask the registry for columns by
 * code. One test fills a single table row and expands the table into a rule, checking how each
 * cell replaces @va in the column's condition or action text. The other checks that an unknown
 * code yields null.
 */
using System.IO;
using System.Linq;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Execution;
using NorbeVex.Rules.Utils;
using Xunit;

namespace NorbeVex.Tests.RulesExecution
{
    /// <summary>
    /// Decision table columns made from the column configuration files of a folder, as the rules
    /// sandbox loads them, and the rules a table of such columns expands into.
    /// </summary>
    public class DecisionTableColumnConfigTests
    {
        private const string Columns = @"<DTColumns>
  <ConditionColumn ColumnCode=""Age"" DisplayName=""Age"" ColumnCategoryCode=""Customer"" VariableName=""Age"" DefaultCellTypeName=""IntValue"" Condition=""Age &gt;= @va"" />
  <ActionColumn ColumnCode=""Discount"" DisplayName=""Discount"" ColumnCategoryCode=""Price"" VariableName=""Discount"" DefaultCellTypeName=""DecimalValue"" Action=""Discount = @va"" />
  <ColumnGrouping ColumnCode=""Region"" DisplayName=""Region"" ColumnCategoryCode=""Customer"">
    <ConditionColumn ColumnCode=""Country"" DisplayName=""Country"" ColumnCategoryCode=""Customer"" VariableName=""Country"" DefaultCellTypeName=""StringValue"" Condition=""Country == @va"" />
  </ColumnGrouping>
</DTColumns>";

        private static DecisionTableColumnConfigRegistry LoadRegistry()
        {
            // A new GUID per call gives each load its own folder, so the two tests never read each
            // other's file.
            string folder = Path.Combine(Path.GetTempPath(), "norbevex-dtcolumns-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "columns.config"), Columns);
            var registry = new DecisionTableColumnConfigRegistry();
            new DecisionTableColumnConfigLoader(new ConfigFileSystemStore(folder), registry).LoadConfigs();
            return registry;
        }

        [Fact]
        public void ConfiguredColumnsMakeATableWhoseRowsBecomeRules()
        {
            var registry = LoadRegistry();
            var table = new DecisionTable();
            table.Columns.Add(registry.CreateColumn("Age", null));
            // "Region" yields a ColumnGrouping, not a plain column. Its only child, Country,
            // records "Region" as its ColumnGroupingCode.
            table.Columns.Add(registry.CreateColumn("Region", null));
            table.Columns.Add(registry.CreateColumn("Discount", null));
            var row = table.NewRow();
            // Cells follow column order: Age, then the Region group's Country cell, then Discount.
            row[0].Value.FromString("18");
            row[1].Value.FromString("NO");
            row[2].Value.FromString("5");

            var rule = (ConditionActionRule)table.ToRuleObjects(ExecutionMode.ActionMode, new WorkingMemory())[0];

            // The StringValue cell is quoted ("NO"), while the IntValue and DecimalValue cells are
            // inserted bare (18 and 5).
            Assert.Equal(new[] { "(Age >= 18)", "(Country == \"NO\")" }, rule.Conditions.Select(c => c.ToRuleString().Trim()).ToArray());
            Assert.Equal("Discount = 5", rule.ThenActions.Single().ToRuleString().Trim());
            Assert.Equal("Region", ((ColumnGrouping)table.Columns[1]).Columns.Single().ColumnGroupingCode);
        }

        [Fact]
        public void UnknownColumnCodeGivesNoColumn()
        {
            // An unknown code returns null rather than throwing.
            Assert.Null(LoadRegistry().CreateColumn("NoSuchColumn", null));
        }
    }
}
