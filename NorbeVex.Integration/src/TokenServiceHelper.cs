/*
 * Obtains security tokens from WS-Trust token services using a user name and password.
 * GetSecurityToken asks one token service directly. GetFederatedSecurityToken asks a federation
 * service through an issued-token binding whose issuer is the relying-party token service, so the
 * client authenticates there first. Both methods choose their security mode from the token
 * service's scheme and whether a service certificate is set. They send a WS-Trust February 2005
 * Issue request scoped to realm, map the key type through GetWSKeyType, and abort the channel and
 * factory once Issue returns or throws.
 */
using System;
using System.IdentityModel.Tokens;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.ServiceModel.Description;
using Microsoft.IdentityModel.Protocols.WSTrust.Bindings;

namespace NorbeVex.Integration
{
    public static class TokenServiceHelper
    {
        /// <summary>
        /// clientCredentials must not be null, because its service certificate is read before
        /// anything else. stsEndpoint must be an absolute URI, or the Uri constructor throws.
        /// </summary>
        public static SecurityToken GetSecurityToken(string realm, string stsEndpoint,
            ClientCredentials clientCredentials,
            SecurityKeyType keyType)
        {
            Uri stsEpUri = new Uri(stsEndpoint);
            // Mode table: https without a service certificate gives Transport, https with one
            // gives TransportWithMessageCredential, http with one gives Message, and http without
            // one stays None.
            SecurityMode securityMode = SecurityMode.None;

            if (stsEpUri.Scheme.Equals("https", StringComparison.OrdinalIgnoreCase))
            {
                if (clientCredentials.ServiceCertificate.DefaultCertificate == null)
                {
                    securityMode = SecurityMode.Transport;
                }
                else
                {
                    securityMode = SecurityMode.TransportWithMessageCredential;
                }
            }
            else if (clientCredentials.ServiceCertificate.DefaultCertificate != null)
            {
                securityMode = SecurityMode.Message;
            }

            using (WSTrustChannelFactory factory =
                new WSTrustChannelFactory(new UserNameWSTrustBinding(securityMode),
                    new EndpointAddress(stsEpUri)))
            {
                //Set the username and password to access the STS
                factory.Credentials.UserName.UserName = clientCredentials.UserName.UserName;
                factory.Credentials.UserName.Password = clientCredentials.UserName.Password;
                // Every credential is copied from the caller, including its certificate validation
                // mode, so whatever the caller set governs how the token service certificate is
                // checked.
                factory.Credentials.ClientCertificate.Certificate = clientCredentials.ClientCertificate.Certificate;
                factory.Credentials.ServiceCertificate.DefaultCertificate = clientCredentials.ServiceCertificate.DefaultCertificate;
                factory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = clientCredentials.ServiceCertificate.Authentication.CertificateValidationMode;
                // This version must agree with the namespace of the RequestType set below, which
                // belongs to the same February 2005 version.
                factory.TrustVersion = System.ServiceModel.Security.TrustVersion.WSTrustFeb2005;

                //Excluding out of band token requirement check
                factory.Credentials.SupportInteractive = false;

                //Create the issuance token request
                System.IdentityModel.Protocols.WSTrust.RequestSecurityToken rst = new System.IdentityModel.Protocols.WSTrust.RequestSecurityToken
                {
                    RequestType = "http://schemas.xmlsoap.org/ws/2005/02/trust/Issue",
                    AppliesTo =
                        new System.IdentityModel.Protocols.WSTrust.EndpointReference(realm),
                    KeyType = GetWSKeyType(keyType)
                };

                System.ServiceModel.Security.WSTrustChannel channel = null;

                try
                {
                    // The factory's CreateChannel returns the contract interface, and the concrete
                    // object behind it is a WSTrustChannel.
                    channel = (System.ServiceModel.Security.WSTrustChannel)factory.CreateChannel();

                    // Issue sends the request and blocks for the token. A fault from the token
                    // service propagates as an exception once the finally block has run.
                    SecurityToken token = channel.Issue(rst);

                    return token;
                }
                finally
                {
                    if (channel != null) channel.Abort();
                    factory.Abort();
                }
            }
        }

