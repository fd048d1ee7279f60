-- Billing (005 NorbeVex.Billing): price plans with their line items, price tables and slabs,
-- billing settings, invoices with their line items and payments, billing audits, tax rates; and
-- the payment model's API accounts, payment audits and tenants' payment account settings. Tables
-- and columns as the entity models BillingModel and PaymentModel map them (an enum kept as its
-- number in the column named after the enum) and as InvoiceDAL's statistics queries read them.
-- Plain T-SQL, loaded by the SQL Server stand-in.

CREATE TABLE [dbo].[PricePlans] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    Name NVARCHAR(MAX) NULL,
    Description NVARCHAR(MAX) NULL,
    PackageId UNIQUEIDENTIFIER NOT NULL,
    TenantId UNIQUEIDENTIFIER NOT NULL,
    SkipCalculation BIT NOT NULL,
    Price FLOAT NOT NULL,
    BillFrequency INT NOT NULL,
    CreatedBy NVARCHAR(MAX) NULL,
    CreatedOn DATETIME NOT NULL,
    UpdatedBy NVARCHAR(MAX) NULL,
    UpdatedOn DATETIME NULL,
    Status BIT NOT NULL
);

CREATE TABLE [dbo].[PricePlanLineItems] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    PricePlanId UNIQUEIDENTIFIER NOT NULL,
    Name NVARCHAR(MAX) NULL,
    Description NVARCHAR(MAX) NULL,
    PriceTableId UNIQUEIDENTIFIER NOT NULL
);

CREATE TABLE [dbo].[PriceTables] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    SlabMeterVariable NVARCHAR(MAX) NULL,
    ActedOnMeterVariable NVARCHAR(MAX) NULL,
    CalculationType NVARCHAR(MAX) NULL,
    FactorType INT NOT NULL
);

CREATE TABLE [dbo].[PriceSlabs] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWSEQUENTIALID()),
    PriceTableId UNIQUEIDENTIFIER NOT NULL,
    StartValue FLOAT NOT NULL,
    EndValue FLOAT NULL,
    Factor FLOAT NOT NULL
);

CREATE TABLE [dbo].[BillingSettings] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    TenantId UNIQUEIDENTIFIER NULL,
    StartDay INT NOT NULL,
    ChargeDay INT NOT NULL,
    BillFrequency INT NOT NULL,
    Mode INT NOT NULL
);

CREATE TABLE [dbo].[Invoices] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    TenantId UNIQUEIDENTIFIER NOT NULL,
    ParentTenantId UNIQUEIDENTIFIER NOT NULL,
    PackageId UNIQUEIDENTIFIER NOT NULL,
    PricePlanId UNIQUEIDENTIFIER NOT NULL,
    InvoiceType INT NOT NULL,
    InvoiceNo NVARCHAR(MAX) NULL,
    InvoiceDate DATETIME NOT NULL,
    StartDate DATETIME NOT NULL,
    EndDate DATETIME NOT NULL,
    NextInvoiceDate DATETIME NOT NULL,
    DueDate DATETIME NOT NULL,
    InvoiceStatus INT NOT NULL,
    BillFrequency INT NOT NULL,
    PendingBalance FLOAT NOT NULL,
    Memo NVARCHAR(MAX) NULL,
    CreatedOn DATETIME NOT NULL,
    CreatedBy NVARCHAR(MAX) NULL,
    UpdatedOn DATETIME NULL,
    UpdatedBy NVARCHAR(MAX) NULL
);

CREATE TABLE [dbo].[InvoiceLineItems] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    InvoiceId UNIQUEIDENTIFIER NOT NULL,
    TenantId UNIQUEIDENTIFIER NOT NULL,
    ParentTenantId UNIQUEIDENTIFIER NOT NULL,
    Name NVARCHAR(MAX) NULL,
    Description NVARCHAR(MAX) NULL,
    Type NVARCHAR(MAX) NULL,
    Usage NVARCHAR(MAX) NULL,
    Amount FLOAT NOT NULL,
    IsUserAdded BIT NOT NULL
);

