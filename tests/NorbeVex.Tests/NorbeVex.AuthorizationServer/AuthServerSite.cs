using System.IO;
using NorbeVex.Tests.TormeLia;

namespace NorbeVex.Tests.AuthorizationServer
{
    /// <summary>The authorization server (run-authserver.sh), here on port 18081.</summary>
    public sealed class AuthServerSite : StartedSite
    {
        public const int Port = 18081;

        public AuthServerSite() : base("run-authserver.sh", "authserver", Port, "cache/clearobjectcache")
        {
        }

        /// <summary>The certificate run-authserver.sh made for the server to sign its tokens with.</summary>
        public string SigningCertificatePath
        {
            get { return Path.Combine(Root, "NorbeVex.AuthorizationServer/site/Certificates/authserver.pfx"); }
        }
    }
}
