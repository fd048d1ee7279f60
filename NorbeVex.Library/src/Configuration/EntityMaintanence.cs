/*
 * Defines named configuration elements whose settings name tables and columns: audit and status
 * column names, child tables linked by a foreign key column, hyperlink columns, and per-column
 * settings for master data. Each property reads and writes the base indexer under a private key
 * constant that also appears in its ConfigurationProperty attribute. String settings come back
 * through ToString, while boolean and numeric settings check for a null stored value before
 * converting it. MasterDataColumnElement is the only type here that nests another, holding one
 * StaticCondition as its parent filter.
 */
using NorbeVex.EL.Common.Configuration;
using System;
using System.Configuration;


namespace NorbeVex.Library.Configuration
{
    /// <summary>
    /// Holds only column-name strings, one per key, for status, tenant, primary key and the added,
    /// updated and deactivated fields; no value is parsed or checked here.
    /// </summary>
    public class AuditFieldInformation : NamedConfigurationElement
    {
        /// <summary>
        /// Each constant is both the configuration key and the indexer argument, so these exact
        /// strings, with the same case, are the names the configuration must use.
        /// </summary>
        private const string statusColumnProperty = "statusColumn";
        private const string tenantColumnProperty = "tenantColumn";
        private const string primaryColumnProperty = "primaryColumn";
        private const string updatedByProperty = "updatedBy";
        private const string updatedOnProperty = "updatedOn";
        private const string addedOnProperty = "addedOn";
        private const string addedByProperty = "addedBy";
        private const string deActivatedDateProperty = "deActivatedDate";
        private const string deActivatedByProperty = "deActivatedBy";

        [ConfigurationProperty(statusColumnProperty)]
        public string StatusColumn
        {
            // Like the other getters in this class, it returns the stored value's ToString result,
            // so a value written as "Status" comes back as "Status" with no case change or
            // trimming.
            get { return base[statusColumnProperty].ToString(); }
            set { base[statusColumnProperty] = value; }
        }

        [ConfigurationProperty(tenantColumnProperty)]
        public string TenantColumn
        {
            get { return base[tenantColumnProperty].ToString(); }
            set { base[tenantColumnProperty] = value; }
        }

        [ConfigurationProperty(primaryColumnProperty)]
        public string PrimaryColumn
        {
            get { return base[primaryColumnProperty].ToString(); }
            set { base[primaryColumnProperty] = value; }
        }

        [ConfigurationProperty(updatedByProperty)]
        public string UpdatedBy
        {
            get { return base[updatedByProperty].ToString(); }
            set { base[updatedByProperty] = value; }
        }

        [ConfigurationProperty(updatedOnProperty)]
        public string UpdatedOn
        {
            get { return base[updatedOnProperty].ToString(); }
            set { base[updatedOnProperty] = value; }
        }

        [ConfigurationProperty(addedOnProperty)]
        public string AddedOn
        {
            get { return base[addedOnProperty].ToString(); }
            set { base[addedOnProperty] = value; }
        }

        [ConfigurationProperty(addedByProperty)]
        public string AddedBy
        {
            get { return base[addedByProperty].ToString(); }
            set { base[addedByProperty] = value; }
        }

        [ConfigurationProperty(deActivatedDateProperty)]
        public string DeActivatedDate
        {
            get { return base[deActivatedDateProperty].ToString(); }
            set { base[deActivatedDateProperty] = value; }
        }

        [ConfigurationProperty(deActivatedByProperty)]
        public string DeActivatedBy
        {
            get { return base[deActivatedByProperty].ToString(); }
            set { base[deActivatedByProperty] = value; }
        }

    }

    /// <summary>
    /// Describes one child table: its name, the foreign key column linking it, its own tenant and
    /// status column names, and a SoftDelete flag.
    /// </summary>
    public class ChildRelation : NamedConfigurationElement
    {
        private const string childTableProperty = "childTable";
        private const string childForeignKeyColumnNameProperty = "childForeignKeyColumnName";
        private const string childTableSoftDeleteProperty = "childTableSoftDelete";
        private const string childTenantColumnProperty = "childTenantColumn";
        private const string childStatusColumnProperty = "childStatusColumn";



