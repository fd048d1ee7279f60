/*
 * Holds one user's profile as plain settable properties, grouped as personal, address, work,
 * contact and tenancy data. Nothing here is checked or derived, so any string or array a parser
 * leaves unset reads as null and IsActive as false.
 */
namespace NorbeVex.Owin.Security.GenericOAuthMiddleware.Profile
{
    /// <summary>
    /// The whole profile of a user, every part in one object, as the full profile parsers return it.
    /// </summary>
    public class UserProfile : IPersonalProfile, IAddressProfile, IWorkProfile, IContactProfile, ITenancyProfile
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ProfileUrl { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public string[] NickNames { get; set; }
        public string UserPrincipalName { get; set; }
        /// <summary>
        /// GenericOAuth2AuthenticatedContext takes DisplayName as the user's name only when Name is
        /// null.
        /// </summary>
        public string DisplayName { get; set; }
        public bool IsActive { get; set; }
        public string[] PreferredLanguages { get; set; }

        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }

        public string OrganizationName { get; set; }
        public string OrganizationId { get; set; }
        public string Designation { get; set; }
        public string Role { get; set; }
        /// <summary>
        /// Role and Roles are filled separately; the authenticated context's Role reads only the
        /// single Role value.
        /// </summary>
        public string[] Roles { get; set; }
        public string WorkLocation { get; set; }
        public string Department { get; set; }
        public string JobTitle { get; set; }

        public string Email { get; set; }
        public string Nationality { get; set; }
        public string MailNickName { get; set; }
        public string Mobile { get; set; }
        public string[] SecondaryMobiles { get; set; }
        public string SecondaryMails { get; set; }
        public string TelephoneNumber { get; set; }

        /// <summary>
        /// These come from the parsed profile, not from the options, and the authenticated context
        /// exposes them unchanged.
        /// </summary>
        public string TenantId { get; set; }
        public string ClientId { get; set; }
        public string Scope { get; set; }
    }
}
