namespace NorbeVex.RestApiSDK.DomainModels
{
    /// <summary>
    /// Body of TenantRegistrationClient.PostSelfRegistratedTenant. The web application serves no
    /// registration endpoint, so no member is known yet.
    /// </summary>
    public class TenantRegistrationDTO
    {
    }
}
