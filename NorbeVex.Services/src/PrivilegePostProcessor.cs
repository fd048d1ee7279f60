/*
 * Cuts a role's privilege set down to what both the tenant license and the login scopes allow.
 * PostFetch takes the TenantLicense as args[0] and the privilege dictionary as args[1]. It removes
 * entries from that dictionary in place, so the caller sees the reduced set. The remaining
 * post-processor hooks do no work and return true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using NorbeVex.Library;
using NorbeVex.Model.LicenseManagement;
using System.Threading.Tasks;

namespace NorbeVex.Services
{
    public class PrivilegePostProcessor : IEntityPostProcessor, IPostProcessorProvider
    {
        #region IEntityPostProcessor Members
        public bool PostFetch(object entity, params object[] args)
        {
            // Validate the input
            if (entity == null || args == null || args.Length < 2)
                return true;

            if (args[0] == null
                || args[1] == null)
                return true;
            try
            {
                var loginContext = UserIdentity.AdditionalProperties;
                // Without a non-null "scopes" login property, no filtering takes place.
                if (loginContext == null || loginContext.Count < 1 || !loginContext.ContainsKey("scopes") || loginContext["scopes"] == null)
                    return true;

                var cli = args[0] as TenantLicense;
                if (cli == null)
                {
                    // The log write runs on a background task that is not awaited, and false is
                    // returned.
                    Task.Run(() => { LogService.Write("Unable to find the tenant license in the Privilege Entity post processor" + Environment.StackTrace); });
                    return false;
                }

                List<string> lstFeature = new List<string>();

                // Example: scopes "A,B" gives ["A","B"], and "A" gives ["A"]. Entries are not
                // trimmed, so "A, B" yields " B".
                var lstScope = loginContext["scopes"].Contains(',') ? loginContext["scopes"].Split(',').ToList() : new List<string> { loginContext["scopes"] };

                lstFeature = lstScope;
                // Only codes that are both licensed and in scope remain. License features A and C
                // with scopes A,B leave [A].
                var lstFeatureCode = cli.LicenseFeatureDetails.Select(x => x.Value.FeatureCode).ToList().Intersect(lstFeature).ToList();

                // The ids of the privileges granted by the remaining features form the allowed
                // set.
                var privileges = ServiceLocator.Resolve<IPrivilegeService>().GetPrivilegesbyFeatureIds(lstFeatureCode.ToArray());
                var lstPrivilege = privileges.Values.Select(x => x.Id).ToList();

                var actualPrivilege = args[1] as Dictionary<string, RolePrivilege>;
                if (actualPrivilege == null || actualPrivilege.Count < 1)
                {
                    Task.Run(() => { LogService.Write("Unable to find the role privileges in the Privilege Entity post processor" + Environment.StackTrace); });
                    return false;
                }

                // Any role privilege whose PrivilegeId is not in the allowed set is selected. The
                // keys are collected first because removing from a dictionary while enumerating it
                // would throw.
                List<string> lstKeytoRemove = actualPrivilege.Where(x => !lstPrivilege.Contains(x.Value.PrivilegeId)).Select(x => x.Key).Distinct().ToList();
                for (int i = 0; i < lstKeytoRemove.Count(); i++)
                {
                    if (actualPrivilege.ContainsKey(lstKeytoRemove[i]))
                        actualPrivilege.Remove(lstKeytoRemove[i]);
                }

            }
            catch (DbException ex)
            {
                // Only database errors are wrapped. Other exceptions pass through unchanged.
                throw new PrivilegeException("Exception while post processing the privileg.", ex);
            }

            return true;
        }


        public bool PostSearch(object entity, params object[] args)
        {
            return true;
        }
        #endregion

        #region IPostProcessorProvider Members

        public bool PostProcessorInsert(string referenceId, object entity, params object[] args)
        {
            return true;
        }

        public bool PostProcessorUpdate(string referenceId, object entity, params object[] args)
        {
            return true;
        }

        public bool PostProcessorDelete(string referenceId, object entity, params object[] args)
        {
            return true;
        }

        public bool PostProcessorPermanentDelete(string referenceId, object entity, params object[] args)
        {
            return true;
        }

        public bool PostProcessorActivate(string referenceId, object entity, params object[] args)
        {
            return true;
        }
        #endregion
    }
}
