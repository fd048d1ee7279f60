-- Table types and stored procedures the data access layers call by name (UserDetailDAL's bulk
-- user import reads back the ids of the memberships and addresses it has just bulk copied).

CREATE TYPE [dbo].[StringTable] AS TABLE (Value NVARCHAR(255) NOT NULL)
GO

CREATE TYPE [dbo].[UniqueTable] AS TABLE (Value NVARCHAR(255) NOT NULL)
GO

CREATE PROCEDURE [dbo].[sp_GetMembershipIds]
    @dtUserName [dbo].[StringTable] READONLY,
    @tenantId UNIQUEIDENTIFIER
AS
BEGIN
    SET NOCOUNT ON;
    SELECT M.Membership_UserName, M.Membership_ID
    FROM Membership AS M
    INNER JOIN @dtUserName AS U ON U.Value = M.Membership_UserName
    WHERE M.Membership_TenantID = @tenantId
END
GO

CREATE PROCEDURE [dbo].[sp_GetAddressIds]
    @dtAddressUniqueId [dbo].[UniqueTable] READONLY
AS
BEGIN
    SET NOCOUNT ON;
    SELECT A.Address_UniqueID, A.Address_ID
    FROM Address AS A
    INNER JOIN @dtAddressUniqueId AS U ON U.Value = A.Address_UniqueId
END
GO
