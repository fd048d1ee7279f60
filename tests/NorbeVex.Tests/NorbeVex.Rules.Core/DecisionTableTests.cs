/*
 * Builds small decision tables with one Age condition column and one Discount action column, fills
 * their cells with FromString, and expands them with ToRuleObjects into ConditionActionRule
 * objects whose rendered text the tests compare. Each test builds its own table, so no rows are
 * shared between tests. Other tests build single conditions directly, parse IntValueRange text,
 * and round-trip a Ruleset through its XML before expanding it again.
 */
using System.Linq;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;
using Xunit;

namespace NorbeVex.Tests.RulesCore
{
    /// <summary>
    /// Decision tables as the rule engine expands them: each row becomes a condition-action rule
    /// whose condition and action texts carry the row's cell values.
    /// </summary>
    public class DecisionTableTests
    {
        private static DecisionTable Table(string conditionCellType)
        {
            var table = new DecisionTable();
            table.Columns.Add(new ConditionColumn { Id = "c1", ColumnCode = "Age", VariableName = "Age", Condition = "Age >= @va", Condition2 = "Age <= @va", DefaultCellTypeName = conditionCellType });
            table.Columns.Add(new ActionColumn { Id = "a1", ColumnCode = "Discount", VariableName = "Discount", Action = "Discount = @va", DefaultCellTypeName = typeof(DecimalValue).AssemblyQualifiedName });
            table.Initialise();
            return table;
        }

        /// <summary>
        /// Casts one entry of the expanded list, so a different rule type at that index makes the
        /// test fail with InvalidCastException.
        /// </summary>
        private static ConditionActionRule Rule(RuleList rules, int index)
        {
            return (ConditionActionRule)rules[index];
        }

        [Fact]
        public void EachRowBecomesARuleWithItsValues()
        {
            // Cells are indexed by column position, condition first. Row one's cells 18 and 5
            // become the first rule.
            var table = Table(typeof(IntValue).AssemblyQualifiedName);
            var row = table.NewRow();
            row[0].Value.FromString("18");
            row[1].Value.FromString("5");
            // NewRow returns the new row, and the variable is reused for it. The count of 2 below
            // shows that the first row stays in the table and that rules come out in row order.
            row = table.NewRow();
            row[0].Value.FromString("65");
            row[1].Value.FromString("10");

            var rules = table.ToRuleObjects(ExecutionMode.ActionMode, new WorkingMemory());

            Assert.Equal(2, rules.Count);
            // Trim makes the comparison ignore whitespace around the rendered text. The condition
            // is wrapped in parentheses, but the action is not.
            Assert.Equal("(Age >= 18)", Rule(rules, 0).Conditions.Single().ToRuleString().Trim());
            Assert.Equal("Discount = 5", Rule(rules, 0).ThenActions.Single().ToRuleString().Trim());
            Assert.Equal("(Age >= 65)", Rule(rules, 1).Conditions.Single().ToRuleString().Trim());
        }

        [Fact]
        public void DynamicLastColumnHoldsNoCell()
        {
            var table = Table(typeof(IntValue).AssemblyQualifiedName);
            // The dynamic grouping column is added after Initialise, as the last column. The row's
            // first two cells still expand to the same condition.
            table.Columns.Add(new DynamicColumnGrouping { Id = "d1", ColumnCode = "Extra" });
            var row = table.NewRow();
            row[0].Value.FromString("18");
            row[1].Value.FromString("5");

            Assert.Equal("(Age >= 18)", Rule(table.ToRuleObjects(ExecutionMode.ActionMode, new WorkingMemory()), 0).Conditions.Single().ToRuleString().Trim());
        }

        [Fact]
        public void ValueDumpModeWithoutADumpActionUsesTheColumnsAction()
        {
            var table = Table(typeof(IntValue).AssemblyQualifiedName);
            var row = table.NewRow();
            row[0].Value.FromString("18");
            row[1].Value.FromString("5");

            // In ValueDumpMode, a column with no dump action renders the same "Discount = 5" that
            // ActionMode gives.
            Assert.Equal("Discount = 5", Rule(table.ToRuleObjects(ExecutionMode.ValueDumpMode, new WorkingMemory()), 0).ThenActions.Single().ToRuleString().Trim());
        }

        [Fact]
        public void QuoteInAStringCellIsEscapedInTheRuleText()
        {
            // With StringValue condition cells, a cell's text can hold a double quote.
            var table = Table(typeof(StringValue).AssemblyQualifiedName);
            var row = table.NewRow();
            row[0].Value.FromString("O\"Brien");
            row[1].Value.FromString("5");

            // The string value is wrapped in double quotes, and its inner quote gets a backslash
            // before it.
            Assert.Equal("(Age >= \"O\\\"Brien\")", Rule(table.ToRuleObjects(ExecutionMode.ActionMode, new WorkingMemory()), 0).Conditions.Single().ToRuleString().Trim());
        }

