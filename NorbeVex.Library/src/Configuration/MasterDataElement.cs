using System.Configuration;
using NorbeVex.EL.Common.Configuration;

namespace NorbeVex.Library.Configuration
{
    /// <summary>
    /// Configuration section that lists master-data entities.
    /// </summary>
    public class MasterDataConfiguration : ConfigurationSection
    {
        /// <summary>
        /// representing the section name
        /// </summary>
        public const string SectionName = "masterDataConfiguration";

        /// <summary>
        /// Property name for master data
        /// </summary>
        private const string masterDataProperty = "masterData";

        /// <summary>
        /// Gets or sets collection of master data
        /// </summary>
        [ConfigurationProperty(masterDataProperty)]
        public NamedElementCollection<MasterDataElement> MasterData
        {
            get
            {
                return (NamedElementCollection<MasterDataElement>) this[masterDataProperty];
            }
        }
    }
   
    /// <summary>
    /// One master-data entity: where its table lives, privileges, auditing, and its column and
    /// relation lists.
    /// </summary>
    public class MasterDataElement : NamedConfigurationElement
    {
        /// <summary>
        /// Property name for columns
        /// </summary>
        private const string coumnsProperty = "column";

        /// <summary>
        /// Property name for audit changes
        /// </summary>
        private const string auditChanges = "auditChanges";

        /// <summary>
        /// Property name for deactivate record
        /// </summary>
        private const string deactivateRecord = "deactivateRecord";

        /// <summary>
        /// Property name for static conditions
        /// </summary>
        private const string staticConditionsProperty = "staticConditions";

        /// <summary>
        /// Property name for hyper link columns
        /// </summary>
        private const string hyperLinkColumnsProperty = "hyperLinkColumns";

        /// <summary>
        /// Property name for child relations
        /// </summary>
        private const string childRelationsProperty = "childRelations";

        /// <summary>
        /// Property name for static condition
        /// </summary>
        private const string staticConditionProperty = "staticCondition";

        /// <summary>
        /// Property name for audit information
        /// </summary>
        private const string auditInformationProperty = "auditInformation";

        /// <summary>
        /// Property name connection string name
        /// </summary>
        private const string connectionstringNameProperty = "connectionStringName";

        /// <summary>
        /// Property name for entity name
        /// </summary>
        private const string entityName = "entityName";

        /// <summary>
        /// Property name for table name
        /// </summary>
        private const string tableNameProperty = "tableName";

        /// <summary>
        /// Property name for create privilege
        /// </summary>
        private const string createPrivilegeProperty = "createPrivilege";

        /// <summary>
        /// Property name for update privilege
        /// </summary>
        private const string updatePrivilegeProperty = "updatePrivilege";

        /// <summary>
        /// Property name for delete privilege
        /// </summary>
        private const string deletePrivilegeProperty = "deletePrivilege";

        /// <summary>
        /// Property name for view privilege
        /// </summary>
        private const string viewPrivilegeProperty = "viewPrivilege";

        /// <summary>
        /// Gets or sets entity name.
        /// </summary>
        [ConfigurationProperty(entityName)]
        public string EntityName
        {
            get
            {
                // The string getters call ToString and throw if the attribute yields null.
                return this[entityName].ToString();
            }
            set
            {
                this[entityName] = value;
            }
        }

        /// <summary>
        /// Gets or sets table name.
        /// </summary>
        [ConfigurationProperty(tableNameProperty)]
        public string TableNameProperty
        {
            get
            {
                return this[tableNameProperty].ToString();
            }
            set
            {
                this[tableNameProperty] = value;
            }
        }

        /// <summary>
        /// Gets or sets connection string name
        /// </summary>
        [ConfigurationProperty(connectionstringNameProperty)]
        public string ConnectionstringNameProperty
        {
            get
            {
                return this[connectionstringNameProperty].ToString();
            }
            set
            {
                this[connectionstringNameProperty] = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether audit changes.
        /// </summary>
        [ConfigurationProperty(auditChanges)]
        public bool AuditChanges
        {
            get
            {
                // With no declared default, a missing attribute reads as false.
                return (bool)this[auditChanges];
            }
            set
            {
                this[auditChanges] = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to deactivate record
        /// </summary>
        [ConfigurationProperty(deactivateRecord)]
        public bool DeactivateRecord
        {
            get
            {
                return (bool)this[deactivateRecord];
            }
            set
            {
                this[deactivateRecord] = value;
            }
        }

        /// <summary>
        /// Gets or sets create privilege
        /// </summary>
        [ConfigurationProperty(createPrivilegeProperty)]
        public string CreatePrivilege
        {
            get
            {
                return this[createPrivilegeProperty].ToString();
            }
            set
            {
                this[createPrivilegeProperty] = value;
            }
        }

        /// <summary>
        /// Gets or sets update privilege
        /// </summary>
        [ConfigurationProperty(updatePrivilegeProperty)]
        public string UpdatePrivilege
        {
            get
            {
                return this[updatePrivilegeProperty].ToString();
            }
            set
            {
                this[updatePrivilegeProperty] = value;
            }
        }

        /// <summary>
        /// Gets or sets delete privilege
        /// </summary>
        [ConfigurationProperty(deletePrivilegeProperty)]
        public string DeletePrivilege
        {
            get
            {
                return this[deletePrivilegeProperty].ToString();
            }
            set
            {
                this[deletePrivilegeProperty] = value;
            }
        }

        /// <summary>
        /// Gets or sets view privilege
        /// </summary>
        [ConfigurationProperty(viewPrivilegeProperty)]
        public string ViewPrivilege
        {
            get
            {
                return this[viewPrivilegeProperty].ToString();
            }
            set
            {
                this[viewPrivilegeProperty] = value;
            }
        }

        /// <summary>
        /// Gets or sets collection of coumns
        /// </summary>
        [ConfigurationProperty(coumnsProperty)]
        public NamedElementCollection<MasterDataColumnElement> Columns
        {
            get
            {
                // The collection is read from the "column" element.
                return (NamedElementCollection<MasterDataColumnElement>)this[coumnsProperty];
            }
        }

        /// <summary>
        /// Gets or sets collection of hyper link columns
        /// </summary>
        [ConfigurationProperty(hyperLinkColumnsProperty)]
        public NamedElementCollection<HyperLinkColumn> HyperLinkColumns
        {
            get
            {
                return (NamedElementCollection<HyperLinkColumn>)this[hyperLinkColumnsProperty];
            }
        }

        /// <summary>
        /// Gets or sets static conditions
        /// </summary>
        [ConfigurationProperty(staticConditionProperty)]
        public StaticCondition StaticCondition
        {
            get
            {
                // The property key is "staticCondition", distinct from the unused
                // "staticConditions" constant.
                if (this[staticConditionProperty] == null)
                    return null;

                return (StaticCondition)this[staticConditionProperty];
            }
            set
            {
                this[staticConditionProperty] = value;
            }
        }

        /// <summary>
        /// Gets or sets audit information
        /// </summary>
        [ConfigurationProperty(auditInformationProperty)]
        public AuditFieldInformation AuditInformation
        {
            get
            {
                if (this[auditInformationProperty] == null)
                    return null;

                return (AuditFieldInformation)this[auditInformationProperty];
            }
            set
            {
                this[auditInformationProperty] = value;
            }
        }

        /// <summary>
        /// Gets or sets child relations
        /// </summary>
        [ConfigurationProperty(childRelationsProperty)]
        public NamedElementCollection<ChildRelation> ChildRelations
        {
            get
            {
                return (NamedElementCollection<ChildRelation>)this[childRelationsProperty];
            }
        }
    }
}
