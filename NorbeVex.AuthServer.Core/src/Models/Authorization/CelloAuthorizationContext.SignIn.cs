using System;
using NorbeVex.AuthServer.Core.Models.Status;

namespace NorbeVex.AuthServer.Core.Models.Authorization
{
    /// <summary>
    /// The sign-in's side of an authorization message: the page that posted the login, the
    /// request it came from, the user's status and the button that sent it.
    /// </summary>
    public partial class CelloAuthorizationContext
    {
        public string PostbackUrl { get; set; }

        public string RequestUri { get; set; }

        public UserStatus Status { get; set; }

        public string ButtonKind { get; set; }
    }
}
