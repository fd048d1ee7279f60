using NorbeVex.Library;
using NorbeVex.Rules.Core;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// Interface for DecisionTableColumnConfigRegistry
    /// </summary>
    public interface IDecisionTableColumnConfigRegistry : IRegistry<StringIdentifier, DTColumnConfigBase>
    {
        RuleSandbox Sandbox { get; set; }
        /// <summary>
        /// Adds the specified configs.
        /// </summary>
        /// <param name="configs">The configs.</param>
        void Add(DTColumnConfigList configs);

        /// <summary>
        /// Creates the column based on type returned by the IRuleVariable 
        /// </summary>
        /// <param name="columnCode">The column code.</param>
        /// <param name="sandbox">The sandbox.</param>
        /// <returns></returns>
        ColumnBase CreateColumn(string columnCode, RuleSandbox sandbox);
        /// <summary>
        /// Resolves the rule variable that a decision table column code is bound to, within the
        /// given tenant sandbox.
        /// </summary>
        IRuleVariable GetVariableForColumn(string columnCode, RuleSandbox tenantSandbox);
        /// <summary>
        /// Lists the decision table columns that fit the screen context, for the given tenant
        /// sandbox.
        /// </summary>
        DecisionTableColumnList ToList(ScreenContext context,RuleSandbox tenantSandbox);
    }
}
