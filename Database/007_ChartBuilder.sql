-- The chart builder (007 NorbeVex.ChartBuilder): the fields a chart draws on each axis
-- (ChartAxisFields), and the chart properties: properties grouped into sections
-- (ChartProperty, ChartSections, ChartSectionProperties: a section's property, for all tenants
-- when the tenant is NULL) and their values per chart (ChartPropertyValues: defaults when the
-- chart or the tenant is NULL). The charts themselves are in 028_Reporting.sql (ChartDetails).

CREATE TABLE [dbo].[ChartAxisFields] (
    ChartAxisFields_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    ChartAxisFields_ChartId NVARCHAR(50) NOT NULL,
    ChartAxisFields_AxisName NVARCHAR(255) NULL,
    ChartAxisFields_AxisFieldName NVARCHAR(255) NULL,
    ChartAxisFields_AxisTitle NVARCHAR(255) NULL,
    ChartAxisFields_Interval FLOAT NULL,
    ChartAxisFields_IsDependant BIT NULL,
    ChartAxisFields_AddedBy NVARCHAR(255) NULL,
    ChartAxisFields_AddedOn DATETIME NULL,
    ChartAxisFields_UpdatedBy NVARCHAR(255) NULL,
    ChartAxisFields_UpdatedOn DATETIME NULL,
    ChartAxisFields_Status BIT NOT NULL
)
GO

CREATE TABLE [dbo].[ChartProperty] (
    ChartProperty_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    ChartProperty_PropertyName NVARCHAR(255) NOT NULL,
    ChartProperty_AddedBy NVARCHAR(255) NULL,
    ChartProperty_AddedOn DATETIME NULL,
    ChartProperty_UpdatedBy NVARCHAR(255) NULL,
    ChartProperty_UpdatedOn DATETIME NULL,
    ChartProperty_Status BIT NOT NULL
)
GO

CREATE TABLE [dbo].[ChartSections] (
    ChartSections_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    ChartSections_SectionName NVARCHAR(255) NOT NULL,
    ChartSections_AddedBy NVARCHAR(255) NULL,
    ChartSections_AddedOn DATETIME NULL,
    ChartSections_UpdatedBy NVARCHAR(255) NULL,
    ChartSections_UpdatedOn DATETIME NULL,
    ChartSections_Status BIT NOT NULL
)
GO

CREATE TABLE [dbo].[ChartSectionProperties] (
    ChartSectionProperties_Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWID()),
    ChartSectionProperties_SectionId UNIQUEIDENTIFIER NOT NULL REFERENCES ChartSections (ChartSections_Id),
    ChartSectionProperties_PropertyId UNIQUEIDENTIFIER NOT NULL REFERENCES ChartProperty (ChartProperty_Id),
    ChartSectionProperties_TenantId NVARCHAR(50) NULL,
    ChartSectionProperties_AddedBy NVARCHAR(255) NULL,
    ChartSectionProperties_AddedOn DATETIME NULL,
    ChartSectionProperties_UpdatedBy NVARCHAR(255) NULL,
    ChartSectionProperties_UpdatedOn DATETIME NULL,
    ChartSectionProperties_Status BIT NOT NULL
)
GO

CREATE TABLE [dbo].[ChartPropertyValues] (
    ChartPropertyValues_ChartId NVARCHAR(50) NULL,
    ChartPropertyValues_SectionPropertyId UNIQUEIDENTIFIER NOT NULL REFERENCES ChartSectionProperties (ChartSectionProperties_Id),
    ChartPropertyValues_Value NVARCHAR(MAX) NULL,
    ChartPropertyValues_TenantId NVARCHAR(50) NULL,
    ChartPropertyValues_AddedBy NVARCHAR(255) NULL,
    ChartPropertyValues_AddedOn DATETIME NULL,
    ChartPropertyValues_UpdatedBy NVARCHAR(255) NULL,
    ChartPropertyValues_UpdatedOn DATETIME NULL,
    ChartPropertyValues_Status BIT NOT NULL
)
GO