        [ConfigurationProperty(childTableProperty)]
        public string ChildTable
        {
            get { return base[childTableProperty].ToString(); }
            set { base[childTableProperty] = value; }
        }

        [ConfigurationProperty(childForeignKeyColumnNameProperty)]
        public string ChildForeignKeyColumnName
        {
            get { return base[childForeignKeyColumnNameProperty].ToString(); }
            set { base[childForeignKeyColumnNameProperty] = value; }
        }

        [ConfigurationProperty(childTableSoftDeleteProperty)]
        public bool SoftDelete
        {
            get
            {
                // A null stored value is reported as false, so callers cannot tell it apart from
                // an explicit false.
                if (base[childTableSoftDeleteProperty] == null)
                {
                    return false;
                }

                // This is an unboxing cast, not a conversion: it succeeds only when the stored
                // object is a bool, and a stored string such as "true" would throw
                // InvalidCastException, unlike the Convert.ToBoolean calls in
                // MasterDataColumnElement.
                return (bool)base[childTableSoftDeleteProperty];
            }
            
            // The setter stores a boxed bool, which the cast above unboxes again, so a value
            // written through this property reads back unchanged.
            set { base[childTableSoftDeleteProperty] = value; }
        }

        /// <summary>
        /// The property names ending in "Property" are used as they stand; they return the column
        /// names stored under "childTenantColumn" and "childStatusColumn".
        /// </summary>
        [ConfigurationProperty(childTenantColumnProperty)]
        public string ChildTenantColumnProperty
        {
            get { return base[childTenantColumnProperty].ToString(); }
            set { base[childTenantColumnProperty] = value; }
        }

        [ConfigurationProperty(childStatusColumnProperty)]
        public string ChildStatusColumnProperty
        {
            get { return base[childStatusColumnProperty].ToString(); }
            set { base[childStatusColumnProperty] = value; }
        }
    }

    /// <summary>
    /// A single named condition string; MasterDataColumnElement exposes one of these as
    /// ParentFilterCondition.
    /// </summary>
    public class StaticCondition : NamedConfigurationElement
    {
        private const string condition = "condition";

        [ConfigurationProperty(condition)]
        public string Condition
        {
            // The condition text is returned verbatim; it is not parsed or validated here.
            get { return base[condition].ToString(); }
            set { base[condition] = value; }
        }
    }

    /// <summary>
    /// Holds five independent string settings; NavigateUrl and NavigateUrlField are separate keys,
    /// and neither getter falls back to the other when one is unset.
    /// </summary>
    public class HyperLinkColumn : NamedConfigurationElement
    {
        private const string dataTextFieldProperty = "dataTextField";
        private const string navigateUrlFieldProperty = "navigateUrlField";
        private const string navigateUrlProperty = "navigateUrl";
        private const string dataTextFormatStringProperty = "dataTextFormatString";
        private const string headerProperty = "header";

        [ConfigurationProperty(dataTextFieldProperty)]
        public string DataTextField
        {
            get { return base[dataTextFieldProperty].ToString(); }
            set { base[dataTextFieldProperty] = value; }
        }

        [ConfigurationProperty(navigateUrlFieldProperty)]
        public string NavigateUrlField
        {
            get { return base[navigateUrlFieldProperty].ToString(); }
            set { base[navigateUrlFieldProperty] = value; }
        }

        [ConfigurationProperty(navigateUrlProperty)]
        public string NavigateUrl
        {
            get { return base[navigateUrlProperty].ToString(); }
            set { base[navigateUrlProperty] = value; }
        }
        [ConfigurationProperty(dataTextFormatStringProperty)]
        public string DataTextFormatString
        {
            get { return base[dataTextFormatStringProperty].ToString(); }
            set { base[dataTextFormatStringProperty] = value; }
        }
        [ConfigurationProperty(headerProperty)]
        public string Header
        {
            get { return base[headerProperty].ToString(); }
            set { base[headerProperty] = value; }
        }

    }

