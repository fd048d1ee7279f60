/*
 * Builds feature definitions for one module through fluent calls: Add registers a Feature object
 * and a tuple of its privileges and two string lists, and makes that feature current. The other
 * With* methods act on the current feature, so Add must be called first; with no current feature,
 * the dictionary lookups in WithEntities, WithPrivileges and WithDataViews throw, while WithName
 * does nothing.
 */
using System;
using System.Collections.Generic;

using NorbeVex.Model.AccessControlManagement;
using NorbeVex.Model.LicenseManagement;
using NorbeVex.Model.DataManagement;

using NorbeVex.Library.Helpers;
using System.Globalization;

namespace NorbeVex.Configuration
{
    /// <summary>
    /// Fluent feature configuration class
    /// </summary>
    public class FeatureConfig
    {
        /// <summary>
        /// Keyed by feature id; Item1 maps privilege keys to Privilege objects, Item2 is the list
        /// WithEntities appends to and Item3 the list WithDataViews hands to its callback.
        /// </summary>
        internal Dictionary<string, Tuple<Dictionary<string, Privilege>, List<string>, FluentList<string>>> Features = new Dictionary<string, Tuple<Dictionary<string, Privilege>, List<string>, FluentList<string>>>();
        /// <summary>
        /// Holds the Feature object for each id; Add writes this and Features together, so their
        /// keys match.
        /// </summary>
        internal Dictionary<string, Feature> DictFeatures = new Dictionary<string, Feature>();

        /// <summary>
        /// Current feature id
        /// </summary>
        private string CurrentFeatureId { get; set; }

        /// <summary>
        /// feature module code
        /// </summary>
        private string ModuleCode { get; set; }

        /// <summary>
        /// Constructor to initialize module code
        /// </summary>
        /// <param name="moduleCode"></param>
        public FeatureConfig(string moduleCode)
        {
            // Every feature added through this instance gets this module code.
            this.ModuleCode = moduleCode;
        }

        /// <summary>
        /// Add a new feature to the config
        /// </summary>
        /// <param name="featureId"></param>
        /// <returns></returns>
        public FeatureConfig Add(string featureId)
        {
            // A repeated feature id throws ArgumentException and leaves the current feature
            // unchanged.
            if (!Features.ContainsKey(featureId))
            {
                Dictionary<string, Privilege> privileges = new Dictionary<string, Privilege>();
                List<string> dataViews = new List<string>();
                FluentList<string> entities = new FluentList<string>();

                // FeatureName starts as the id until WithName changes it; CreatedOn uses local
                // time.
                Feature feature = new Feature
                {
                    FeatureCode = featureId,
                    FeatureName = featureId,
                    FeatureModuleCode = ModuleCode,
                    Status = true,
                    CreatedBy = "Admin",
                    CreatedOn = DateTime.Now
                };

                DictFeatures.Add(featureId, feature);
                Features.Add(featureId, Tuple.Create(privileges, dataViews, entities));
                CurrentFeatureId = featureId;
            }
            else
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Feature [{0}] already added to the system!", featureId));
            }
            return this;
        }

        /// <summary>
        /// Configures the feature name
        /// </summary>
        /// <param name="featureName"></param>
        /// <returns></returns>
        public FeatureConfig WithName(string featureName)
        {
            // A null or empty name, or no current feature, leaves the name as it is without error.
            if (!string.IsNullOrEmpty(CurrentFeatureId) && !string.IsNullOrEmpty(featureName))
            {
                DictFeatures[CurrentFeatureId].FeatureName = featureName;
            }
            return this;
        }

        /// <summary>
        /// Config entities to features
        /// </summary>
        /// <param name="featureEntitiesFunction"></param>
        /// <returns></returns>
        public FeatureConfig WithEntities(Action<FeatureEntityConfig> featureEntitiesFunction)
        {
            // The entity builder receives this config; the ids it collects are appended
            // afterwards, so repeated calls accumulate.
            FeatureEntityConfig entityConfigFunction = new FeatureEntityConfig(this);

            featureEntitiesFunction(entityConfigFunction);
            Features[CurrentFeatureId].Item2.AddRange(entityConfigFunction.Entities);
            
            return this;
        }

        /// <summary>
        /// Config privileges to features
        /// </summary>
        /// <param name="featurePrivilegesFunction"></param>
        /// <returns></returns>
        public FeatureConfig WithPrivileges(Action<FeaturePrivilegeConfig> featurePrivilegesFunction)
        {
            FeaturePrivilegeConfig privilegeConfigFunction = new FeaturePrivilegeConfig();

            featurePrivilegesFunction(privilegeConfigFunction);
            foreach (KeyValuePair<string, Privilege> privilege in privilegeConfigFunction.Privileges)
            {
                // Privileges merge by key: a new key is added and an existing key takes the later
                // value, e.g. two calls both naming View keep the second Privilege.
                if (!Features[CurrentFeatureId].Item1.ContainsKey(privilege.Key))
                {
                    Features[CurrentFeatureId].Item1.Add(privilege.Key, privilege.Value);
                }
                else
                {
                    Features[CurrentFeatureId].Item1[privilege.Key] = privilege.Value;
                }
            }
            return this;
        }

        /// <summary>
        /// Config dataviews to features
        /// </summary>
        /// <param name="featureDataViewFunction"></param>
        /// <returns></returns>
        public FeatureConfig WithDataViews(Action<FluentList<string>> featureDataViewFunction)
        {
            // The stored list is passed directly to the callback, so its additions land in the
            // feature with no copy-back step and accumulate over calls.
            var dataViews = Features[CurrentFeatureId].Item3;
            featureDataViewFunction(dataViews);
            
            return this;
        }
    }
}
