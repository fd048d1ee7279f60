/*
 * Storage contract for tenant crypt keys: insert returns the new row id, and get returns the
 * tenant's key.
 */
using NorbeVex.Library.Encryption;

namespace NorbeVex.EncryptionProvider.DAL
{
    public interface ITenantCryptKeyDAL
    {
        string InsertTenantCryptKey(string tenantId, TenantCryptKey tenantCryptKey);
        
        TenantCryptKey GetTenantCryptKey(string tenantId);
    }
}
