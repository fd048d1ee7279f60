/*
 * Builds the privileges of one feature, keyed by id. Add creates a privilege whose name and
 * description both default to its id and marks it current; WithName and WithDescription change
 * only that most recently added privilege, so they must follow its Add.
 */
using NorbeVex.Model.AccessControlManagement;
using System;
using System.Collections.Generic;

namespace NorbeVex.Configuration
{
    public class FeaturePrivilegeConfig
    {
        /// <summary>
        /// Id of the last privilege passed to Add; null until the first Add.
        /// </summary>
        private string CurrentPrivilegeId;
        public FeaturePrivilegeConfig Add(string privilegeId)
        {
            // A repeated id throws ArgumentException; a null id throws ArgumentNullException from
            // ContainsKey.
            if (!this.Privileges.ContainsKey(privilegeId))
            {
                this.CurrentPrivilegeId = privilegeId;
                this.Privileges.Add(privilegeId, new Privilege
                {
                    Id = privilegeId,
                    Name = privilegeId,
                    Description = privilegeId,
                    CreatedBy = "Admin",
                    CreatedOn = DateTime.UtcNow,
                    Status = true
                });
            }
            else
            {
                throw new ArgumentException("Given Privilege already added to this feature!");
            }
            return this;
        }

        public FeaturePrivilegeConfig WithName(string privilegeName)
        {
            // Calls before any Add, or with a null or empty value, are ignored, so the id set by
            // Add stays as the name.
            if (!(String.IsNullOrEmpty(this.CurrentPrivilegeId) || String.IsNullOrEmpty(privilegeName)))
            {
                this.Privileges[this.CurrentPrivilegeId].Name = privilegeName;
            }
            return this;
        }

        public FeaturePrivilegeConfig WithDescription(string description)
        {
            if (!(String.IsNullOrEmpty(this.CurrentPrivilegeId) || String.IsNullOrEmpty(description)))
            {
                this.Privileges[this.CurrentPrivilegeId].Description = description;
            }
            return this;
        }
        internal Dictionary<string, Privilege> Privileges = new Dictionary<string, Privilege>();
    }
}
