/*
 * Turns raw profile text into a whole UserProfile or into one section of it. It also exposes a
 * logger that implementations report parse failures to.
 */
using Microsoft.Owin;
using Microsoft.Owin.Logging;

namespace NorbeVex.Owin.Security.GenericOAuthMiddleware.Profile
{
    public interface IProfileParser
    {
        /// <summary>
        /// Only a getter is required here; DefaultUserProfileParser adds a setter.
        /// </summary>
        ILogger ProfileLogger { get; }

        IPersonalProfile ParsePersonalProfile(string personalProfile);
        IAddressProfile ParseAddressProfile(string addressProfile);
        IWorkProfile ParseWorkProfile(string workProfile);
        IContactProfile ParseContactProfile(string contactProfile);
        ITenancyProfile ParseTenancyProfile(string profileContent);
        /// <summary>
        /// DefaultUserProfileParser returns null when the content is not a JSON object.
        /// </summary>
        UserProfile ParseFullProfile(string profileContent);
    }
}