    /// <summary>
    /// Per-column settings grouped by how they are read: strings through ToString, the four flags
    /// and MaxLength checked for null and then converted with the invariant culture, DisplayAs
    /// parsed into an enum, and ParentFilterCondition read as a nested element.
    /// </summary>
    public class MasterDataColumnElement : NamedConfigurationElement
    {
        private const string fieldIdentifierProperty = "fieldId";

        private const string displayHeaderProperty = "displayHeader";

        private const string parentIdColumnProperty = "parentIdColumn";

        private const string parentTableProperty = "parentTable";

        private const string parentValueColumnProperty = "parentValueColumn";
        private const string parentTenantColumnProperty = "parentTenantColumn";
        private const string parentStatusColumnProperty = "parentStatusColumn";


        private const string displayAsProperty = "displayAs";

        private const string mandatoryProperty = "mandatory";

        private const string regularExpressionProperty = "regularExpression";

        private const string multiLineProperty = "multiLine";

        private const string requiredErrorMessageProperty = "requiredErrorMessage";

        private const string regularExpressionErrorMessageProperty = "regularExpressionErrorMessage";

        private const string maxLengthProperty = "maxLength";


        private const string parentFilterConditionProperty = "parentFilterCondition";


        private const string readOnlyProperty = "readOnly";


        private const string softDeleteProperty = "softDelete";

        private const string pickupListId = "pickupListId";

        private const string childPrivilegePropety = "childPrivilege";



        [ConfigurationProperty(fieldIdentifierProperty)]
        public string FieldId
        {
            get { return base[fieldIdentifierProperty].ToString(); }
            set { base[fieldIdentifierProperty] = value; }
        }

        [ConfigurationProperty(childPrivilegePropety)]
        public string ChildPrivilege
        {
            get { return base[childPrivilegePropety].ToString(); }
            set { base[childPrivilegePropety] = value; }
        }

        [ConfigurationProperty(pickupListId)]
        public string PickupListId
        {
            get { return base[pickupListId].ToString(); }
            set { base[pickupListId] = value; }
        }

        /// <summary>
        /// The parent keys (parentTable, parentIdColumn, parentValueColumn, parentTenantColumn,
        /// parentStatusColumn) are five separate strings; nothing here checks that they are set
        /// together.
        /// </summary>
        [ConfigurationProperty(parentValueColumnProperty)]
        public string ParentValueColumnProperty
        {
            get
            {
                return base[parentValueColumnProperty].ToString();
            }
            set { base[parentValueColumnProperty] = value; }
        }

        [ConfigurationProperty(parentTenantColumnProperty)]
        public string ParentTenantColumnProperty
        {
            get
            {
                return base[parentTenantColumnProperty].ToString();
            }
            set { base[parentTenantColumnProperty] = value; }
        }

        [ConfigurationProperty(parentStatusColumnProperty)]
        public string ParentStatusColumnProperty
        {
            get
            {
                return base[parentStatusColumnProperty].ToString();
            }
            set { base[parentStatusColumnProperty] = value; }
        }

        [ConfigurationProperty(displayHeaderProperty)]
        public string DisplayHeader
        {
            get { return base[displayHeaderProperty].ToString(); }
            set { base[displayHeaderProperty] = value; }
        }

        [ConfigurationProperty(parentIdColumnProperty)]
        public string ParentIdColumnProperty
        {
            get { return base[parentIdColumnProperty].ToString(); }
            set { base[parentIdColumnProperty] = value; }
        }

        [ConfigurationProperty(parentTableProperty)]
        public string ParentTable
        {
            get
            {
                return base[parentTableProperty].ToString();
            }
            set
            {
                base[parentTableProperty] = value;
            }
        }

