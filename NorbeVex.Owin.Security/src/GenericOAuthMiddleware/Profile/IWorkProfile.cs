/*
 * Describes a user's work details; a role can be held as one string in Role or as several in
 * Roles.
 */
namespace NorbeVex.Owin.Security.GenericOAuthMiddleware.Profile
{
    public interface IWorkProfile
    {
        string OrganizationName { get; set; }
        string OrganizationId { get; set; }
        string Designation { get; set; }

        string Role { get; set; }
        /// <summary>
        /// ParseFullProfile sets only the single Role, from rights or user_roles.
        /// </summary>
        string[] Roles{get;set;}

        string WorkLocation { get; set; }

        string Department { get; set; }

        string JobTitle { get; set; }
    }
}
