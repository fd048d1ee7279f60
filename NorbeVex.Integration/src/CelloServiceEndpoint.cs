/*
 * Data contracts for a registered external web service endpoint: its address, either SOAP or REST
 * call settings, tenant ownership, sample request and response XML, and audit fields. SoapMetadata
 * holds the credentials, certificates, token service addresses and security flags that a SOAP call
 * needs. RestMetadata holds the HTTP verb, timeout, encoding, content type and parameter
 * dictionaries. RestMetadata fills in its own defaults when constructed, and FillDefaults can be
 * called again later to repair values that arrive empty.
 */
using System;
using System.Runtime.Serialization;

namespace NorbeVex.Integration
{
    [DataContract]
    public class CelloServiceEndpoint
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string EndpointAddress { get; set; }

        [DataMember]
        public SoapMetadata SoapMetadata { get; set; }

        [DataMember]
        public RestMetadata RestMetadata { get; set; }

        [DataMember]
        public string TenantId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string InputXml { get; set; }

        [DataMember]
        public string OutputXml { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        [DataMember]
        public DateTime CreatedOn { get; set; }

        [DataMember]
        public string UpdatedBy { get; set; }

        [DataMember]
        public DateTime UpdatedOn { get; set; }

        [DataMember]
        public bool Status { get; set; }
    }

    [DataContract]
    public class SoapMetadata
    {
        [DataMember]
        public string SoapAction { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string StsEndpointAddress { get; set; }

        [DataMember]
        public string RealmAddress { get; set; }

        [DataMember]
        public string MessageModifierAddress { get; set; }

        [DataMember]
        public string ServiceCertificate { get; set; }

        [DataMember]
        public string ClientCertificate { get; set; }

        [DataMember]
        public CredentialType CredentialType { get; set; }

        [DataMember]
        public System.IdentityModel.Tokens.SecurityKeyType SecurityKeyType { get; set; }

        [DataMember]
        public bool EstablishSecurityContext { get; set; }

        [DataMember]
        public bool NegotiateServiceCredential { get; set; }
    }

    [DataContract]
    public class RestMetadata
    {
        /// <summary>
        /// A new instance uses GET as its verb, and FillDefaults supplies the timeout, empty
        /// dictionaries, encoding and content type, so it needs no further setup before use.
        /// </summary>
        public RestMetadata()
        {
            // The verb is set here because FillDefaults never touches RequestMethod.
            this.RequestMethod = HttpRequestMethod.GET;
            this.FillDefaults();
        }

        /// <summary>
        /// The public setter, with the CA2227 warning suppressed, lets a whole dictionary be
        /// assigned, including null. FillDefaults turns a null back into an empty dictionary.
        /// </summary>
        [DataMember]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Target = "#RequestParameters")]
        public System.Collections.Generic.Dictionary<string, string> RequestParameters { get; set; }

        [DataMember]
        public HttpRequestMethod RequestMethod { get; set; }

        /// <summary>
        /// Zero or negative values are replaced by 30 when FillDefaults runs.
        /// </summary>
        [DataMember]
        public int RequestTimeout { get; set; }

        [DataMember]
        public string ContentType { get; set; }

        [DataMember]
        public string Encoding { get; set; }

        [DataMember]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Target = "#HeaderParameters")]
        public System.Collections.Generic.Dictionary<string, string> HeaderParameters { get; set; }

        /// <summary>
        /// Replaces only values that are missing or invalid and keeps every value already set, so
        /// calling it more than once does no harm. DataContractSerializer does not run constructors
        /// when it deserializes, so an instance read from a message gets these defaults only if
        /// FillDefaults is called on it explicitly.
        /// </summary>
        public void FillDefaults()
        {
            // For example, a timeout of 0 or -5 becomes 30, while 45 stays 45.
            if (this.RequestTimeout <= 0)
            {
                this.RequestTimeout = 30;
            }

            if (this.RequestParameters == null)
            {
                this.RequestParameters = new System.Collections.Generic.Dictionary<string, string>();
            }

            if (this.HeaderParameters == null)
            {
                this.HeaderParameters = new System.Collections.Generic.Dictionary<string, string>();
            }

            // IsNullOrEmpty treats both null and "" as missing, but a value made only of spaces is
            // kept as it is.
            if (string.IsNullOrEmpty(this.Encoding))
            {
                this.Encoding = "UTF-8";
            }

            if (string.IsNullOrEmpty(this.ContentType))
            {
                this.ContentType = "text/xml";
            }
        }
    }
}
