using NorbeVex.Rules.Core;
using NorbeVex.Rules.Core.DAL;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// RulesetManager
    /// </summary>
    public class RulesetManager
    {
        private IRulesetStore rsRepo;
        private LogSession log;

        /// <summary>
        /// Gets or sets the log.
        /// </summary>
        /// <value>The log.</value>
        public LogSession Log
        {
            get { return log; }
            // Setting Log also sets it on the store.
            set { log = value; rsRepo.Log = log; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RulesetManager"/> class.
        /// </summary>
        /// <param name="ds">The ds.</param>
        public RulesetManager(IRulesetStore ds)
        {
            rsRepo = ds;
        }

        /// <summary>
        /// Loads the rulesets.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns></returns>
        public RulesetList LoadRulesets(string tenantId)
        {
            // Null entries in the returned list are kept; they are only skipped when tracing.
            RulesetList lst = rsRepo.GetRulesets(tenantId);

            foreach (Ruleset rs in lst)
            {
                if ((Log != null) && (rs != null))
                {
                    Log.InitialisationTrace("Ruleset [code: {0}, groupcode: {1}] loaded", rs.Identifier.Code, rs.Identifier.GroupCode);
                }
            }
            return lst;
        }

        /// <summary>
        /// Saves the ruleset.
        /// </summary>
        /// <param name="rs">The rs.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="userId">The user id.</param>
        public void SaveRuleset(Ruleset rs, string tenantId, string userId)
        {
            // Saving is handed straight to the store.
            this.rsRepo.SaveRuleset(rs, tenantId, userId);
        }
    }
}