        [ConfigurationProperty(mandatoryProperty)]
        public bool Mandatory
        {
            get
            {
                if (base[mandatoryProperty] == null)
                {
                    return false;
                }

                // Convert.ToBoolean accepts a stored bool, or a string such as "True" or "false"
                // in any case, but a string such as "1" or "yes" throws FormatException.
                return Convert.ToBoolean(base[mandatoryProperty], System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                // Stores the bool itself, which Convert.ToBoolean passes through unchanged on the
                // next read.
                base[mandatoryProperty] = value;
            }
        }

        [ConfigurationProperty(regularExpressionProperty)]
        public string RegularExpression
        {
            get { return base[regularExpressionProperty].ToString(); }
            set { base[regularExpressionProperty] = value; }
        }

        [ConfigurationProperty(softDeleteProperty)]
        public bool SoftDelete
        {
            get
            {
                if (base[softDeleteProperty] == null)
                {
                    return false;
                }

                // Follows the same null-to-false rule and conversion as Mandatory; a stored "TRUE"
                // returns true.
                return Convert.ToBoolean(base[softDeleteProperty], System.Globalization.CultureInfo.InvariantCulture);
            }
            set { base[softDeleteProperty] = value; }
        }

        [ConfigurationProperty(requiredErrorMessageProperty)]
        public string RequiredErrorMessage
        {
            get { return base[requiredErrorMessageProperty].ToString(); }
            set { base[requiredErrorMessageProperty] = value; }
        }

        [ConfigurationProperty(regularExpressionErrorMessageProperty)]
        public string RegularExpressionErrorMessage
        {
            get { return base[regularExpressionErrorMessageProperty].ToString(); }
            set { base[regularExpressionErrorMessageProperty] = value; }
        }

        [ConfigurationProperty(maxLengthProperty)]
        public int MaxLength
        {
            get
            {
                // A null value yields 0, so a stored 0 and a null value read the same.
                if (base[maxLengthProperty] == null)
                {
                    return 0;
                }
                // With the invariant culture, a stored "250" becomes 250, while "25.5" or "abc"
                // throws FormatException and "3000000000" throws OverflowException because it
                // exceeds Int32.MaxValue.
                return Convert.ToInt32(base[maxLengthProperty], System.Globalization.CultureInfo.InvariantCulture);
            }

            set { base[maxLengthProperty] = value; }
        }

        [ConfigurationProperty(multiLineProperty)]
        public bool MultiLine
        {
            get
            {
                // MultiLine and ReadOnly follow the same null-to-false rule and conversion as
                // Mandatory.
                if (base[multiLineProperty] == null)
                {
                    return false;
                }

                return Convert.ToBoolean(base[multiLineProperty], System.Globalization.CultureInfo.InvariantCulture);
            }
            set { base[multiLineProperty] = value; }
        }

        [ConfigurationProperty(readOnlyProperty)]
        public bool ReadOnly
        {
            get
            {
                if (base[readOnlyProperty] == null)
                {
                    return false;
                }

                return Convert.ToBoolean(base[readOnlyProperty], System.Globalization.CultureInfo.InvariantCulture);
            }
            set { base[readOnlyProperty] = value; }
        }

        [ConfigurationProperty(displayAsProperty)]
        public DisplayAs DisplayAs
        {
            // The stored value is turned into text and passed to Enum.Parse, which is
            // case-sensitive here: a name that differs only in case, or that is not a DisplayAs
            // member, throws ArgumentException, while a numeric string parses even if no member
            // has that value.
            get { return (DisplayAs)Enum.Parse(typeof(DisplayAs), base[displayAsProperty].ToString()); }
            // The setter stores the enum value itself; on the next read ToString gives its member
            // name, so Parse returns the same member.
            set { base[displayAsProperty] = value; }
        }

        [ConfigurationProperty(parentFilterConditionProperty)]
        public StaticCondition ParentFilterCondition
        {
            get
            {
                // Returns null when no nested element is stored; otherwise the stored object must
                // be a StaticCondition or the cast throws InvalidCastException.
                if (base[parentFilterConditionProperty] == null)
                {
                    return null;
                }

                return (StaticCondition)base[parentFilterConditionProperty];
            }

            set { base[parentFilterConditionProperty] = value; }
        }
    }
}
