-- Integration (016 NorbeVex.Integration): the service endpoints a tenant calls (CelloServiceEndpointDAL):
-- the address, its SOAP security (set when SOAPAction is) or REST request (method, encoding,
-- content type, timeout, the request and header parameters as XML), and the input and output XML.

CREATE TABLE [dbo].[ServiceEndpoints] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    Name NVARCHAR(255) NOT NULL,
    TenantId NVARCHAR(50) NULL,
    Description NVARCHAR(MAX) NULL,
    EndpointURL NVARCHAR(MAX) NOT NULL,
    SOAPAction NVARCHAR(MAX) NULL,
    RPSTSEndpointURL NVARCHAR(MAX) NULL,
    STSEndpointURL NVARCHAR(MAX) NULL,
    MessageModifierEndpointURL NVARCHAR(MAX) NULL,
    ServiceCertificate NVARCHAR(MAX) NULL,
    ClientCertificate NVARCHAR(MAX) NULL,
    CredentialType NVARCHAR(50) NULL,
    SecurityKeyType NVARCHAR(50) NULL,
    EstablishSecurityContext BIT NULL,
    NegotiateServiceCredential BIT NULL,
    UserName NVARCHAR(255) NULL,
    Password NVARCHAR(MAX) NULL,
    InputXML NVARCHAR(MAX) NULL,
    OutputXML NVARCHAR(MAX) NULL,
    ContentType NVARCHAR(255) NULL,
    Encoding NVARCHAR(50) NULL,
    RequestTimeout INT NULL,
    RequestMethod NVARCHAR(50) NULL,
    RequestParameters NVARCHAR(MAX) NULL,
    HeaderParameters NVARCHAR(MAX) NULL,
    CreatedBy NVARCHAR(255) NULL,
    CreatedOn DATETIME NOT NULL,
    UpdatedBy NVARCHAR(255) NULL,
    UpdatedOn DATETIME NULL,
    Status BIT NOT NULL
)
GO
