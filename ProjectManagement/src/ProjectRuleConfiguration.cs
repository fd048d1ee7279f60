/*
 * Registers rules for Project by chaining a preprocessor rule and then a validation rule onto its
 * entity rule entry.
 */
using NorbeVex.Rules.Execution;
using ProjectManagement.Model;

namespace ProjectManagement
{
    public class ProjectRuleConfiguration: IRuleConfigurator
    {
        public void Configure(RuleConfig configObj)
        {
            configObj.EntityRules.Add<Project>().WithPreprocessorRule().WithValidationRule();
        }
    }
}
