/*
 * Declares the "EntityPermission" configuration section as a three-level tree: the section holds
 * named categories, each category holds named entities, and each entity holds named sub-elements.
 * Entities and sub-elements carry the same three string settings, AuthorizationRule, UsageCode and
 * UsageMode, under identical keys, so code reading either level can treat them alike. Only Entity
 * has a further nested collection.
 */
using System.Configuration;
using NorbeVex.EL.Common.Configuration;

namespace NorbeVex.Library.Configuration
{

    public class EntityAccessConfiguration : ConfigurationSection
    {
        public const string SectionName = "EntityPermission";
        private const string entityCategoryProperty = "EntityCategory";

        /// <summary>
        /// The same constant names the key in the attribute and in the indexer lookup, so the
        /// declared property and the value read here always refer to the same key.
        /// </summary>
        [ConfigurationProperty(entityCategoryProperty)]
        public NamedElementCollection<EntityCategoryData> EntityCategory
        {
            get { return (NamedElementCollection<EntityCategoryData>)base[entityCategoryProperty]; }
        }
    }

    public class EntityCategoryData : NamedConfigurationElement
    {
        private const string entityAuthorizationProperty = "Entity";

        /// <summary>
        /// Child entries are read from the "Entity" key, although the property exposing them is
        /// named Entitities.
        /// </summary>
        [ConfigurationProperty(entityAuthorizationProperty)]
        public NamedElementCollection<Entity> Entitities
        {
            get { return (NamedElementCollection<Entity>)base[entityAuthorizationProperty]; }
        }
    }

    public class Entity : NamedConfigurationElement
    {
        private const string authorizationRuleProperty = "AuthorizationRule";
        private const string entitySubElement = "EntitySubElement";
        private const string usageCodeProperty = "UsageCode";
        private const string usageModeProperty = "UsageMode";


        [ConfigurationProperty(authorizationRuleProperty)]
        public string AuthorizationRule
        {
            // The getter returns the stored value through ToString with no trimming or validation,
            // and the setter stores the string unchanged.
            get { return base[authorizationRuleProperty].ToString(); }
            set { base[authorizationRuleProperty] = value; }
        }

        [ConfigurationProperty(usageCodeProperty)]
        public string UsageCode
        {
            get { return base[usageCodeProperty].ToString(); }
            set { base[usageCodeProperty] = value; }
        }

        [ConfigurationProperty(usageModeProperty)]
        public string UsageMode
        {
            get { return base[usageModeProperty].ToString(); }
            set { base[usageModeProperty] = value; }
        }

        /// <summary>
        /// This nested collection under the "EntitySubElement" key lets one entity carry several
        /// named sub-entries, each with its own rule and usage settings.
        /// </summary>
        [ConfigurationProperty(entitySubElement)]
        public NamedElementCollection<EntitySubElement> EntitySubElements
        {
            get { return (NamedElementCollection<EntitySubElement>)base[entitySubElement]; }
        }

    }
    /// <summary>
    /// Uses the same three key strings as Entity but declares no child collection, so the tree ends
    /// at this level.
    /// </summary>
    public class EntitySubElement : NamedConfigurationElement
    {
        private const string authorizationRuleProperty = "AuthorizationRule";
        private const string usageCodeProperty = "UsageCode";
        private const string usageModeProperty = "UsageMode";


        [ConfigurationProperty(authorizationRuleProperty)]
        public string AuthorizationRule
        {
            get { return base[authorizationRuleProperty].ToString(); }
            set { base[authorizationRuleProperty] = value; }
        }

        [ConfigurationProperty(usageCodeProperty)]
        public string UsageCode
        {
            get { return base[usageCodeProperty].ToString(); }
            set { base[usageCodeProperty] = value; }
        }

        [ConfigurationProperty(usageModeProperty)]
        public string UsageMode
        {
            get { return base[usageModeProperty].ToString(); }
            set { base[usageModeProperty] = value; }
        }

    }

}