        /// <summary>
        /// rpStsEndpoint is the token service that authenticates the user name, and
        /// federationEndpoint is the service that issues the returned token. Both must be absolute
        /// URIs, and clientCredentials must not be null.
        /// </summary>
        public static SecurityToken GetFederatedSecurityToken(string realm, string rpStsEndpoint, string federationEndpoint,
            ClientCredentials clientCredentials,
            SecurityKeyType keyType,
            bool establishSecurityContext,
            bool negotiateServiceCredential)
        {
            Uri stsEpUri = new Uri(rpStsEndpoint);
            // The security mode follows the same table as GetSecurityToken, based on
            // rpStsEndpoint.
            SecurityMode securityMode = SecurityMode.None;

            if (stsEpUri.Scheme.Equals("https", StringComparison.OrdinalIgnoreCase))
            {
                if (clientCredentials.ServiceCertificate.DefaultCertificate == null)
                {
                    securityMode = SecurityMode.Transport;
                }
                else
                {
                    securityMode = SecurityMode.TransportWithMessageCredential;
                }
            }
            else if (clientCredentials.ServiceCertificate.DefaultCertificate != null)
            {
                securityMode = SecurityMode.Message;
            }

            // This inner binding is used to reach the relying-party token service, with user name
            // message credentials and the caller's context and negotiation flags.
            WSHttpBinding binding = new WSHttpBinding(securityMode);
            binding.Security.Message.ClientCredentialType = MessageCredentialType.UserName;
            binding.Security.Message.EstablishSecurityContext = establishSecurityContext;
            binding.Security.Message.NegotiateServiceCredential = negotiateServiceCredential;

            EndpointAddress rpEndpoint = new EndpointAddress(new Uri(rpStsEndpoint));
            // WCF first uses the inner binding to get a token from rpEndpoint, then presents that
            // token to federationEndpoint when the Issue request is sent.
            IssuedTokenWSTrustBinding issuedTokenWSTrustBinding = new IssuedTokenWSTrustBinding(binding, rpEndpoint);
            // The outer binding reuses the mode chosen above from rpStsEndpoint.
            issuedTokenWSTrustBinding.SecurityMode = securityMode;
            issuedTokenWSTrustBinding.TrustVersion = System.ServiceModel.Security.TrustVersion.WSTrustFeb2005;

            using (WSTrustChannelFactory factory =
                new WSTrustChannelFactory(issuedTokenWSTrustBinding,
                    new EndpointAddress(new Uri(federationEndpoint))))
            {
                //Set the username and password to access the STS
                factory.Credentials.UserName.UserName = clientCredentials.UserName.UserName;
                factory.Credentials.UserName.Password = clientCredentials.UserName.Password;
                factory.Credentials.ClientCertificate.Certificate = clientCredentials.ClientCertificate.Certificate;
                factory.Credentials.ServiceCertificate.DefaultCertificate = clientCredentials.ServiceCertificate.DefaultCertificate;
                factory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = clientCredentials.ServiceCertificate.Authentication.CertificateValidationMode;
                factory.TrustVersion = System.ServiceModel.Security.TrustVersion.WSTrustFeb2005;

                //Excluding out of band token requirement check
                factory.Credentials.SupportInteractive = false;

                //Create the issuance token request
                System.IdentityModel.Protocols.WSTrust.RequestSecurityToken rst = new System.IdentityModel.Protocols.WSTrust.RequestSecurityToken
                {
                    RequestType = "http://schemas.xmlsoap.org/ws/2005/02/trust/Issue",
                    AppliesTo = new System.IdentityModel.Protocols.WSTrust.EndpointReference(realm),
                    KeyType = GetWSKeyType(keyType)
                };

                System.ServiceModel.Security.WSTrustChannel channel = null;
                try
                {
                    channel = (System.ServiceModel.Security.WSTrustChannel)factory.CreateChannel();

                    SecurityToken token = channel.Issue(rst);

                    return token;
                }
                finally
                {
                    if (channel != null) channel.Abort();

                    factory.Abort();
                }
            }
        }

        /// <summary>
        /// Maps BearerKey and SymmetricKey to their own key type URIs, and every other value,
        /// including AsymmetricKey, to the asymmetric URI.
        /// </summary>
        static string GetWSKeyType(SecurityKeyType keyType)
        {
            switch (keyType)
            {
                case SecurityKeyType.BearerKey:
                    return "http://schemas.microsoft.com/idfx/keytype/bearer";
                case SecurityKeyType.SymmetricKey:
                    return "http://schemas.microsoft.com/idfx/keytype/symmetric";
                default:
                    return "http://schemas.microsoft.com/idfx/keytype/asymmetric";
            }
        }
    }
}
