/*
 * Describes a user's personal identity fields. ParseFullProfile fills the UserProfile members of
 * the same names (Id, Name, DisplayName, FirstName, LastName, ProfileUrl) from user-info JSON.
 */
namespace NorbeVex.Owin.Security.GenericOAuthMiddleware.Profile
{
    public interface IPersonalProfile
    {
        string Id { get; set; }
        string Name { get; set; }
        string ProfileUrl { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        string MiddleName { get; set; }
        string[] NickNames { get; set; }
        string UserPrincipalName { get; set; }
        string DisplayName { get; set; }

        bool IsActive { get; set; }

        string[] PreferredLanguages { get; set; }
    }
}
