// Stand-in for WIF 3.5's WS-Trust client helpers (Microsoft.IdentityModel.Protocols.WSTrust and
// .Bindings), handed on to the WS-Trust support that .NET 4.5 took into System.ServiceModel.
using System;
using System.IdentityModel.Tokens;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.ServiceModel.Security.Tokens;

namespace Microsoft.IdentityModel.Protocols.WSTrust
{
    public static class ChannelFactoryOperations
    {
        /// <summary>Lets the factory's channels carry issued tokens.</summary>
        public static void ConfigureChannelFactory<T>(ChannelFactory<T> channelFactory)
        {
            // WIF's version swaps in its federated client credentials, while this stub only sets
            // .NET 4.5's UseIdentityConfiguration on the factory's existing credentials.
            channelFactory.Credentials.UseIdentityConfiguration = true;
        }

        public static T CreateChannelWithIssuedToken<T>(ChannelFactory<T> factory, SecurityToken issuedToken)
        {
            return factory.CreateChannelWithIssuedToken(issuedToken);
        }
    }
}

namespace Microsoft.IdentityModel.Protocols.WSTrust.Bindings
{
    /// <summary>A binding to a security token service: message security over HTTP, or HTTPS.</summary>
    public abstract class WSTrustBindingBase : Binding
    {
        protected WSTrustBindingBase(SecurityMode securityMode)
        {
            SecurityMode = securityMode;
            TrustVersion = TrustVersion.WSTrust13;
        }

        public SecurityMode SecurityMode { get; set; }

        public TrustVersion TrustVersion { get; set; }

        public override string Scheme
        {
            get { return SecurityMode == SecurityMode.Transport || SecurityMode == SecurityMode.TransportWithMessageCredential ? "https" : "http"; }
        }

        public override BindingElementCollection CreateBindingElements()
        {
            var elements = new BindingElementCollection();
            var security = CreateSecurityBindingElement();
            if (security != null)
            {
                security.MessageSecurityVersion = TrustVersion == TrustVersion.WSTrustFeb2005
                    ? MessageSecurityVersion.WSSecurity11WSTrustFebruary2005WSSecureConversationFebruary2005WSSecurityPolicy11BasicSecurityProfile10
                    : MessageSecurityVersion.WSSecurity11WSTrust13WSSecureConversation13WSSecurityPolicy12BasicSecurityProfile10;
                elements.Add(security);
            }

            elements.Add(new TextMessageEncodingBindingElement());
            elements.Add(Scheme == "https" ? CreateHttpsTransport() : new HttpTransportBindingElement());
            return elements;
        }

        /// <summary>The message security for the chosen mode; null when the transport alone secures it.</summary>
        protected abstract SecurityBindingElement CreateSecurityBindingElement();

        protected virtual HttpsTransportBindingElement CreateHttpsTransport()
        {
            return new HttpsTransportBindingElement();
        }

        protected NotSupportedException Unsupported()
        {
            return new NotSupportedException(GetType().Name + " does not support security mode " + SecurityMode + ".");
        }
    }

    /// <summary>Sends a user name and password to the token service.</summary>
    public class UserNameWSTrustBinding : WSTrustBindingBase
    {
        public UserNameWSTrustBinding(SecurityMode securityMode)
            : base(securityMode)
        {
        }

        protected override SecurityBindingElement CreateSecurityBindingElement()
        {
            switch (SecurityMode)
            {
                case SecurityMode.Message:
                    return SecurityBindingElement.CreateUserNameForCertificateBindingElement();
                case SecurityMode.TransportWithMessageCredential:
                    return SecurityBindingElement.CreateUserNameOverTransportBindingElement();
                case SecurityMode.Transport:
                    return null;
                default:
                    throw Unsupported();
            }
        }

        protected override HttpsTransportBindingElement CreateHttpsTransport()
        {
            // With transport security alone the user name goes as HTTP basic authentication.
            var transport = base.CreateHttpsTransport();
            if (SecurityMode == SecurityMode.Transport)
                transport.AuthenticationScheme = System.Net.AuthenticationSchemes.Basic;
            return transport;
        }
    }

    /// <summary>Sends a token issued by another token service, reached through the issuer binding and address.</summary>
    public class IssuedTokenWSTrustBinding : WSTrustBindingBase
    {
        public IssuedTokenWSTrustBinding(Binding issuerBinding, EndpointAddress issuerAddress)
            : base(SecurityMode.Message)
        {
            IssuerBinding = issuerBinding;
            IssuerAddress = issuerAddress;
        }

        public Binding IssuerBinding { get; set; }

        public EndpointAddress IssuerAddress { get; set; }

        protected override SecurityBindingElement CreateSecurityBindingElement()
        {
            // Unlike WIF's binding, this stub sets no key type, token type or claim requirements
            // on the issued-token parameters, so they keep the System.ServiceModel defaults.
            var parameters = new IssuedSecurityTokenParameters { IssuerBinding = IssuerBinding, IssuerAddress = IssuerAddress };
            switch (SecurityMode)
            {
                case SecurityMode.Message:
                    return SecurityBindingElement.CreateIssuedTokenForCertificateBindingElement(parameters);
                case SecurityMode.TransportWithMessageCredential:
                    return SecurityBindingElement.CreateIssuedTokenOverTransportBindingElement(parameters);
                default:
                    throw Unsupported();
            }
        }
    }
}
