/*
 * Builds an in-memory map of entity permission settings from the EntityPermission configuration
 * section and answers lookups against it. GetEntity loads the map on first use, or whenever the
 * shared static field is null or empty, through LoadEntityPermissionFromConfiguration. That method
 * turns each configured category into a SerializableEntityCategory, and ReadEntityValues turns
 * each entity into a SerializableEntity with one level of sub-elements. The loaded map is also
 * handed to CelloCacheManager under the cache key, but lookups read only the static field.
 * RefreshCache clears both, so the next GetEntity reloads from a re-read section.
 */
using System;
using System.Configuration;
using System.Security.Principal;
using System.Collections.Generic;
using System.Web;
using System.Xml.Serialization;
using System.Web.UI;
using NorbeVex.Library.Configuration;

namespace NorbeVex.Library.Provider
{
    /// <summary>
    /// Entity XML cache class
    /// </summary>
    public static class EntityPermissionConfigurationProvider
    {
        /// <summary>
        /// Cache Key
        /// </summary>
        private const string _cacheKey = "EntityPermissionsCacheArea";

        /// <summary>
        /// Entity List
        /// </summary>
        static Dictionary<string, SerializableEntityCategory> serializableEntityCategoryList = new Dictionary<string, SerializableEntityCategory>();

        /// <summary>
        /// Gets the entity.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="key">The key.</param>
        /// <returns>return entity</returns>
        public static SerializableEntity GetEntity(string category, string key)
        {
            // An empty map counts as not loaded, so after RefreshCache resets the field to an
            // empty dictionary the next lookup reloads; when the section is missing the load
            // returns null and every later call tries the load again.
            if (serializableEntityCategoryList == null || serializableEntityCategoryList.Count < 1)
            {
                serializableEntityCategoryList = LoadEntityPermissionFromConfiguration();
                if (serializableEntityCategoryList != null)
                {
                    // Only a successfully built map is stored in the cache; later lookups keep
                    // reading the static field, not this cached copy.
                    CelloCacheManager.AddToCacheWithAutoRefresh(_cacheKey, serializableEntityCategoryList);
                }
            }

            // A missing or category-less configuration section makes every lookup return null
            // rather than throw.
            if (serializableEntityCategoryList == null || serializableEntityCategoryList.Count <= 0)
            {
                return null;
            }

            // A null category or key makes ContainsKey throw ArgumentNullException; an unknown
            // category or entity name returns null. Categories without entities carry a null
            // Entities map, hence the check before looking up the key.
            if (serializableEntityCategoryList.ContainsKey(category) && serializableEntityCategoryList[category] != null)
            {
                SerializableEntityCategory serializableEntityCategory = serializableEntityCategoryList[category];
                if (serializableEntityCategory.Entities != null && serializableEntityCategory.Entities.ContainsKey(key))
                {
                    return serializableEntityCategory.Entities[key];
                }
            }

            return null;
        }

        /// <summary>
        /// Loads the entity permission from configuration.
        /// </summary>
        /// <returns>return entity permission from configuration</returns>
        private static Dictionary<string, SerializableEntityCategory> LoadEntityPermissionFromConfiguration()
        {
            // Returns null when the section is absent or has no categories, which GetEntity treats
            // as nothing configured.
            EntityAccessConfiguration entityAccessConfiguration = (EntityAccessConfiguration)ConfigurationManager.GetSection("EntityPermission");
            if (entityAccessConfiguration == null || entityAccessConfiguration.EntityCategory == null || entityAccessConfiguration.EntityCategory.Count == 0)
            {
                return null;
            }
            Dictionary<string, SerializableEntityCategory> entityAccessCategoryValues = new Dictionary<string, SerializableEntityCategory>();

            foreach (EntityCategoryData entityCategoryData in entityAccessConfiguration.EntityCategory)
            {
                // Stays null for a category with no entities, so readers of Entities must check
                // for null.
                Dictionary<string, SerializableEntity> entities = null;
                if (entityCategoryData.Entitities != null && entityCategoryData.Entitities.Count > 0)
                {
                    entities = new Dictionary<string, SerializableEntity>();
                    foreach (Entity entity in entityCategoryData.Entitities)
                    {
                        SerializableEntity serializableEntity = ReadEntityValues(entity);

                        // When two entities in one category share a name, the first one read is
                        // kept and later ones are dropped without error.
                        if (!entities.ContainsKey(entity.Name))
                        {
                            entities.Add(entity.Name, serializableEntity);
                        }
                    }

                }
                SerializableEntityCategory serializableEntityCategory = new SerializableEntityCategory();
                serializableEntityCategory.Name = entityCategoryData.Name;
                serializableEntityCategory.Entities = entities;
                // Duplicate category names are not filtered: Dictionary.Add throws
                // ArgumentException on the second one, and a null name throws
                // ArgumentNullException, aborting the whole load.
                entityAccessCategoryValues.Add(serializableEntityCategory.Name, serializableEntityCategory);
            }
            return entityAccessCategoryValues;
        }

