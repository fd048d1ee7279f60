/*
 * Sends one SOAP request, built from raw XML, to a service chosen at run time through an untyped
 * WCF request channel. The constructor builds RequestMessage once, adds the current user context
 * header and copies the caller's headers. InvokeService then picks a path: with an issued token it
 * goes through a federation binding in InvokeWithToken, otherwise InvokeWithCredentials uses the
 * binding that GetBinding returns for user name, certificate or no credentials. Both paths store
 * the reply as a MessageBuffer, and ResponseXml and ResponseHeaders rebuild a fresh message from
 * that buffer on each read. A WCF Message can be sent only once, so each instance supports a
 * single invoke.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using NorbeVex.Library;
using Microsoft.IdentityModel.Protocols.WSTrust;

namespace NorbeVex.Integration
{
    public class DynamicWebServiceClient
    {
        /// <summary>
        /// Its scheme decides the binding: an "https" value switches both invoke paths to
        /// transport-based security. Uri.Scheme is always lowercase, so the plain comparison is
        /// enough.
        /// </summary>
        Uri EndpointUri { get; set; }

        public Message RequestMessage { get; private set; }

        /// <summary>
        /// Stays null until an invoke gets a non-null reply. Buffering is needed because a Message
        /// can be read only once, while the properties below read it repeatedly.
        /// </summary>
        public MessageBuffer ResponseMessage { get; private set; }

        /// <summary>
        /// MessageVersion.Default is SOAP 1.2 with WS-Addressing 1.0, which matches the default of
        /// the TextMessageEncodingBindingElement that GetBinding uses.
        /// </summary>
        public DynamicWebServiceClient(Uri endpointUri, string soapAction, string inputXml, MessageHeaders headers = null)
        {
            this.EndpointUri = endpointUri;

            if (!string.IsNullOrEmpty(inputXml))
            {
                // The message reads its body from this reader when it is written, so the reader is
                // left open here.
                System.Xml.XmlReader breader = System.Xml.XmlReader.Create(new StringReader(inputXml));
                this.RequestMessage = Message.CreateMessage(MessageVersion.Default, soapAction, breader);
            }
            else
            {
                // A null or empty inputXml gives a message that has an action but no body.
                this.RequestMessage = Message.CreateMessage(MessageVersion.Default, soapAction);
            }

            // The user context header is always added first. "UserContext" is in SkipHeaders, so a
            // copy supplied by the caller is not added a second time.
            this.RequestMessage.Headers.Add(GetUserContextHeader());

            if (headers != null && headers.Count > 0)
            {
                foreach (MessageHeaderInfo header in headers)
                {
                    // The match is made on the local name only, ordinal and case-sensitive,
                    // whatever the namespace.
                    if (SkipHeaders.Contains(header.Name)) continue;

                    // Each header is read back as a string and re-created. A header whose content
                    // cannot be read as a string makes GetHeader throw, which aborts the
                    // constructor.
                    var stringHeader = headers.GetHeader<string>(header.Name, header.Namespace);
                    var msgHeader = MessageHeader.CreateHeader(header.Name, header.Namespace, stringHeader);
                    this.RequestMessage.Headers.Add(msgHeader);
                }
            }
        }

        /// <summary>
        /// A null token selects the credential path. Otherwise only the client certificate is taken
        /// from clientCredentials, and a null clientCredentials means no certificate.
        /// </summary>
        public string InvokeService(SecurityToken securityToken, ClientCredentials clientCredentials, SecurityKeyType keyType, bool establishSecurityContext, bool negotiateServiceCredential)
        {
            if (securityToken == null) return InvokeWithCredentials(clientCredentials, establishSecurityContext, negotiateServiceCredential);

            return InvokeWithToken(securityToken, clientCredentials == null ? null : clientCredentials.ClientCertificate.Certificate, keyType, establishSecurityContext, negotiateServiceCredential);
        }

        public string InvokeWithToken(SecurityToken token, X509Certificate2 clientCertificate, SecurityKeyType keyType, bool establishSecurityContext, bool negotiateServiceCredential)
        {
            // Without a certificate the binding starts with no security, and with one it uses
            // message security. An https address overrides both. For example, https with no
            // certificate gives TransportWithMessageCredential, and http with a certificate gives
            // Message.
            WSFederationHttpSecurityMode securityMode = (clientCertificate == null) ? WSFederationHttpSecurityMode.None : WSFederationHttpSecurityMode.Message;

            if (this.EndpointUri.Scheme == "https")
            {
                securityMode = WSFederationHttpSecurityMode.TransportWithMessageCredential;
            }

            EndpointAddress endpointAddress = new EndpointAddress(this.EndpointUri);

            var binding = new WS2007FederationHttpBinding(securityMode);
            binding.Security.Message.IssuedKeyType = keyType;
            binding.Security.Message.NegotiateServiceCredential = negotiateServiceCredential;
            binding.Security.Message.EstablishSecurityContext = establishSecurityContext;

            if (clientCertificate != null)
            {
                // With a certificate, the address is rebuilt to carry an X.509 identity made from
                // that certificate.
                EndpointIdentity clientIdentity = EndpointIdentity.CreateX509CertificateIdentity(clientCertificate);
                endpointAddress = new EndpointAddress(this.EndpointUri, clientIdentity);
            }

            ChannelFactory<IRequestChannel> factory = null;
            IRequestChannel channel = null;
            try
            {
                factory = new ChannelFactory<IRequestChannel>(binding, endpointAddress);
                // ConfigureChannelFactory must run before CreateChannelWithIssuedToken. It
                // prepares the factory so its channels can present a token that was obtained
                // elsewhere.
                ChannelFactoryOperations.ConfigureChannelFactory(factory);

                //Excluding out of band token requirement check
                factory.Credentials.SupportInteractive = false;

                factory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.None;

                channel = ChannelFactoryOperations.CreateChannelWithIssuedToken(factory, token);
                channel.Open();

                // Request blocks until the reply arrives. A null reply leaves ResponseMessage
                // unchanged.
                Message response = channel.Request(this.RequestMessage);
                if (response != null)
                {
                    // int.MaxValue places no size limit on the buffered copy.
                    this.ResponseMessage = response.CreateBufferedCopy(int.MaxValue);
                }

                return this.ResponseXml;
            }
            finally
            {
                // Both objects are aborted on every exit, success or failure. The reply is already
                // buffered by then, so the returned XML does not depend on them.
                if (factory != null) factory.Abort();
                if (channel != null) channel.Abort();
            }
        }

        public string InvokeWithCredentials(ClientCredentials credentials, bool establishSecurityContext, bool negotiateServiceCredential)
        {
            // Configure the binding to be used to communicate with the service.
            var seviceBinding = GetBinding(this.EndpointUri, credentials, establishSecurityContext, negotiateServiceCredential);
            ChannelFactory<IRequestChannel> factory = null;
            IRequestChannel channel = null;
            try
            {
                var serviceEndpoint = new EndpointAddress(this.EndpointUri);

                factory = new ChannelFactory<IRequestChannel>(seviceBinding, serviceEndpoint);
                // With null credentials the factory keeps its defaults, which matches the plain
                // binding that GetBinding returns in that case.
                if (credentials != null)
                {
                    factory.Credentials.UserName.UserName = credentials.UserName.UserName;
                    factory.Credentials.UserName.Password = credentials.UserName.Password;
                    factory.Credentials.ServiceCertificate.DefaultCertificate = credentials.ServiceCertificate.DefaultCertificate;
                    factory.Credentials.ClientCertificate.Certificate = credentials.ClientCertificate.Certificate;
                    factory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.None;
                }

                // Unlike the token path, this path opens the factory explicitly before it creates
                // the channel.
                factory.Open();

                channel = factory.CreateChannel();

                channel.Open();

                Message response = channel.Request(this.RequestMessage);
                if (response != null)
                {
                    this.ResponseMessage = response.CreateBufferedCopy(int.MaxValue);
                }

                return this.ResponseXml;
            }
            finally
            {
                if (factory != null) factory.Abort();
                if (channel != null) channel.Abort();
            }
        }

        /// <summary>
        /// Each read builds a new message from the buffer. GetReaderAtBodyContents stops at the
        /// first element inside the body, so only that element's outer XML is returned. The result
        /// is null when no reply has been stored.
        /// </summary>
        public string ResponseXml
        {
            get
            {
                if (this.ResponseMessage == null) return null;

                using (System.Xml.XmlDictionaryReader breader = this.ResponseMessage.CreateMessage().GetReaderAtBodyContents())
                    return breader.ReadOuterXml();
            }
        }

        public MessageHeaders ResponseHeaders
        {
            get
            {
                if (this.ResponseMessage == null) return null;

                // Returns the headers of a newly created message each time, so changes to them do
                // not reach the buffer.
                return this.ResponseMessage.CreateMessage().Headers;
            }
        }

        private static string[] SkipHeaders = new string[] { "Action", "RelatesTo", "Security", "ActivityId", "UserContext" };

        /// <summary>
        /// A non-empty user name wins. It yields a WSHttpBinding with user name message
        /// credentials, using transport plus message security on https and message security
        /// otherwise, with both size limits at int.MaxValue. Otherwise a custom binding is built in
        /// the order security, encoding, transport, because WCF requires the transport element to
        /// come last.
        /// </summary>
        private static Binding GetBinding(Uri endpointUri, ClientCredentials credentials, bool establishSecurityContext, bool negotiateServiceCredential)
        {
            CustomBinding customBinding = new CustomBinding();

            if (credentials != null && !string.IsNullOrEmpty(credentials.UserName.UserName))
            {
                if (endpointUri.Scheme == "https")
                {
                    return new WSHttpBinding(SecurityMode.TransportWithMessageCredential)
                    {
                        MaxBufferPoolSize = 2147483647,
                        MaxReceivedMessageSize = 2147483647,
                        Security = { Message = { ClientCredentialType = MessageCredentialType.UserName, NegotiateServiceCredential = negotiateServiceCredential, EstablishSecurityContext = establishSecurityContext } }
                    };
                }
                return new WSHttpBinding(SecurityMode.Message)
                {
                    MaxBufferPoolSize = 2147483647,
                    MaxReceivedMessageSize = 2147483647,
                    Security = { Message = { ClientCredentialType = MessageCredentialType.UserName, NegotiateServiceCredential = negotiateServiceCredential, EstablishSecurityContext = establishSecurityContext } }
                };
            }

            // A client certificate without a user name adds certificate-over-transport security as
            // the first element.
            if (credentials != null && credentials.ClientCertificate.Certificate != null)
            {
                customBinding.Elements.Add(SecurityBindingElement.CreateCertificateOverTransportBindingElement());
            }

            // Its default message version, SOAP 1.2 with WS-Addressing 1.0, matches the version
            // used to build RequestMessage.
            customBinding.Elements.Add(new TextMessageEncodingBindingElement());

            // With no credentials, the result is just text encoding over plain HTTP or HTTPS.
            if (endpointUri.Scheme == "https")
            {
                customBinding.Elements.Add(new HttpsTransportBindingElement());
            }
            else
            {
                customBinding.Elements.Add(new HttpTransportBindingElement());
            }

            return customBinding;
        }

        /// <summary>
        /// Serializes the user context with a DataContractSerializer under the type's own name and
        /// namespace. The header element is therefore named "UserContext", which is the name
        /// SkipHeaders filters out.
        /// </summary>
        private static MessageHeader GetUserContextHeader()
        {
            //Get the context of the current call
            UserContext userContext = new UserContext().GetUserContext();
            var type = typeof(UserContext);
            return MessageHeader.CreateHeader(
                        type.Name,
                        type.Namespace,
                        userContext,
                        new System.Runtime.Serialization.DataContractSerializer(type, type.Name, type.Namespace, new List<Type>() { type })
                        );
        }
    }
}
