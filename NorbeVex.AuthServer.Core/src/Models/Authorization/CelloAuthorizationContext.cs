using System;
using System.Collections.Generic;
using NorbeVex.Library.Encryption;
using NorbeVex.AuthServer.Core.Contracts;
using NorbeVex.Library;
using NorbeVex.ServiceContracts.AccessControlManagement;


namespace NorbeVex.AuthServer.Core.Models.Authorization
{
    /// <summary>
    /// Validated authorization message
    /// </summary>
    [Serializable]
    public partial class CelloAuthorizationContext
    {
        /// <summary>
        /// Shared by all instances and resolved on the first construction that finds them null; two
        /// first constructions at once may both resolve.
        /// </summary>
        static IPasswordEncrptionService _service;
        static ISerializer _serializer;
        public CelloAuthorizationContext()
        {
            if (_service == null)
                _service = ServiceLocator.Resolve<IPasswordEncrptionService>();
            if (_serializer == null)
                _serializer = ServiceLocator.Resolve<ISerializer>("JsonStringSerializer");
        }
        /// <summary>
        /// Gets or sets the display mode.
        /// </summary>
        /// <value>
        /// The display mode.
        /// </value>
        public string DisplayMode { get; set; }

        /// <summary>
        /// Gets or sets the requested UI locales.
        /// </summary>
        /// <value>
        /// The requested UI locales.
        /// </value>
        public string UILocales { get; set; }

        /// <summary>
        /// Gets or sets the login hint.
        /// </summary>
        /// <value>
        /// The login hint.
        /// </value>
        public string LoginHint { get; set; }

        /// <summary>
        /// Gets or sets the authentication method.
        /// </summary>
        /// <value>
        /// The authentication method.
        /// </value>
        public string AuthenticationMethod { get; set; }

        /// <summary>
        /// Gets or sets the company code.
        /// </summary>
        /// <value>
        /// The company code.
        /// </value>
        public string CompanyCode { get; set; }

        /// <summary>
        /// Gets or sets the client id.
        /// </summary>
        /// <value>
        /// The client id.
        /// </value>
        public string ClientId { get; set; }

        /// <summary>
        /// Gets or sets the return URL.
        /// </summary>
        /// <value>
        /// The return URL.
        /// </value>
        public string ReturnUrl { get; set; }

        /// <summary>
        /// Gets or sets the login prompt correlation id.
        /// </summary>
        /// <value>
        /// The login prompt correlation id.
        /// </value>
        public string LoginPromptCorrelationId { get; set; }

        /// <summary>
        /// Gets or sets the claims.
        /// </summary>
        /// <value>
        /// The claims.
        /// </value>
        public Dictionary<string, string> Claims { get; set; }
        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Returns encrypted serialized content, not readable text, always keyed with the
            // product admin tenant id whatever CompanyCode holds. It needs one constructor to have
            // run in this process, because binary deserialization skips constructors and the
            // static services stay null.
            return _service.EncryptPassword(ProductAdminConstants.ProductAdminTenantId, _serializer.SerializeToString(this));
        }
    }
}