-- The sections and properties the code names (ChartSectionConstants, ChartPropertyConstants).
INSERT INTO ChartSections (ChartSections_Id, ChartSections_SectionName, ChartSections_AddedOn, ChartSections_Status) VALUES
    ('5efd8340-540f-e111-b266-b8ac6f2d3722', N'Chart', GETDATE(), 1),
    ('e42be94a-01cd-4e1a-95fb-20c2802c9305', N'Series', GETDATE(), 1),
    ('8cc533a9-a8d4-4bde-9bf1-00a639d3a0ed', N'ChartArea', GETDATE(), 1),
    ('fe573b47-a693-4d54-b6ca-350e5df50949', N'AxisY', GETDATE(), 1),
    ('28234310-d79a-45c6-92a5-69426734b4fe', N'AxisYMajorGrid', GETDATE(), 1),
    ('26fea14e-18ad-464b-b3c8-4598e2529549', N'AxisX', GETDATE(), 1),
    ('d9268bf1-5da2-4320-8312-2b344f10e184', N'AxisXMajorGrid', GETDATE(), 1),
    ('e089bc3e-2e3c-4e8b-b0ff-bbe40360f595', N'Area3DStyle', GETDATE(), 1),
    ('44588836-540f-e111-b266-b8ac6f2d3722', N'Legend', GETDATE(), 1),
    ('43588836-540f-e111-b266-b8ac6f2d3722', N'Title', GETDATE(), 1),
    ('fe4d0702-4690-4548-a93e-5399606b3cb6', N'BorderSkin', GETDATE(), 1);

INSERT INTO ChartProperty (ChartProperty_Id, ChartProperty_PropertyName, ChartProperty_AddedOn, ChartProperty_Status) VALUES
    ('3a548b5e-c0b0-429b-90a7-9181fc78911d', N'FontSize', GETDATE(), 1),
    ('06297f81-510f-e111-b266-b8ac6f2d3722', N'Color', GETDATE(), 1),
    ('d2c1a595-510f-e111-b266-b8ac6f2d3722', N'Width', GETDATE(), 1),
    ('d3c1a595-510f-e111-b266-b8ac6f2d3722', N'Height', GETDATE(), 1),
    ('c0cfa89e-510f-e111-b266-b8ac6f2d3722', N'BackColor', GETDATE(), 1),
    ('730a5faf-510f-e111-b266-b8ac6f2d3722', N'Text', GETDATE(), 1),
    ('740a5faf-510f-e111-b266-b8ac6f2d3722', N'Name', GETDATE(), 1),
    ('8cf39a27-60fa-4917-a76a-85146397740a', N'ChartType', GETDATE(), 1),
    ('45c2e388-24cb-498d-9f49-05331541c11b', N'PieDrawingStyle', GETDATE(), 1),
    ('b7203fec-68f9-4fd2-bf08-3a1243d093b7', N'MarkerSize', GETDATE(), 1),
    ('888198d1-b749-493b-8eb5-6d1fb1b9b354', N'PointLabels', GETDATE(), 1),
    ('6beaf4c0-1da1-4581-8a6b-7ace2376b8d8', N'PieDoughnutLegendOptions', GETDATE(), 1),
    ('3587caf4-0083-4776-aa24-95027ba23a86', N'MarkerShape', GETDATE(), 1),
    ('043cb17c-9743-4c50-b896-e70af24dabf0', N'BarColumnDrawingStyle', GETDATE(), 1),
    ('a58f6d88-b6ec-4d2b-a8ea-ebd969bd6ca1', N'BarWidth', GETDATE(), 1),
    ('0d711801-3cdb-4976-a90a-ff8b96860b57', N'DoughnutRadius', GETDATE(), 1),
    ('519fd0a0-89a3-465c-aa10-023417909d41', N'SeriesName', GETDATE(), 1);
