// Stand-in for WIF 3.5's WS-Federation messages (Microsoft.IdentityModel.Protocols.WSFederation):
// tells a sign-in response posted by an identity provider from other form posts.
using System;
using System.Web;

namespace Microsoft.IdentityModel.Protocols.WSFederation
{
    public abstract class WSFederationMessage
    {
        protected WSFederationMessage(Uri baseUrl, string action)
        {
            BaseUri = baseUrl;
            Action = action;
        }

        public Uri BaseUri { get; private set; }

        public string Action { get; private set; }

        /// <summary>The sign-in response posted in the form (wa=wsignin1.0 with a wresult), or null.</summary>
        public static WSFederationMessage CreateFromFormPost(HttpRequest request)
        {
            var form = request.Form;
            if (form["wa"] == SignInResponseMessage.SignInAction && !string.IsNullOrEmpty(form["wresult"]))
            {
                return new SignInResponseMessage(new Uri(request.Url.GetLeftPart(UriPartial.Path)), form["wresult"]);
            }

            return null;
        }
    }

    public class SignInResponseMessage : WSFederationMessage
    {
        internal const string SignInAction = "wsignin1.0";

        public SignInResponseMessage(Uri baseUrl, string result)
            : base(baseUrl, SignInAction)
        {
            Result = result;
        }

        public string Result { get; private set; }
    }
}
