using System;

namespace NorbeVex.RestApiSDK
{
    /// <summary>
    /// Body of UserDetailsClient.ResetPassword for several users of one tenant.
    /// </summary>
    public class ResetPasswordDTO
    {
        public Guid[] user_ids { get; set; }
        public string password { get; set; }
        public Guid tenant_id { get; set; }
    }

    // Types of UserDetailsClient. The web application serves no users endpoint, so no member of
    // these is sent or read.

    public class UserDetailsDTO
    {
    }

    public class UserDetailsSearchConditionDTO
    {
    }

    public class UserDetailsSearchResultDTO
    {
    }
}
