using System;
using System.Collections.Generic;
using System.Net.Http;
using NorbeVex.Owin.Security.GenericOAuth2Authentication.Provider;
using Microsoft.Owin;
using Microsoft.Owin.Logging;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.DataProtection;
using Owin;

namespace NorbeVex.Owin.Security.GenericOAuth2Authentication
{
	public partial class GenericOAuth2AuthenticationOptions : AuthenticationOptions
	{
		/// <summary>
		/// The authentication type also becomes the caption, so the two stay equal unless Caption
		/// is set afterwards.
		/// </summary>
		public GenericOAuth2AuthenticationOptions(string authType)
											: base(authType)
		{
			Caption = authType;
			DefaultInit();
		}

		private void DefaultInit()
		{
			// Callbacks are recognised only on this path. The redirect address registered with the
			// identity provider has to point at it.
			CallbackPath = new PathString("/signin-genericoauth2");
			// In passive mode the middleware acts only when a challenge names its authentication
			// type.
			AuthenticationMode = AuthenticationMode.Passive;
			// Starts empty rather than null, so scopes can be added without first assigning a
			// list.
			Scope = new List<string>();
			// Back-channel calls that take longer than this are cancelled.
			BackchannelTimeout = TimeSpan.FromSeconds(60);
		}

		/// <summary>
		/// Gets or sets the a pinned certificate validator to use to validate the endpoints used
		/// in back channel communications belong to GenericOAuth2.
		/// </summary>
		/// <value>
		/// The pinned certificate validator.
		/// </value>
		/// <remarks>If this property is null then the default certificate checks are performed,
		/// validating the subject name and if the signing chain is a trusted party.</remarks>
		public ICertificateValidator BackchannelCertificateValidator { get; set; }

		/// <summary>
		/// Gets or sets timeout value for back channel communications with GenericOAuth
		/// </summary>
		public TimeSpan BackchannelTimeout { get; set; }

		/// <summary>
		/// The HttpMessageHandler used to communicate with GenericOAuth.
		/// This cannot be set at the same time as BackchannelCertificateValidator unless the value
		/// can be downcast to a WebRequestHandler.
		/// </summary>
		public HttpMessageHandler BackchannelHttpHandler { get; set; }

		/// <summary>
		/// Stored in Description, not in a field of its own, so it is what sign-in option listings
		/// display.
		/// </summary>
		public string Caption
		{
			get { return Description.Caption; }
			set { Description.Caption = value; }
		}

		public PathString CallbackPath { get; set; }

		public string SignInAsAuthenticationType { get; set; }

		public IGenericOAuth2AuthenticationProvider Provider { get; set; }

		public ISecureDataFormat<AuthenticationProperties> StateDataFormat { get; set; }

        /// <summary>
        /// Gets the list of permissions to request.
        /// </summary>
        public IList<string> Scope { get; set; }

		/// <summary>
		/// Gets or sets the access type to request.
		/// </summary>
		public string AccessType { get; set; }

		public string AuthenticationTypeId
		{
			get;
			set;
		}
		public string ClientId
		{
			get;
			set;
		}
		public string ClientSecret
		{
			get;
			set;
		}

		public string TokenEndpointUri { get; set; }
		public string AuthorizationEndpointUri { get; set; }
		public string UserInfoEndpointUri { get; set; }
        public string IssuerUri { get; set; }
    }
}
