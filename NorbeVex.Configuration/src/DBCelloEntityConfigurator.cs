/*
 * Registers entity metadata read from the database into an EntityConfig, then adds one entity type
 * defined in code. ReadFromDB fetches all entities, then the base fields of all of them in a
 * single call, and for each entity chains its key, schema, connection and naming settings onto the
 * configuration before attaching its base fields and privileges. Configure calls ReadFromDB first,
 * so ProductAnalytics is added after the database entities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Configuration.DAL;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.DataManagement;

namespace NorbeVex.Configuration
{
    /// <summary>
    /// DBCelloEntityConfigurator
    /// </summary>
    public class DBCelloEntityConfigurator : IEntityConfigurator
    {
        /// <summary>
        /// Configure
        /// </summary>
        /// <param name="entityConfiguration">The entity configuration.</param>
        public void Configure(EntityConfig entityConfiguration)
        {
            this.ReadFromDB(entityConfiguration);

            // Added even when the database returned no entities, because ReadFromDB only returns
            // early in that case.
            entityConfiguration.Add<NorbeVex.Model.ProductAnalytics.ProductAnalytics>();
        }

        /// <summary>
        /// Populate the entity meta data information from db
        /// </summary>
        /// <param name="entityConfig">EntityConfigExpression</param>
        public void ReadFromDB(EntityConfig entityConfig)
        {
            Dictionary<string, EntityMetaData> entityMetaDataDetails = null;
            Dictionary<string, EntityFieldMetaData> baseFieldMetaDataDetails = null;
            Dictionary<string, Dictionary<string, EntityFieldMetaData>> baseMetadataDetails = null;

            var celloConfigurationDAL = (ICelloConfigurationDAL)DALImplementationFactory.GetDALImplementation(typeof(ICelloConfigurationDAL));

            entityMetaDataDetails = celloConfigurationDAL.GetAllEntityMetaData();

            // With no entities nothing else is read or added, base fields included.
            if (entityMetaDataDetails == null || entityMetaDataDetails.Count < 1) return;

            // Base fields for all entity identifiers come back in one batch, keyed by entity
            // identifier, instead of one query per entity.
            baseMetadataDetails = celloConfigurationDAL.GetBaseFieldsForEntities(entityMetaDataDetails.Keys.ToArray());

            foreach (EntityMetaData entityMetaData in entityMetaDataDetails.Values)
            {
                // An entity with no base-field entry gets null here and ends up with an empty
                // field dictionary.
                baseFieldMetaDataDetails = baseMetadataDetails.ContainsKey(entityMetaData.EntityIdentifier) ? baseMetadataDetails[entityMetaData.EntityIdentifier] : null;

                // Add must come first so that Entities holds this identifier for the lines below;
                // each With call sets one setting on that entry.
                entityConfig.Add(entityMetaData.EntityIdentifier)
                    .WithPrimaryKey(entityMetaData.PrimaryKeyName)
                    .WithSchemaTableName(entityMetaData.SchemaTableName)
                    .WithDisplayColumnName(entityMetaData.DisplayColumnName)
                    .WithExtendedSchemaTableName(entityMetaData.ExtendedSchemaTableName)
                    .WithConnectionStringName(entityMetaData.EntitySchemaTableConnectionStringName)
                    .WithExtendedConnectionStringName(entityMetaData.ExtnSchemaTableConnectionName)
                    .WithRefernceSchema(entityMetaData.ReferencedSchema)
                    .Extensible(entityMetaData.IsExtensible)
                    .WithEntityName(entityMetaData.EntityName)
                    .WithTenantIdColumnName(entityMetaData.TenantIdColumnName);

                // Replaces any field dictionary the Add chain set with a fresh one, so only the
                // database base fields end up in it.
                entityConfig.Entities[entityMetaData.EntityIdentifier].FieldsMetaData = new Dictionary<string, EntityFieldMetaData>();

                if (baseFieldMetaDataDetails != null && baseFieldMetaDataDetails.Count > 0)
                {
                    foreach (EntityFieldMetaData fieldDetails in baseFieldMetaDataDetails.Values)
                    {
                        // Keyed by EntityFieldIdentifier; two base fields with the same identifier
                        // make Dictionary.Add throw ArgumentException.
                        entityConfig.Entities[entityMetaData.EntityIdentifier].FieldsMetaData.Add(fieldDetails.EntityFieldIdentifier, fieldDetails);
                    }
                }

                entityConfig.Entities[entityMetaData.EntityIdentifier].EntityPrivileges = entityMetaData.EntityPrivileges;
            }
        }
    }
}
