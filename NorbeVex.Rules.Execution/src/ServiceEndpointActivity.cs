namespace NorbeVex.Rules.Execution
{
    using System.ServiceModel;
    using NorbeVex.Library;
    using NorbeVex.Model.DataManagement;
    using NorbeVex.Rules.Core;
    using NorbeVex.Rules.ServiceContracts;
    using NorbeVex.ServiceContracts.DataManagement;

    /// <summary>
    /// Carries only the endpoint id and ruleset code; it registers and populates no facts.
    /// </summary>
    public class ServiceEndpointActivity : ActivityBase
    {
        /// <summary>
        /// Gets or sets the service endpoint id.
        /// </summary>
        /// <value>The service endpoint id.</value>
        public string ServiceEndpointId { get; set; }

        /// <summary>
        /// Gets or sets the rule set code.
        /// </summary>
        /// <value>The rule set code.</value>
        public string RuleSetCode { get; set; }

        /// <summary>
        /// Creates the instance.
        /// </summary>
        /// <returns></returns>
        public override IRuleActivity CreateInstance()
        {
            // Produces a copy that carries the same endpoint and ruleset code.
            return new ServiceEndpointActivity(ServiceEndpointId, RuleSetCode);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceEndpointActivity"/> class.
        /// </summary>
        /// <param name="serviceEndpointId">The service endpoint id.</param>
        /// <param name="ruleSetCode">The rule set code.</param>
        public ServiceEndpointActivity(string serviceEndpointId, string ruleSetCode)
        {
            this.Name = this.GetType().Name;
            this.ServiceEndpointId = serviceEndpointId;
            this.RuleSetCode = ruleSetCode;
        }

        protected override void PopulateFacts(IWorkingMemory vars)
        {
        }

        protected override void RegisterSupportedFacts(IVariableRegistry variableRegistry)
        {
        }
    }
}
