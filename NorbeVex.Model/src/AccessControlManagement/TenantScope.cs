#region Namespace

using System;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

#endregion Namespace

namespace NorbeVex.Model.AccessControlManagement
{
    /// <summary>
    /// A tenant scope: the query that lists the tenants whose records an operation reaches
    /// </summary>
    [Serializable]
    [DataContract]
    public class TenantScope
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the query that returns the tenant ids; @TenantId stands for the operational tenant.
        /// </summary>
        [DataMember]
        public string FilterQuery { get; set; }

        /// <summary>
        /// Gets or sets the created by.
        /// </summary>
        [DataMember]
        public string CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets the created on.
        /// </summary>
        [DataMember]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Gets or sets the updated by.
        /// </summary>
        [DataMember]
        public string UpdatedBy { get; set; }

        /// <summary>
        /// Gets or sets the updated on.
        /// </summary>
        [DataMember]
        public DateTime? UpdatedOn { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        [DataMember]
        public bool Status { get; set; }

        /// <summary>
        /// Puts a tenant into a tenant scope query: every @TenantId (in any letter case) in the
        /// query becomes the tenant id as a quoted literal with its single quotes doubled, or NULL
        /// without a tenant.
        /// </summary>
        /// <param name="query">The filter query of the tenant scope.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <returns>The query with the tenant id.</returns>
        public static string TransformTenantScopeCondtion(string query, string tenantId)
        {
            if (string.IsNullOrEmpty(query))
            {
                return query;
            }

            string value = tenantId == null ? "NULL" : "'" + tenantId.Replace("'", "''") + "'";
            return Regex.Replace(query, @"@TenantId\b", match => value, RegexOptions.IgnoreCase);
        }
    }
}