        /// <summary>
        /// Reads the entity values.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>return entity values</returns>
        private static SerializableEntity ReadEntityValues(Entity entity)
        {
            // Sub-elements are read only one level deep; the SerializableEntity built for each
            // sub-element leaves its own EntitySubElements null.
            Dictionary<string, SerializableEntity> entitySubElements = null;

            if (entity.EntitySubElements != null && entity.EntitySubElements.Count > 0)
            {
                entitySubElements = new Dictionary<string, SerializableEntity>();
                foreach (EntitySubElement entitySubElement in entity.EntitySubElements)
                {
                    SerializableEntity serializableSubEntity = new SerializableEntity()
                    {
                        Name = entitySubElement.Name,
                        AuthorizationRule = entitySubElement.AuthorizationRule,
                        UsageCode = entitySubElement.UsageCode
                    };

                    // An empty UsageMode leaves the property at the enum's default value; a
                    // non-empty value must match a UsageMode member name exactly, since this
                    // Enum.Parse overload is case-sensitive and throws ArgumentException
                    // otherwise.
                    if (!string.IsNullOrEmpty(entitySubElement.UsageMode))
                    {
                        serializableSubEntity.UsageMode = (UsageMode)Enum.Parse(typeof(UsageMode), entitySubElement.UsageMode);
                    }

                    // Duplicate sub-element names keep the first entry, as with entities.
                    if (!entitySubElements.ContainsKey(entitySubElement.Name))
                    {
                        entitySubElements.Add(entitySubElement.Name, serializableSubEntity);
                    }
                }
            }

            SerializableEntity serializableEntity = new SerializableEntity()
            {
                Name = entity.Name,
                AuthorizationRule = entity.AuthorizationRule,
                UsageCode = entity.UsageCode,
                EntitySubElements = entitySubElements
            };

            if (!string.IsNullOrEmpty(entity.UsageMode))
            {
                serializableEntity.UsageMode = (UsageMode)Enum.Parse(typeof(UsageMode), entity.UsageMode);
            }

            return serializableEntity;
        }

        /// <summary>
        /// Refreshes the cache.
        /// </summary>
        public static void RefreshCache()
        {
            // Removes the cached copy, makes the next read of the EntityPermission section come
            // from the configuration file again, and swaps in an empty map so the next GetEntity
            // sees Count 0 and reloads; without the section refresh the reload would return the
            // previously loaded section.
            CelloCacheManager.RemoveFromCache(_cacheKey);
            ConfigurationManager.RefreshSection("EntityPermission");
            serializableEntityCategoryList = new Dictionary<string, SerializableEntityCategory>();
        }
    }

    /// <summary>
    /// SerializableEntityCategory class
    /// </summary>
    [Serializable]
    public class SerializableEntityCategory
    {
        /// <summary>
        /// Gets/Sets Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets/Sets Entities
        /// </summary>
        public Dictionary<string, SerializableEntity> Entities { get; set; }
    }

    /// <summary>
    /// SerializableEntity class
    /// </summary>
    [Serializable]
    public class SerializableEntity
    {
        /// <summary>
        /// Gets/Sets Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets/Sets AuthorizationRule
        /// </summary>
        public string AuthorizationRule { get; set; }

        /// <summary>
        /// Gets/Sets UsageCode
        /// </summary>
        public string UsageCode { get; set; }

        /// <summary>
        /// Gets/Sets UsageMode
        /// </summary>
        public UsageMode UsageMode { get; set; }

        /// <summary>
        /// Gets/Sets EntitySubElements
        /// </summary>
        public Dictionary<string, SerializableEntity> EntitySubElements { get; set; }
    }
}
