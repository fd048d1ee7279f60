-- Authorization server tables read and written through Entity Framework (003 ConsentsDAL,
-- AuthorizationCodeDAL, TokenManagementDAL), beside those of 004_AuthServer_Schema.sql.

-- A subject's edit stamps, which the consent store writes back when a subject is updated.
ALTER TABLE [dbo].[SubjectDetails] ADD UpdatedBy UNIQUEIDENTIFIER NULL;
ALTER TABLE [dbo].[SubjectDetails] ADD UpdatedOn DATETIME NULL;

CREATE TABLE [dbo].[UserConsents] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    ClientId UNIQUEIDENTIFIER NOT NULL,
    SubjectId UNIQUEIDENTIFIER NULL,
    TenantId UNIQUEIDENTIFIER NOT NULL,
    IsConsentStorageAllowed BIT NOT NULL DEFAULT (0),
    ConsentedScopes NVARCHAR(MAX) NULL,
    RememberConsent BIT NOT NULL DEFAULT (0),
    WasConsentGranted BIT NOT NULL DEFAULT (0),
    CreatedBy UNIQUEIDENTIFIER NOT NULL,
    CreatedOn DATETIME NOT NULL,
    UpdatedBy UNIQUEIDENTIFIER NULL,
    UpdatedOn DATETIME NULL,
    Status BIT NOT NULL
);

CREATE TABLE [dbo].[AuthorizationCodes] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    CodeString NVARCHAR(MAX) NULL,
    CompanyCode NVARCHAR(255) NULL,
    SubjectId UNIQUEIDENTIFIER NOT NULL,
    ClientId UNIQUEIDENTIFIER NOT NULL,
    ScopeRestrictions NVARCHAR(MAX) NULL,
    AccessTokenType NVARCHAR(255) NULL,
    CreatedBy UNIQUEIDENTIFIER NOT NULL,
    CreatedOn DATETIME NOT NULL,
    UpdatedBy UNIQUEIDENTIFIER NULL,
    UpdatedOn DATETIME NULL,
    Status BIT NOT NULL
);

CREATE TABLE [dbo].[TokenDetails] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    ClientId UNIQUEIDENTIFIER NOT NULL,
    TokenType NVARCHAR(255) NULL,
    Token NVARCHAR(MAX) NULL,
    CreatedBy UNIQUEIDENTIFIER NOT NULL,
    CreatedOn DATETIME NOT NULL,
    UpdatedBy UNIQUEIDENTIFIER NULL,
    UpdatedOn DATETIME NULL,
    Status BIT NOT NULL
);
