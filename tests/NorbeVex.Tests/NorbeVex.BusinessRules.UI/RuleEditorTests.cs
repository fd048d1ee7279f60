/*
 * The tests drive the rule designer's view models over the rule core's lists and check that edits
 * made through a view model appear in the list the rule owns. The condition test adds, wraps and
 * deletes conditions. The operator test sets a variable, an operator and a value on one condition.
 * The action test adds a generic action and removes the first entry.
 */
using System.Linq;
using NorbeVex.BusinessRules.UI.ViewModel;
using NorbeVex.Rules.Core;
using Xunit;

namespace NorbeVex.Tests.BusinessRulesUI
{
    /// <summary>
    /// If-then-else rules edited in the designer: the condition and action editors keep their lists
    /// and the rule's lists in step, and a condition offers the operators of its variable's type.
    /// </summary>
    public class RuleEditorTests
    {
        [Fact]
        public void ConditionEditorKeepsTheRulesConditionsInStep()
        {
            var conditions = new RuleConditionList();
            var vm = new ConditionContainerViewModel(conditions);
            // A new container starts with exactly one condition, and Single also asserts that.
            var first = vm.Conditions.Single();

            // The new condition goes to index 0 of the view list but to index 1 of the model list.
            // The assertions below expect that wrapping it in LogicalOpViewModel gives its model
            // the And operator.
            var added = vm.AddNewCondition(first);
            new LogicalOpViewModel(added);

            Assert.Same(added, vm.Conditions[0]);
            Assert.Same(added.Model, conditions[1]);
            Assert.Equal(LogicalOperator.And, ((VariableLogicalCondition)conditions[1]).LogicalOperator);

            // Deleting the original through the view model must also remove its model, which
            // leaves only the added condition in the rule's list.
            vm.DeleteCondition(first);

            Assert.Same(added.Model, conditions.Single());
        }

        [Fact]
        public void ConditionOnANumberOffersTheComparisonsAndStoresTheChosenOne()
        {
            // A null list is accepted, and the container still offers its one starting condition.
            var vm = new ConditionContainerViewModel(null);
            var condition = vm.Conditions.Single();
            condition.Variable = new Variable { Name = "Age", Type = VariableType.Int };
            condition.Operator = ">=";
            condition.Value = new IntValue { Value = 18 };

            Assert.Contains("Between", condition.Operators);
            Assert.Equal(RelationalOperator.EqualToOrGreaterThan, condition.Model.ComparisonOperator);
            Assert.Contains("18", condition.ConditionText);
        }

        [Fact]
        public void ActionEditorAddsAGenericActionToTheRule()
        {
            var actions = new RuleActionList();
            var vm = new ActionContainerViewModel(actions);

            // AddNewAction with null and true is expected to add a GenericAction. After Actions[0]
            // is deleted, both lists must hold only the generic action, so Actions[0] has to be a
            // different entry that came before it.
            var generic = vm.AddNewAction(null, true);
            vm.DeleteAction(vm.Actions[0]);

            Assert.IsType<GenericAction>(actions.Single());
            Assert.Same(generic, vm.Actions.Single());
        }
    }
}
