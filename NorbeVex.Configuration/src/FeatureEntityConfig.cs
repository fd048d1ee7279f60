/*
 * Collects the entity identifiers for one feature and pushes any privileges declared on an added
 * entity type into the owning feature configuration. The generic Add takes the name from
 * EntityIdentifierAttribute and ends in the same duplicate check as Add(string). Each Add returns
 * this, so calls chain.
 */
using NorbeVex.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Globalization;

namespace NorbeVex.Configuration
{
    public class FeatureEntityConfig
    {
        /// <summary>
        /// Owning feature configuration, used only to receive privileges found on entity types.
        /// </summary>
        FeatureConfig featureConfig;
        internal List<string> Entities = new List<string>();
        public FeatureEntityConfig(FeatureConfig featureConfig)
        {
            this.featureConfig = featureConfig;
        }
        /// <summary>
        /// An identifier attribute whose Name is empty falls back to the type name, so on class
        /// Order it adds "Order".
        /// </summary>
        public FeatureEntityConfig Add<T>()
        {
            var t = typeof(T);
            var entityIdentifier = t.GetCustomAttributes(typeof(EntityIdentifierAttribute), false);
            // Attributes are read with inherit false, so ones declared only on a base type are not
            // seen. Without the identifier attribute nothing enters Entities, yet the descriptor's
            // privileges below are still applied.
            if (entityIdentifier != null && entityIdentifier.Count() > 0)
            {
                var entityIdentifierName = ((EntityIdentifierAttribute)entityIdentifier.FirstOrDefault()).Name;
                this.Add(string.IsNullOrEmpty(entityIdentifierName) ? t.Name : entityIdentifierName);
            }
            else
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "EntityIdentifierAttribute not found for the given type [{0}]!", t.Name));
            }
            var entityDescriptor = t.GetCustomAttributes(typeof(EntityDescriptorAttribute), false);
            if (entityDescriptor != null && entityDescriptor.Count() > 0)
            {
                var entityDes = entityDescriptor[0] as EntityDescriptorAttribute;
                if (!string.IsNullOrEmpty(entityDes.Privileges))
                {
                    featureConfig.WithPrivileges(p =>
                    {
                        // Pieces are passed as split, so "Read, Write" gives "Read" and " Write"
                        // with its leading space.
                        entityDes.Privileges.Split(',').ToList().ForEach(x =>
                        {
                            p.Add(x);
                        });
                    });

                }
            }
            return this;
        }
        public FeatureEntityConfig Add(string entityIdentifier)
        {
            // Contains compares strings ordinally and case-sensitively; a repeated identifier
            // throws instead of being ignored.
            if (!Entities.Contains(entityIdentifier))
            {
                Entities.Add(entityIdentifier);
            }
            else
            {
                throw new ArgumentException("Given Entity already added to this feature!");
            }

            return this;
        }
    }
}
