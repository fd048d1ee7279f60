/*
 * Declares a rule activity that adds nothing to working memory and registers no variables, so its
 * facts stay empty; the constructor and CreateInstance both yield instances named after the
 * runtime type.
 */
namespace NorbeVex.Rules.Execution
{
    using NorbeVex.Rules.Core;
    public class DefaultOpenRuleActivity : ActivityBase
    {
        public override IRuleActivity CreateInstance()
        {
            return new DefaultOpenRuleActivity() { };
        }
        public DefaultOpenRuleActivity()
            : base
            ()
        {
            // GetType() reports the runtime type, so a subclass not overriding this still gets its
            // own class name.
            this.Name = this.GetType().Name;
        }

        protected override void PopulateFacts(IWorkingMemory vars)
        {
        }

        protected override void RegisterSupportedFacts(IVariableRegistry variableRegistry)
        {
        } 
    }
}
