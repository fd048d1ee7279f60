/*
 * Loads and saves rulesets for a tenant by passing each call to a data-access object resolved at
 * construction. Any exception is written to the optional log session and then rethrown unchanged
 * to the caller.
 */
using System;

using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Rules.Core.DAL;
using NorbeVex.Rules.Utils;

namespace NorbeVex.Rules.Core
{
    public class RulesetDBService : IRulesetStore
    {
        #region Private Properties

        private IRulesetDAL DAL { get; set; }

        #endregion

        public LogSession Log { get; set; }

        public RulesetDBService(LogSession log = null)
        {
            // The data-access implementation comes from DALImplementationFactory, so the store
            // used depends on how that factory resolves IRulesetDAL.
            DAL = DALImplementationFactory.Resolve<IRulesetDAL>();
            Log = log;
        }

        public RulesetList GetRulesets(string tenantId)
        {
            try
            {
                return DAL.GetRulesets(tenantId);
            }
            catch (Exception ex)
            {
                if (Log != null)
                {
                    Log.Exception(ex, "While getting all rulesets");
                }
                // A bare throw keeps the original stack trace; logging is skipped when no log
                // session was passed in.
                throw;
            }
        }

        public Ruleset GetRuleset(RulesetIdentifier rsid, string tenantId)
        {
            try
            {
                return DAL.GetRuleset(rsid, tenantId);
            }
            catch (Exception ex)
            {
                if (Log != null)
                {
                    Log.Exception(ex, "While getting rulesets: "+rsid.ToString());
                }
                throw;
            }
        }
        
        public void SaveRuleset(Ruleset rs, string tenantId, string userId)
        {
            try
            {
                // A ruleset whose DBId is reported invalid by IsInValid is treated as new and
                // created; otherwise the existing record is updated.
                if (rs.Identifier.DBId.IsInValid())
                {
                    DAL.CreateRuleset(rs, userId);
                }
                else
                {
                    DAL.UpdateRuleset(rs,userId);
                }
            }
            catch (Exception ex)
            {
                if (Log != null)
                {
                    Log.Exception(ex, "While saving ruleset {0}", rs.Identifier.ToString());
                }
                throw;
            }
        }
    }
}
