namespace NorbeVex.Library.Wcf
{
    /// <summary>
    /// WCF operation contsants
    /// </summary>
    public static class CelloOperationContextConstants
    {
        /// <summary>
        /// Logged in user identifier
        /// </summary>
        public const string UserId = "UserId";
        /// <summary>
        /// Logged in tenant identifier
        /// </summary>
        public const string TenantID = "TenantID";
        /// <summary>
        /// The global key used for encrypting and decrypting
        /// </summary>
        public const string WCFSharedKey = "WCFSharedKey";

        /// <summary>
        /// user Name
        /// </summary>
        public const string Name = "Name";

        /// <summary>
        /// User roles
        /// </summary>
        public const string Roles = "Roles";

        /// <summary>
        /// Privileges
        /// </summary>
        public const string Privileges = "Privileges";

        /// <summary>
        /// service context
        /// </summary>
        public const string ServiceContext = "ServiceContext";
        /// <summary>
        /// Represents a user's behalf of which current user is performing action.
        /// </summary>
        public const string OnBehalfOfUser = "OnBehalfOfUser";
        /// <summary>
        /// Represents a user's id  of which current user is performing action.
        /// </summary>
        public const string LoggedInUserId = "LoggedInUserId";
        /// <summary>
        /// Represents a user's tenant Id of which current user is performing action.
        /// </summary>
        public const string LoggedInUserTenantId = "LoggedInUserTenantId";
        /// <summary>
        /// Represents a user's name of which current user is performing action.
        /// </summary>
        public const string LoggedInUserName = "LoggedInUserName";
        /// <summary>
        /// Represents a user's roles of which current user is performing action.
        /// </summary>
        public const string LoggedInUserRoles = "LoggedInUserRoles";
        /// <summary>
        /// Represents a user's privileges  of which current user is performing action.
        /// </summary>
        public const string LoggedInUserPrivileges = "LoggedInUserPrivileges";
        /// <summary>
        /// Represents a tenant's properties
        /// </summary>
        public const string TenantSettings = "TenantSettings";
        /// <summary>
        /// Represents a tenant's additional properties
        /// </summary>
        public const string AdditionalProperties = "AdditionalProperties";

        /// <summary>
        /// Tenant code string name.
        /// </summary>
        public const string TenantCodeString = "TenantCodeString";

        /// <summary>
        /// Key name for a tenant identifier tied to the session, kept apart from the TenantID key.
        /// Both sides of a service call look up context entries by this exact string, so changing
        /// the value breaks any peer that still reads or writes the old key.
        /// </summary>
        public const string SessionTenantID = "SessionTenantID";

        /// <summary>
        /// Key name for session-scoped roles, distinct from the Roles and LoggedInUserRoles keys so
        /// each can be carried in the same context without one overwriting another. Both sides of a
        /// call match on this exact string, so renaming it breaks any peer still using the old key.
        /// </summary>
        public const string SessionRoles = "SessionRoles";
    }
}
