using NorbeVex.Rules.Core;
using NorbeVex.Rules.Core.DAL;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Execution
{
    /// <summary>
    /// DefaultRulesetManager
    /// </summary>
    public class DefaultRulesetManager
    {
        /// <summary>
        /// All loading and saving goes through this store; the manager holds no ruleset state of
        /// its own.
        /// </summary>
        private IRulesetStore rsRepo;
        private LogSession log;

        /// <summary>
        /// Gets or sets the log.
        /// </summary>
        /// <value>The log.</value>
        public LogSession Log
        {
            get { return log; }
            // Setting Log also passes it to the store, so rsRepo must be set first, which the
            // constructor does.
            set { log = value; rsRepo.Log = log; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultRulesetManager"/> class.
        /// </summary>
        /// <param name="ds">The ds.</param>
        public DefaultRulesetManager(IRulesetStore ds)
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
            // Returns whatever list the store gives for the tenant; the loop below only traces it.
            RulesetList lst = rsRepo.GetRulesets(tenantId);

            foreach (Ruleset rs in lst)
            {
                // Uses the non-short-circuit operator, so both sides are always evaluated; the
                // trace runs only when both Log and rs are non-null.
                if (Log != null & rs != null)
                {
                    RulesetIdentifier id = rs.Identifier;

                    Log.InitialisationTrace("Default Ruleset [code: {0}, groupcode: {1}] loaded", id.Code, id.GroupCode);
                }
            }
            return lst;
        }

        /// <summary>
        /// Saves the ruleset.
        /// </summary>
        /// <param name="rs">The rs.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="user">The user.</param>
        public void SaveRuleset(Ruleset rs, string tenantId, string user)
        {
            // Saving is handed straight to the store, with no check or logging here.
            this.rsRepo.SaveRuleset(rs, tenantId, user);
        }
    }
}
