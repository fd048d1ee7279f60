-- Authorization server tables read and written as plain SQL (004 ClientDetailsDAL,
-- AuthentitcationTypesDAL, SubjectDetailsDAL; 003 FederationMetadataDAL).

CREATE TABLE [dbo].[ClientDetails] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    TenantId UNIQUEIDENTIFIER NOT NULL,
    Name NVARCHAR(255) NOT NULL,
    Description NVARCHAR(MAX) NULL,
    Secret NVARCHAR(MAX) NULL,
    Uri NVARCHAR(1024) NULL,
    LogoUri NVARCHAR(1024) NULL,
    ApplicationTypes NVARCHAR(255) NULL,
    ClientType NVARCHAR(255) NULL,
    Flows NVARCHAR(255) NULL,
    RedirectUris NVARCHAR(MAX) NULL,
    ScopeRestrictions NVARCHAR(MAX) NULL,
    RequireConsent BIT NOT NULL DEFAULT (0),
    AllowRememberConsent BIT NOT NULL DEFAULT (0),
    PublicAccessAllowed BIT NOT NULL DEFAULT (0),
    SigningKeyType NVARCHAR(255) NULL,
    AccessTokenType NVARCHAR(255) NULL,
    IdentityTokenLifetime BIGINT NOT NULL DEFAULT (0),
    AccessTokenLifetime BIGINT NOT NULL DEFAULT (0),
    RefreshTokenLifetime BIGINT NOT NULL DEFAULT (0),
    AuthorizationCodeLifetime BIGINT NOT NULL DEFAULT (0),
    CreatedBy UNIQUEIDENTIFIER NOT NULL,
    CreatedOn DATETIME NOT NULL,
    UpdatedBy UNIQUEIDENTIFIER NULL,
    UpdatedOn DATETIME NULL,
    Status BIT NOT NULL
);

CREATE TABLE [dbo].[AuthenticationProviders] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    Name NVARCHAR(255) NOT NULL,
    Description NVARCHAR(MAX) NULL,
    CreatedBy UNIQUEIDENTIFIER NOT NULL,
    CreatedOn DATETIME NOT NULL,
    UpdatedBy UNIQUEIDENTIFIER NULL,
    UpdatedOn DATETIME NULL,
    Status BIT NOT NULL
);

CREATE TABLE [dbo].[AuthenticationTypes] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    ProviderId UNIQUEIDENTIFIER NOT NULL,
    Name NVARCHAR(255) NOT NULL,
    Description NVARCHAR(MAX) NULL,
    Links NVARCHAR(MAX) NULL,
    Mode NVARCHAR(255) NULL,
    CreatedBy UNIQUEIDENTIFIER NOT NULL,
    CreatedOn DATETIME NOT NULL,
    UpdatedBy UNIQUEIDENTIFIER NULL,
    UpdatedOn DATETIME NULL,
    Status BIT NOT NULL
);

CREATE TABLE [dbo].[SubjectDetails] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    UserId UNIQUEIDENTIFIER NULL,
    AuthenticationType NVARCHAR(255) NULL,
    ClientId UNIQUEIDENTIFIER NULL,
    Name NVARCHAR(255) NULL,
    MembershipId UNIQUEIDENTIFIER NULL,
    TenantId UNIQUEIDENTIFIER NULL,
    ProviderId NVARCHAR(255) NULL,
    CreatedBy UNIQUEIDENTIFIER NULL,
    CreatedOn DATETIME NULL,
    Status BIT NULL
);

CREATE TABLE [dbo].[FederationMetadata] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    TenantId UNIQUEIDENTIFIER NULL,
    TenantCodeString NVARCHAR(255) NULL,
    ClientId NVARCHAR(255) NULL,
    Value NVARCHAR(MAX) NULL,
    RequireRefresh BIT NULL,
    LastRefreshedOn DATETIME NULL,
    Issuer NVARCHAR(1024) NULL,
    MetadataUrl NVARCHAR(1024) NULL,
    Status BIT NULL
);

-- Product settings (035 CelloSettingsManager through ProductSettingsDal). AuthServerCertificateKey is
-- the password of the authorization server's signing certificate (site/Certificates/authserver.pfx,
-- made by run-authserver.sh), encrypted as TripleDESPasswordEncryptionService encrypts with the
-- product admin tenant's key.
CREATE TABLE [dbo].[ProductSettings] (
    [Key] NVARCHAR(255) NOT NULL PRIMARY KEY,
    [Value] NVARCHAR(MAX) NULL
);

INSERT INTO ProductSettings ([Key], [Value]) VALUES (N'AuthServerCertificateKey', N'YiDkofEAM8/mGgTRKp5RPjSky0MspJb2');