        [Fact]
        public void QuoteInAStringValueUnderInIsEscapedInTheRuleText()
        {
            // This condition is built directly rather than from a table, with the In operator and
            // a string value.
            var condition = new VariableLogicalCondition { Variable = new Variable { Name = "Name" }, ComparisonOperator = RelationalOperator.In, Value = new StringValue { Value = "O\"Brien" } };

            // Under In, the operator renders as "=", and the value is quoted with its inner quote
            // backslash-escaped.
            Assert.Equal("Name = \"O\\\"Brien\"", condition.ToRuleString());
        }

        [Fact]
        public void DictionaryNotEqualConditionWritesTheScriptOperator()
        {
            var condition = new DictionaryVariableLogicalCondition
            {
                Variable = new StringDictionaryVariable { Name = "Grades" },
                DictionaryKey = new LookupEntry { Id = "k1", Code = "Math" },
                ComparisonOperator = RelationalOperator.NotEqualTo,
                Value = new StringValue { Value = "A" }
            };

            // The bracketed key is the LookupEntry's Id "k1", not its Code "Math", and NotEqualTo
            // renders as "!=".
            Assert.Equal("Grades[\"k1\"] != \"A\"", condition.ToRuleString());
        }

        [Fact]
        public void RangeCellUsesBothConditionTemplates()
        {
            var table = Table(typeof(IntValueRange).AssemblyQualifiedName);
            var row = table.NewRow();
            // FromString returns whether the text parsed. "18 - 30" gives a start of 18 and an end
            // of 30.
            Assert.True(row[0].Value.FromString("18 - 30"));
            row[1].Value.FromString("7");

            // A range fills Condition with its start and Condition2 with its end.
            string condition = Rule(table.ToRuleObjects(ExecutionMode.ActionMode, new WorkingMemory()), 0).Conditions.Single().ToRuleString().Trim();

            // The test checks only that each part is present, so how the two parts are joined is
            // left open.
            Assert.Contains("Age >= 18", condition);
            Assert.Contains("Age <= 30", condition);
        }

        [Fact]
        public void RangeOpenAtTheEndUsesOnlyTheFirstTemplate()
        {
            var table = Table(typeof(IntValueRange).AssemblyQualifiedName);
            var row = table.NewRow();
            ((IntValueRange)row[0].Value).StartValue = 18;
            ((IntValueRange)row[0].Value).EndValue = -1;
            row[1].Value.FromString("7");

            // An EndValue of -1 leaves the range open at the end, so only "Age >= @va" appears,
            // with 18.
            Assert.Equal("(Age >= 18)", Rule(table.ToRuleObjects(ExecutionMode.ActionMode, new WorkingMemory()), 0).Conditions.Single().ToRuleString().Trim());
        }

        [Fact]
        public void RangeTextThatDoesNotFitIsRefused()
        {
            var range = new IntValueRange();

            // Words do not parse, and FromString returns false. Spaces around the numbers and the
            // dash are accepted, and " 1 -2 " reads as start 1 and end 2, not as a negative end.
            Assert.False(range.FromString("eighteen to thirty"));
            Assert.True(range.FromString(" 1 -2 "));
            Assert.Equal(1, range.StartValue);
            Assert.Equal(2, range.EndValue);
        }

        [Fact]
        public void RowWithOnlyAnActionGetsAnEmptyCondition()
        {
            var table = Table(typeof(IntValue).AssemblyQualifiedName);
            var row = table.NewRow();
            ((IntValue)row[0].Value).Value = -1;
            row[1].Value.FromString("3");

            var rule = Rule(table.ToRuleObjects(ExecutionMode.ActionMode, new WorkingMemory()), 0);

            // A condition cell set to -1 counts as empty, so the rule gets an EmptyCondition
            // instead of a rendered "Age >= -1".
            Assert.IsType<EmptyCondition>(rule.Conditions.Single());
        }

        [Fact]
        public void RulesetSurvivesItsStoredXml()
        {
            var ruleset = new Ruleset();
            ruleset.Identifier.Code = "Discounts";
            var table = Table(typeof(IntValue).AssemblyQualifiedName);
            var row = table.NewRow();
            row[0].Value.FromString("18");
            row[1].Value.FromString("5");
            ruleset.Add(table);

            // ToXML followed by FromXML gives a separate Ruleset, and Initialise is called on that
            // copy before its table is used.
            var read = Ruleset.FromXML(ruleset.ToXML());
            read.Initialise();

            Assert.Equal("Discounts", read.Identifier.Code);
            // The read copy's first entry is cast back to DecisionTable, and its row still expands
            // to the same condition text.
            var rules = ((DecisionTable)read[0]).ToRuleObjects(ExecutionMode.ActionMode, new WorkingMemory());
            Assert.Equal("(Age >= 18)", Rule(rules, 0).Conditions.Single().ToRuleString().Trim());
        }
    }
}
