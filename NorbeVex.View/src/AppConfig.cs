namespace NorbeVex.View
{
    using System.IO;

    /// <summary>
    /// Where the web application keeps a tenant's files.
    /// </summary>
    public static class AppConfig
    {
        /// <summary>
        /// The path of a tenant's logo under the logo folder: the tenant id with the uploaded
        /// file's extension.
        /// </summary>
        public static string GetTenantLogo(string uploadedFileName, string tenantId)
        {
            return "/" + tenantId + Path.GetExtension(uploadedFileName);
        }
    }
}
