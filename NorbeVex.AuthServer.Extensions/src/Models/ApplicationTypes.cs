namespace NorbeVex.AuthServer.Extensions.Models
{
    /// <summary>
    /// Represents the Application Type.
    /// </summary>
    public enum ApplicationTypes
    {
        /// <summary>
        /// Internal Web Application
        /// </summary>
        InternalWeb=0,

        /// <summary>
        /// Internal App for Mobile Access
        /// </summary>
        InternalMobile,

        /// <summary>
        /// External Tenant App (ie) Can be used only by user assigned tenant.
        /// </summary>
        ExternalTenant,

        /// <summary>
        /// Multi Tenancy Access.
        /// </summary>
        MultiTenantAccess,

        /// <summary>
        /// A tenant's own web application (the one its login URL opens).
        /// </summary>
        Tenant,

        /// <summary>
        /// Any other application.
        /// </summary>
        Other
    }
}
