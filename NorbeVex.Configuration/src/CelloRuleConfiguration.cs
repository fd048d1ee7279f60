/*
 * Registers preprocessor and validation rules for five user and tenant model types by adding them
 * to the EntityRules of the RuleConfig handed to Configure.
 */
using NorbeVex.Model.TenantManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.Rules.Execution;

namespace NorbeVex.Configuration
{
    /// <summary>
    /// Rule configuration for cello SaaS
    /// </summary>
    public class CelloRuleConfiguration : IRuleConfigurator
    {
        /// <summary>
        /// Configures the specified config OBJ.
        /// </summary>
        /// <param name="configObj">The config OBJ.</param>
        public void Configure(RuleConfig configObj)
        {
            // Both rule kinds are requested for each of the five types; for TenantDetails the
            // validation rule is added before the preprocessor rule, the reverse of the other
            // four.
            configObj.EntityRules.Add<User>().WithPreprocessorRule().WithValidationRule()
                                .Add<MembershipDetails>().WithPreprocessorRule().WithValidationRule()
                                .Add<ContactDetails>().WithPreprocessorRule().WithValidationRule()
                                .Add<Address>().WithPreprocessorRule().WithValidationRule()
                                .Add<TenantDetails>().WithValidationRule().WithPreprocessorRule();
        }
    }
}
