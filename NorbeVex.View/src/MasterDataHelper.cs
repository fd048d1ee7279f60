/*
 * Maps configured master data onto caller-supplied types. The configuration section is read once
 * when the class is first used. Each public method then resolves the master data name to entity
 * details and applies that entry's view privilege, if it has one. It then fetches records through
 * MasterDataServiceProxy and copies each record's Properties dictionary onto a new T by
 * reflection, matching on property name. Missing configuration or input makes them return null or
 * default(T) instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using NorbeVex.Library;
using NorbeVex.Library.Configuration;
using NorbeVex.Model.MasterDataManagement;
using NorbeVex.ServiceProxies.MasterDataManagement;

namespace NorbeVex.View
{
    public static class MasterDataHelper
    {
        /// <summary>
        /// The `as` cast yields null when the section is absent or of another type, and both public
        /// methods then return early.
        /// </summary>
        private static MasterDataConfiguration masterDataConfiguration = ConfigurationManager.GetSection("masterDataConfiguration") as MasterDataConfiguration;
        
        /// <summary>
        /// Returns null, not an empty dictionary, when the name is empty, the configuration or
        /// entity entry is missing, or the service returns no records, so callers must null-check.
        /// </summary>
        public static Dictionary<string, T> GetMasterDataList<T>(string masterDataName) where T : new()
        {
  
            if (string.IsNullOrEmpty(masterDataName) || masterDataConfiguration == null)
            {
                return null;
            }

            var entityDetails = masterDataConfiguration.MasterData.Get(masterDataName);

            if (entityDetails == null || string.IsNullOrEmpty(entityDetails.EntityName))
            {
                return null;
            }

            if (!string.IsNullOrEmpty(entityDetails.ViewPrivilege))
            {
                // The privilege context must be set before the fetch so that the service call runs
                // under the configured view privilege.
                Context.SetPrivilegeContext(entityDetails.ViewPrivilege);
            }

            var masterDataEntities = MasterDataServiceProxy.FetchMasterDataList(masterDataName, UserIdentity.TenantID, entityDetails.EntityName);
            Dictionary<string, T> masterDataRecords = null;

            if (masterDataEntities != null && masterDataEntities.Count > 0)
            {
                masterDataRecords = new Dictionary<string, T>();

                foreach (var masterDataEntityDetails in masterDataEntities.Values)
                {
                    T masterDataRecord = ConvertIntoMasterDataRecords<T>(masterDataEntityDetails);
                    // Dictionary keys are record Identifiers; if two records share the Identifier
                    // "A", the first one converted is kept and the other is dropped.
                    if (masterDataRecord != null && !masterDataRecords.ContainsKey(masterDataEntityDetails.Identifier))
                    {
                        masterDataRecords.Add(masterDataEntityDetails.Identifier, masterDataRecord);
                    }
                }
            }

            return masterDataRecords;
        }

        /// <summary>
        /// Properties of T with no matching key keep their constructor values, and a key holding
        /// null or an empty string is assigned null.
        /// </summary>
        private static T ConvertIntoMasterDataRecords<T>(GenericMasterData masterDataEntity) where T : new()
        {
            var newType = new T();

            var allProperties = newType.GetType().GetProperties();

            for (int i = 0; i < allProperties.Count(); i++)
            {
                if (masterDataEntity.Properties.ContainsKey(allProperties[i].Name))
                {
                    // Nullable types are unwrapped so that an int? property converts to int; the
                    // boxed int is then assignable to the int? property.
                    var valueType = Nullable.GetUnderlyingType(allProperties[i].PropertyType) ?? allProperties[i].PropertyType;

                    var value = (masterDataEntity.Properties[allProperties[i].Name] != null &&
                        masterDataEntity.Properties[allProperties[i].Name].ToString() != string.Empty) ?
                        ConvertIntoValue(masterDataEntity.Properties[allProperties[i].Name], valueType) : null;

                    allProperties[i].SetValue(newType, value);
                }
            }

            return newType;
        }

        private static object ConvertIntoValue(object data, Type propertyType)
        {
            // Guid is parsed separately because Convert.ChangeType handles only IConvertible
            // types, which Guid is not. A failed parse or conversion throws out to the public
            // caller.
            if (propertyType.Equals(typeof(Guid)))
            {
                return Guid.Parse(data.ToString());
            }

            return Convert.ChangeType(data, propertyType);
        }

        public static T GetMasterDataById<T>(string masterDataName, string referenceId) where T : new()
        {
            T masterDataRecord = default(T);
            // default(T) is null for reference types and the zero value for structs.
            if (string.IsNullOrEmpty(referenceId) || string.IsNullOrEmpty(masterDataName) || masterDataConfiguration == null)
            {
                return masterDataRecord;
            }

            var entityDetails = masterDataConfiguration.MasterData.Get(masterDataName);

            if (entityDetails == null || string.IsNullOrEmpty(entityDetails.EntityName))
            {
                return masterDataRecord;
            }

            if (!string.IsNullOrEmpty(entityDetails.ViewPrivilege))
            {
                Context.SetPrivilegeContext(entityDetails.ViewPrivilege);
            }

            var masterDataEntityDetails = MasterDataServiceProxy.FetchMasterDataDetails(masterDataName, referenceId, entityDetails.EntityName);
            masterDataRecord = ConvertIntoMasterDataRecords<T>(masterDataEntityDetails);

            return masterDataRecord;
        }
    }
}
