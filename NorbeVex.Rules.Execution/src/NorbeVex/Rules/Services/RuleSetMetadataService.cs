/*
 * Serves rule set metadata and rule activity definitions by combining records from the data layer
 * with definitions held in RuleConfiguration. Reads query the DAL first and then draw on
 * configuration, either adding entries whose key the stored list lacks or using configuration only
 * when no stored record matches. Writes check their input with Guard and test rule set codes
 * against both configuration and the DAL before storing anything. A DbException is wrapped in a
 * BusinessRuleException. Deleting a rule set removes, in order, the ruleset through the rule
 * service when a tenant is given, then that tenant's activities, then the metadata record.
 */
namespace NorbeVex.Rules.Services
{
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Rules.Core;
    using NorbeVex.Rules.Core.DAL;
    using NorbeVex.Rules.ServiceContracts;
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;
    using System.ServiceModel.Activation;

    /// <summary>
    /// Lets the WCF service run with ASP.NET compatibility when the host turns it on, without
    /// requiring it.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class RuleSetMetadataService : IRuleSetMetadataService
    {
        private const string policyName = "GlobalExceptionLogger";

        #region IRuleSetMetadataService Members

        /// <summary>
        /// Stored entries take precedence over configuration entries that share a key. Example: the
        /// DAL returns {A} and configuration holds {A, B}, so the result is A from the DAL plus B
        /// from configuration. If the DAL returns null, null is returned and nothing from
        /// configuration is added.
        /// </summary>
        public Dictionary<string, RuleSetMetadata> GetAllRuleSetMetadata(string tenantId)
        {
            Guard.NullOrEmpty("tenantId", tenantId);
            Dictionary<string, RuleSetMetadata> ruleList = new Dictionary<string, RuleSetMetadata>();

            try
            {
                IRuleSetMetadataDAL dal = DALImplementationFactory.GetDALImplementation<IRuleSetMetadataDAL>();
                // Only a DbException is wrapped; other exceptions from the DAL propagate
                // unchanged.
                ruleList = dal.Search(new RuleSearchCondition { TenantId = tenantId });
            }
            catch (DbException exception)
            {
                throw new BusinessRuleException("Error while searching rule metadata.", exception);
            }
            if (ruleList != null)
            {
                foreach (KeyValuePair<string, RuleSetMetadata> rule in NorbeVex.Rules.Execution.RuleConfiguration.GetAllRulesetMetadata())
                {
                    if (!ruleList.ContainsKey(rule.Key))
                    {
                        ruleList.Add(rule.Key, rule.Value);
                    }
                }
            }
            return ruleList;
        }

        /// <summary>
        /// Stored activities come first and configuration activities are appended after them.
        /// </summary>
        public Dictionary<string, RuleActivityDefinition> GetRuleActivityDefinitions(string rulesetCode, string tenantId)
        {
            Guard.NullOrEmpty("rulesetCode", rulesetCode);

            Dictionary<string, RuleActivityDefinition> activityDetails = null;

            try
            {
                IRuleActivityDAL dal = DALImplementationFactory.GetDALImplementation<IRuleActivityDAL>();
                activityDetails = dal.GetRuleActivities(rulesetCode, tenantId);
            }
            catch (DbException exception)
            {
                throw new BusinessRuleException("Error while searching rule activity.", exception);
            }

            // A null DAL result is replaced with an empty dictionary so configuration activities
            // still have somewhere to go.
            if (activityDetails == null)
            {
                activityDetails = new Dictionary<string, RuleActivityDefinition>();
            }

            Dictionary<string, RuleActivityDefinition> configActivities = NorbeVex.Rules.Execution.RuleConfiguration.GetActivityDefinitions(rulesetCode);

            if (configActivities != null)
            {
                foreach (var item in configActivities)
                {
                    // This uses Add, not an existence check, so a key present in both the stored
                    // and the configured activities throws ArgumentException.
                    activityDetails.Add(item.Key, item.Value);
                }
            }

            return activityDetails;
        }

        /// <summary>
        /// The new Id from the DAL is written onto the passed definition and also returned.
        /// </summary>
        public string AddRuleActivity(RuleActivityDefinition activityDefinition)
        {
            Guard.Null("activityDefinition", activityDefinition);
            Guard.NullOrEmpty("activityDefinition.RulesetCode", activityDefinition.RulesetCode);
            Guard.NullOrEmpty("activityDefinition.CreatedBy", activityDefinition.CreatedBy);
            ValidateRuleActivityDefinition(activityDefinition);
            try
            {
                IRuleActivityDAL dal = DALImplementationFactory.GetDALImplementation<IRuleActivityDAL>();

                activityDefinition.Id = dal.Create(activityDefinition);
                return activityDefinition.Id;
            }
            catch (DbException exception)
            {
                throw new BusinessRuleException("Error while deleting rule activity.", exception);
            }
        }

        /// <summary>
        /// Entity and open activities need an AssemblyType that splits on commas into exactly two
        /// parts: "Ns.Type, Asm" passes, while "Ns.Type, Asm, Version=1" has three parts and is
        /// rejected. Service-call activities need an endpoint id, and XML activities need output
        /// XML. Activity types not named here pass without checks.
        /// </summary>
        private static void ValidateRuleActivityDefinition(RuleActivityDefinition activityDefinition)
        {
            if (activityDefinition.ActivityType == ActivityType.EntityRuleActivity || activityDefinition.ActivityType == ActivityType.OpenRuleActivity)
            {
                if (string.IsNullOrEmpty(activityDefinition.AssemblyType))
                {
                    throw new ArgumentException("Assembly Type Name cannot be empty!");
                }
                else if (activityDefinition.AssemblyType.Split(',').Length != 2)
                {
                    throw new ArgumentException("Assembly Type Name is invalid!");
                }
            }
            else if (activityDefinition.ActivityType == ActivityType.ServiceCallRuleActivity)
            {
                if (string.IsNullOrEmpty(activityDefinition.ServiceEndpointId))
                {
                    throw new ArgumentException("Service Endpoint cannot be empty!");
                }
            }
            else if (activityDefinition.ActivityType == ActivityType.XMLRuleActivity &&
                string.IsNullOrEmpty(activityDefinition.ServiceOutputXML))
            {
                throw new ArgumentException("Service Output XML cannot be empty!");
            }
        }

        public void DeleteRuleActivity(string activityId, string rulesetCode, string tenantId)
        {
            Guard.NullOrEmpty("activityId", activityId, false);
            Guard.NullOrEmpty("rulesetCode", rulesetCode, false);
            try
            {
                IRuleActivityDAL dal = DALImplementationFactory.GetDALImplementation<IRuleActivityDAL>();
                // tenantId is not guarded, so it goes to the DAL as supplied, even when it is null
                // or empty.
                dal.Delete(activityId, rulesetCode, tenantId);
            }
            catch (DbException exception)
            {
                throw new BusinessRuleException("Error while deleting rule activity.", exception);
            }
        }

        /// <summary>
        /// Configuration is consulted only when no stored record matches the code and tenant.
        /// </summary>
        public RuleSetMetadata GetRuleSetMetadata(string rulesetCode, string tenantId)
        {
            Guard.NullOrEmpty("rulesetCode", rulesetCode);

            RuleSetMetadata ruleSetMetadata = null;
            try
            {
                IRuleSetMetadataDAL dal = DALImplementationFactory.GetDALImplementation<IRuleSetMetadataDAL>();
                Dictionary<string, RuleSetMetadata> result = dal.Search(new RuleSearchCondition
                {
                    RulesetCode = rulesetCode,
                    TenantId = tenantId
                });

                if (result != null && result.Count > 0)
                {
                    // If the search returns more than one entry, only the first one enumerated is
                    // used.
                    ruleSetMetadata = result.First().Value;
                }
            }
            catch (DbException exception)
            {
                throw new BusinessRuleException("Error while fetching rule metadata.", exception);
            }

            if (ruleSetMetadata == null)
            {
                ruleSetMetadata = NorbeVex.Rules.Execution.RuleConfiguration.GetRuleSetMetadata(rulesetCode);
            }

            return ruleSetMetadata;
        }

        /// <summary>
        /// The code must not clash with a rule set defined in configuration or with a stored code
        /// for the same tenant. An empty string is passed as the id to exclude because no record
        /// exists yet. New metadata is always stored with Status set to true.
        /// </summary>
        public string CreateRuleSetMetadata(RuleSetMetadata ruleSetMetadata)
        {
            Guard.Null("ruleSetMetadata", ruleSetMetadata);
            Guard.NullOrEmpty("ruleSetMetadata.Code", ruleSetMetadata.Code);
            Guard.NullOrEmpty("ruleSetMetadata.Name", ruleSetMetadata.Name);
            Guard.NullOrEmpty("ruleSetMetadata.CreatedBy", ruleSetMetadata.CreatedBy);

            if (NorbeVex.Rules.Execution.RuleConfiguration.CheckDuplicateRulesetCode(ruleSetMetadata.Code))
            {
                throw new BusinessRuleException("Duplicate rule set code found!");
            }

            try
            {
                IRuleSetMetadataDAL dal = DALImplementationFactory.GetDALImplementation<IRuleSetMetadataDAL>();

                if (dal.CheckDuplicateRulesetCode(string.Empty, ruleSetMetadata.Code, ruleSetMetadata.TenantId))
                {
                    // This BusinessRuleException passes through unchanged, because the catch below
                    // handles only DbException.
                    throw new BusinessRuleException("Duplicate rule set code found!");
                }

                ruleSetMetadata.Status = true;
                ruleSetMetadata.Id = dal.Create(ruleSetMetadata);
            }
            catch (DbException exception)
            {
                throw new BusinessRuleException("Error while creating new rule metadata.", exception);
            }
            return ruleSetMetadata.Id;
        }

        /// <summary>
        /// Uses the same duplicate checks as creation, but passes the record's own Id to the DAL
        /// check instead of an empty string.
        /// </summary>
        public void UpdateRuleSetMetadata(RuleSetMetadata ruleSetMetadata)
        {
            Guard.Null("ruleSetMetadata", ruleSetMetadata);
            Guard.NullOrEmpty("ruleSetMetadata.Id", ruleSetMetadata.Id);
            Guard.NullOrEmpty("ruleSetMetadata.Code", ruleSetMetadata.Code);
            Guard.NullOrEmpty("ruleSetMetadata.Name", ruleSetMetadata.Name);
            Guard.NullOrEmpty("ruleSetMetadata.UpdatedBy", ruleSetMetadata.UpdatedBy);

            if (NorbeVex.Rules.Execution.RuleConfiguration.CheckDuplicateRulesetCode(ruleSetMetadata.Code))
            {
                throw new BusinessRuleException("Duplicate rule set code found!");
            }

            try
            {
                IRuleSetMetadataDAL dal = DALImplementationFactory.GetDALImplementation<IRuleSetMetadataDAL>();

                if (dal.CheckDuplicateRulesetCode(ruleSetMetadata.Id, ruleSetMetadata.Code, ruleSetMetadata.TenantId))
                {
                    throw new BusinessRuleException("Duplicate rule set code found!");
                }

                dal.Update(ruleSetMetadata);
            }
            catch (DbException exception)
            {
                throw new BusinessRuleException("Error while updating rule metadata.", exception);
            }
        }

        /// <summary>
        /// With an empty tenant the rule service is skipped and every listed activity is deleted.
        /// With a tenant, only activities whose TenantId matches it, ignoring case, are removed.
        /// The activity list comes from GetRuleActivityDefinitions, so it can include definitions
        /// from configuration.
        /// </summary>
        public void DeleteRuleSetMetadata(string rulesetCode, string tenantId)
        {
            Guard.NullOrEmpty("rulesetCode", rulesetCode);

            try
            {
                if (!string.IsNullOrEmpty(tenantId))
                {
                    IRuleService ruleService = ServiceLocator.Resolve<IRuleService>();
                    ruleService.DeleteRuleset(rulesetCode, tenantId);
                }

                Dictionary<string, RuleActivityDefinition> activities = GetRuleActivityDefinitions(rulesetCode, tenantId);
                if (activities != null && activities.Count > 0)
                {
                    IEnumerable<KeyValuePair<string, RuleActivityDefinition>> tenantActivities =
                        activities.Where(x => string.IsNullOrEmpty(tenantId) ||
                            tenantId.Equals(x.Value.TenantId, StringComparison.OrdinalIgnoreCase));

                    foreach (KeyValuePair<string, RuleActivityDefinition> activity in tenantActivities)
                    {
                        DeleteRuleActivity(activity.Key, rulesetCode, tenantId);
                    }
                }

                IRuleSetMetadataDAL dal = DALImplementationFactory.GetDALImplementation<IRuleSetMetadataDAL>();
                // The metadata record is removed last, after the ruleset and its activities.
                dal.Delete(rulesetCode, tenantId);
            }
            catch (DbException exception)
            {
                throw new BusinessRuleException("Error while deleting rule metadata.", exception);
            }
        }

        /// <summary>
        /// Returns one entry per distinct id, so repeated ids are checked only once: ["E1", "E1",
        /// "E2"] gives two entries. Answers come only from RuleConfiguration, and any rule type
        /// other than Validation or Preprocessor reports false.
        /// </summary>
        public Dictionary<string, bool> CheckEntityHasRule(string[] entityIds, EntityRuleType ruleType)
        {
            Guard.NullOrEmptyEnumerable("entityIds", entityIds);
            Dictionary<string, bool> checkResult = new Dictionary<string, bool>();

            foreach (var entity in entityIds)
            {
                if (!checkResult.ContainsKey(entity))
                {
                    bool hasRule = false;
                    switch (ruleType)
                    {
                        case EntityRuleType.Validation:
                            hasRule = NorbeVex.Rules.Execution.RuleConfiguration.HasEntityValidationRule(entity);
                            break;

                        case EntityRuleType.Preprocessor:
                            hasRule = NorbeVex.Rules.Execution.RuleConfiguration.HasEntityPreProcessRule(entity);
                            break;
                    }

                    checkResult.Add(entity, hasRule);
                }
            }

            return checkResult;
        }

        #endregion IRuleSetMetadataService Members
    }
}
