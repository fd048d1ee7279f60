using NorbeVex.AuthServer.Core.Ancilliary;

namespace NorbeVex.AuthServer.Core.Models.Identity
{
    /// <summary>
    /// Roles the registration of an externally signed-in user tells apart: a candidate takes the
    /// provider's "picture" claim as profile image, other users the "pictureurl" one.
    /// </summary>
    public static class IdentityConstants
    {
        public const string CandidateRole = "Candidate";

        public static bool IsCandidate(string role)
        {
            return role.EqualsIgnoreCase(CandidateRole);
        }
    }
}
