/*
 * Declares an asynchronous yes/no check of a root tenant's license by tenant ID.
 */
using System;
using System.Threading.Tasks;

namespace NorbeVex.AuthServer.Core.Contracts.Validators
{
    public interface ITenantLicenseValidator
    {
        Task<bool> ValidateRootTenantLicense(String tenantId);
    }
}
