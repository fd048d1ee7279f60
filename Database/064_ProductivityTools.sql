-- Productivity tools (064 NorbeVex.Productivity.Tools): DefaultExtnMetaData.Generate calls DefaultExtnMetadata for
-- each entity that has no extension column metadata yet: the entity's default extension columns, as a virtual
-- entity gets them (VirtualEntityDAL.SaveMetaDataAndColumnDetails): five columns of each field type, ten text
-- columns, named after the entity's extension table (@tableName_Column1 ...).

CREATE PROCEDURE [dbo].[DefaultExtnMetadata]
    @entityId NVARCHAR(255),
    @tableName NVARCHAR(255)
AS
BEGIN
    SET NOCOUNT ON;
    DECLARE @types TABLE (Ordinal INT, TypeId UNIQUEIDENTIFIER, NoOfColumn INT, Dimension NVARCHAR(50));
    INSERT INTO @types (Ordinal, TypeId, NoOfColumn, Dimension) VALUES
        (1, '0cb87b97-1064-4bd5-9446-19f63cb44913', 5, N'0'),
        (2, '904da674-2436-43c3-be5e-422b46d73c84', 5, N'0'),
        (3, '0419e788-0182-4f85-a91c-5b13fc71de85', 5, N'0'),
        (4, '0886b5c3-ac29-495b-891f-a3518080f119', 10, N'Max'),
        (5, '18dd64f3-330a-40ce-8777-c8a0256f6df6', 5, N'0'),
        (6, '7a31dc0a-6e6e-4284-88c1-cef92aa54782', 5, N'0'),
        (7, 'f195bb56-894f-4ab0-9fc3-de7baf40ff31', 5, N'0');
    DECLARE @ordinal INT = 1, @column INT = 1, @count INT, @metadataId UNIQUEIDENTIFIER;
    WHILE @ordinal <= 7
    BEGIN
        SET @metadataId = NEWID();
        SELECT @count = NoOfColumn FROM @types WHERE Ordinal = @ordinal;
        INSERT INTO EntityExtnColumnMetadata (EntityExtnColumnMetadata_Id, EntityExtnColumnMetadata_EntityId, DataFieldType_ID, EntityExtnColumnMetadata_NoOfColumn, EntityExtnColumnMetadata_Dimension, EntityExtnColumnMetadata_CreatedOn, EntityExtnColumnMetadata_Status)
            SELECT @metadataId, @entityId, TypeId, NoOfColumn, Dimension, GETDATE(), 1 FROM @types WHERE Ordinal = @ordinal;
        WHILE @count > 0
        BEGIN
            INSERT INTO EntityExtnColumnDetails (EntityExtnColumnDetails_EntityId, EntityExtnColumnDetails_ColumnMetadataId, EntityExtnColumnDetails_ColumnName, EntityExtnColumnDetails_CreatedOn, EntityExtnColumnDetails_Status)
                VALUES (@entityId, @metadataId, @tableName + N'_Column' + CAST(@column AS NVARCHAR(10)), GETDATE(), 1);
            SET @column = @column + 1;
            SET @count = @count - 1;
        END
        SET @ordinal = @ordinal + 1;
    END
END
GO
