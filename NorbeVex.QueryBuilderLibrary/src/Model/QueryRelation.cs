/*
 * Describes a link from a parent query to a related query, with a name, tenant, relation type,
 * render mode and area, and a map of variables between the two.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NorbeVex.QueryBuilderLibrary.Model
{
    [DataContract]
    public class QueryRelation
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string TenantId { get; set; }

        [DataMember]
        public string Name { get; set; }
                
        [DataMember]
        public string Description { get; set; }
                
        [DataMember]
        public string ParentQueryId { get; set; }
    
        [DataMember]
        public string RelatedQueryId { get; set; }

        /// <summary>
        /// Dictionary keys are unique, so each variable name on the key side maps only once.
        /// </summary>
        [DataMember]
        public Dictionary<string, string> VariableMappings { get; set; }

        [DataMember]
        public QueryRelationType RelationType { get; set; }

        [DataMember]
        public QueryRenderMode RenderMode { get; set; }

        [DataMember]
        public QueryRenderArea RenderArea { get; set; }
    }
}