CREATE TABLE [dbo].[InvoicePayments] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    InvoiceId UNIQUEIDENTIFIER NOT NULL,
    TenantId UNIQUEIDENTIFIER NOT NULL,
    ParentTenantId UNIQUEIDENTIFIER NOT NULL,
    PaymentMode INT NOT NULL,
    PaidAmount FLOAT NOT NULL,
    PaymentDate DATETIME NOT NULL,
    CreatedBy NVARCHAR(MAX) NULL,
    Notes NVARCHAR(MAX) NULL
);

CREATE TABLE [dbo].[BillingAudits] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    TenantId UNIQUEIDENTIFIER NOT NULL,
    ParentTenantId UNIQUEIDENTIFIER NOT NULL,
    PackageId UNIQUEIDENTIFIER NULL,
    PricePlanId UNIQUEIDENTIFIER NULL,
    BillingFrequency INT NULL,
    BillingAuditStatus INT NOT NULL,
    InvoiceId UNIQUEIDENTIFIER NULL,
    InvoiceNo NVARCHAR(MAX) NULL,
    TimeStamp DATETIME NOT NULL,
    InvoiceDate DATETIME NOT NULL,
    Duration FLOAT NULL,
    ExceptionDetails NVARCHAR(MAX) NULL
);

CREATE TABLE [dbo].[TaxRates] (
    TaxRateId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    TenantId UNIQUEIDENTIFIER NULL,
    Description NVARCHAR(MAX) NULL
);

CREATE TABLE [dbo].[TenantTaxRates] (
    TenantTaxRateId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    TaxRateId UNIQUEIDENTIFIER NOT NULL,
    Name NVARCHAR(MAX) NULL,
    Description NVARCHAR(MAX) NULL,
    Percentage FLOAT NOT NULL,
    TaxOrder SMALLINT NOT NULL
);

CREATE TABLE [dbo].[PaymentApiAccounts] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    TenantId UNIQUEIDENTIFIER NOT NULL,
    AppId NVARCHAR(MAX) NULL,
    UserName NVARCHAR(MAX) NULL,
    Password NVARCHAR(MAX) NULL,
    Signature NVARCHAR(MAX) NULL,
    Email NVARCHAR(MAX) NULL,
    AccountType INT NOT NULL,
    Mode BIT NOT NULL
);

CREATE TABLE [dbo].[PaymentAudits] (
    Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    TransactionId NVARCHAR(MAX) NULL,
    TransactionDate DATETIME NOT NULL,
    AccountType INT NOT NULL,
    Details NVARCHAR(MAX) NULL,
    InvoiceId UNIQUEIDENTIFIER NOT NULL,
    InvoiceNo NVARCHAR(MAX) NULL,
    TenantId UNIQUEIDENTIFIER NOT NULL,
    Amount FLOAT NOT NULL,
    Attempt INT NOT NULL,
    Status NVARCHAR(MAX) NULL
);

-- A tenant's payment account setting: the base schema's PaymentAccountSettings (which the tenant
-- search reads) gets the columns the payment model maps.
ALTER TABLE [dbo].[PaymentAccountSettings] ADD AccountType INT NULL;
ALTER TABLE [dbo].[PaymentAccountSettings] ADD Email NVARCHAR(255) NULL;
ALTER TABLE [dbo].[PaymentAccountSettings] ADD CurrencyCode NVARCHAR(10) NULL;
ALTER TABLE [dbo].[PaymentAccountSettings] ADD CreatedBy NVARCHAR(100) NULL;
ALTER TABLE [dbo].[PaymentAccountSettings] ADD CreatedOn DATETIME NULL;
ALTER TABLE [dbo].[PaymentAccountSettings] ADD UpdatedBy NVARCHAR(100) NULL;
ALTER TABLE [dbo].[PaymentAccountSettings] ADD UpdatedOn DATETIME NULL;
