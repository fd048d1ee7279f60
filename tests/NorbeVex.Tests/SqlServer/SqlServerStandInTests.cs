using System;
using System.Data;
using System.Data.SqlClient;
using Xunit;

namespace NorbeVex.Tests.SqlServer
{
    public class SqlServerStandInTests
    {
        private static SqlConnection Open()
        {
            var connection = new SqlConnection(SqlServerStandIn.ConnectionString);
            connection.Open();
            return connection;
        }

        private static SqlCommand Command(SqlConnection connection, string text, params object[] nameValues)
        {
            var command = new SqlCommand(text, connection);
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                command.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1] ?? DBNull.Value);
            }

            return command;
        }

        [Fact]
        public void ParameterizedInsertReturnsTheGeneratedKeyAndSelectReadsTheTypedValuesBack()
        {
            var created = new DateTime(2026, 3, 4, 5, 6, 7);
            using (var connection = Open())
            {
                // OUTPUT Inserted.Tenant_Code returns the key generated for the new row as the
                // command's scalar result.
                var insert = Command(connection, "INSERT INTO [dbo].[TenantDetails] WITH (ROWLOCK) (Tenant_CodeString, Tenant_Name, Tenant_IsProductAdmin, Tenant_ParentTenantId, Tenant_CreatedOn, Tenant_Status) OUTPUT Inserted.Tenant_Code VALUES (@code, @name, @admin, @parent, @created, @status)",
                    "@code", "roundtrip", "@name", "Round Trip Ltd", "@admin", false, "@parent", new Guid("b590cd25-3093-df11-8deb-001ec9dab123"), "@created", created, "@status", true);
                var tenantCode = (Guid)insert.ExecuteScalar();

                // The search uses "ROUNDTRIP" while "roundtrip" was stored, so string comparison
                // must ignore case. ISNULL turns the unset description into 'none'.
                var select = Command(connection, "SELECT TOP (1) Tenant_Name, Tenant_IsProductAdmin, Tenant_ParentTenantId, Tenant_CreatedOn, ISNULL(Tenant_Description, 'none') AS Description FROM TenantDetails WHERE Tenant_Code = @tenantCode AND Tenant_CodeString = @code",
                    "@tenantCode", tenantCode, "@code", "ROUNDTRIP");
                using (var reader = select.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal("Round Trip Ltd", reader.GetString(0));
                    Assert.False(reader.GetBoolean(1));
                    Assert.Equal(new Guid("b590cd25-3093-df11-8deb-001ec9dab123"), reader.GetGuid(2));
                    // A DateTime with whole seconds comes back exactly equal.
                    Assert.Equal(created, reader.GetDateTime(3));
                    Assert.Equal("none", reader.GetString(4));
                    // TOP (1) on a unique key allows only one row.
                    Assert.False(reader.Read());
                }
            }
        }

        [Fact]
        public void RolledBackTransactionLeavesNoRowAndCommittedOneStays()
        {
            using (var connection = Open())
            {
                using (var transaction = connection.BeginTransaction())
                {
                    var insert = Command(connection, "INSERT INTO Roles (Role_ID, Role_Name, Role_Status) VALUES (@id, @name, 1)", "@id", "TR$RolledBack", "@name", "Rolled back");
                    // SqlClient needs the command's Transaction set while the connection has a
                    // pending transaction.
                    insert.Transaction = transaction;
                    // The insert reports one row, and the rollback then discards it.
                    Assert.Equal(1, insert.ExecuteNonQuery());
                    transaction.Rollback();
                }

                using (var transaction = connection.BeginTransaction())
                {
                    var insert = Command(connection, "INSERT INTO Roles (Role_ID, Role_Name, Role_Status) VALUES (@id, @name, 1)", "@id", "TR$Committed", "@name", "Committed");
                    insert.Transaction = transaction;
                    insert.ExecuteNonQuery();
                    transaction.Commit();
                }

                // A separate connection confirms what was committed, not just what the first
                // connection can see.
                using (var other = Open())
                {
                    Assert.Equal(0, Convert.ToInt32(Command(other, "SELECT COUNT(*) FROM Roles WHERE Role_ID = @id", "@id", "TR$RolledBack").ExecuteScalar()));
                    Assert.Equal(1, Convert.ToInt32(Command(other, "SELECT COUNT(*) FROM Roles WHERE Role_ID = @id", "@id", "TR$Committed").ExecuteScalar()));
                }
            }
        }

        [Fact]
        public void ConstraintViolationsReachTheClientAsSqlExceptionsWithTheirNumbers()
        {
            using (var connection = Open())
            {
                // GR$Tenant_Admin already exists, so the insert breaks the primary key (2627).
                // Omitting Role_Name breaks NOT NULL (515). An unknown table gives "invalid object
                // name" (208).
                var duplicate = Assert.Throws<SqlException>(() => Command(connection, "INSERT INTO Roles (Role_ID, Role_Name) VALUES (@id, @name)", "@id", "GR$Tenant_Admin", "@name", "Again").ExecuteNonQuery());
                Assert.Equal(2627, duplicate.Number);

                var missing = Assert.Throws<SqlException>(() => Command(connection, "INSERT INTO Roles (Role_ID) VALUES (@id)", "@id", "TR$NoName").ExecuteNonQuery());
                Assert.Equal(515, missing.Number);

                var unknown = Assert.Throws<SqlException>(() => Command(connection, "SELECT * FROM NoSuchTable").ExecuteScalar());
                Assert.Equal(208, unknown.Number);

                // The connection stays usable after the errors.
                Assert.Equal(1, Convert.ToInt32(Command(connection, "SELECT 1").ExecuteScalar()));
            }
        }

        [Fact]
        public void TSqlBatchFormsTheDalsSendRunWithVariablesBranchesAndOutputParameters()
        {
            using (var connection = Open())
            {
                // The batch counts the global roles (Role_TenantCode IS NULL) into @count and sets
                // the output @found from an IF EXISTS branch. It then returns the first two roles
                // by Role_ID. Days is DATEDIFF from Role_CreatedOn to three days after now, so 3
                // expects a role created today.
                var batch = Command(connection, @"DECLARE @count INT
                    SELECT @count = COUNT(Role_ID) FROM [dbo].[Roles] WITH (NOLOCK) WHERE Role_TenantCode IS NULL
                    IF EXISTS (SELECT 1 FROM Roles WHERE Role_ID = @role)
                    BEGIN
                        SET @found = 'yes:' + @role
                    END
                    ELSE
                        SET @found = 'no'
                    SELECT TOP 2 Role_ID, DATEDIFF(day, Role_CreatedOn, DATEADD(day, 3, GETDATE())) AS Days, @count AS Total FROM Roles WHERE Role_TenantCode IS NULL ORDER BY Role_ID",
                    "@role", "GR$Product_Admin");
                // @found is not declared in the batch, so the batch's SET writes into this output
                // parameter.
                var found = batch.Parameters.Add("@found", SqlDbType.NVarChar, 100);
                found.Direction = ParameterDirection.Output;
                using (var reader = batch.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal("GR$Product_Admin", reader.GetString(0));
                    Assert.Equal(3, reader.GetInt32(1));
                    // Total repeats @count on every row.
                    Assert.True(reader.GetInt32(2) >= 3);
                    Assert.True(reader.Read());
                    // TOP 2 allows exactly two rows.
                    Assert.False(reader.Read());
                }

                // Output values are filled in only once the reader is closed, which is why this
                // check comes after the using block.
                Assert.Equal("yes:GR$Product_Admin", found.Value);
            }
        }

        [Fact]
        public void BulkCopiedRowsAreStoredWithTheirTypesAndLongValues()
        {
            // A new template id keeps these rows apart from others in the shared table.
            var template = Guid.NewGuid();
            var table = new DataTable();
            table.Columns.Add("SettingTemplateValue_SettingTemplateId", typeof(Guid));
            table.Columns.Add("SettingTemplateValue_AttributeId", typeof(string));
            table.Columns.Add("SettingTemplateValue_AttributeValue", typeof(string));
            table.Columns.Add("SettingTemplateValue_Status", typeof(bool));
            table.Rows.Add(template, "Theme", "blue", true);
            // 5000 characters is more than the 4000 of a sized nvarchar, so this row checks that
            // long values survive bulk copy.
            table.Rows.Add(template, "Logo", new string('x', 5000), false);
            using (var bulkCopy = new SqlBulkCopy(SqlServerStandIn.ConnectionString) { DestinationTableName = "SettingTemplateValue" })
            {
                foreach (DataColumn column in table.Columns)
                {
                    // Maps by name; without mappings SqlBulkCopy pairs columns by position, which
                    // would work only if the DataTable's columns matched the table's order.
                    bulkCopy.ColumnMappings.Add(column.ColumnName, column.ColumnName);
                }

                bulkCopy.WriteToServer(table);
            }

            using (var connection = Open())
            using (var reader = Command(connection, "SELECT SettingTemplateValue_AttributeId, SettingTemplateValue_AttributeValue, SettingTemplateValue_Status FROM SettingTemplateValue WHERE SettingTemplateValue_SettingTemplateId = @template ORDER BY SettingTemplateValue_AttributeId", "@template", template).ExecuteReader())
            {
                Assert.True(reader.Read());
                Assert.Equal("Logo", reader.GetString(0));
                Assert.Equal(5000, reader.GetString(1).Length);
                Assert.False(reader.GetBoolean(2));
                Assert.True(reader.Read());
                Assert.Equal("blue", reader.GetString(1));
                Assert.False(reader.Read());
            }
        }

        [Fact]
        public void SettingsUpdateFromItsOwnTableAndPagedTenantSearchRunAsTheDalsWriteThem()
        {
            using (var connection = Open())
            {
                Command(connection, "INSERT INTO TenantSetting (TenantSetting_TenantID, TenantSetting_AttributeID, TenantSetting_AttributeValue) VALUES (@tenant, @attribute, 'red')",
                    "@tenant", new Guid("b590cd25-3093-df11-8deb-001ec9dab123"), "@attribute", "PagingTheme").ExecuteNonQuery();
                // The tenant id is passed as an upper-case string and must still match the
                // uniqueidentifier stored from a Guid parameter.
                var update = Command(connection, "UPDATE TenantSetting SET TenantSetting_AttributeValue = @attributeValue, TenantSetting_UpdatedOn = @updatedOn FROM TenantSetting  WHERE TenantSetting_AttributeID = @attributeID AND TenantSetting_TenantID = @tenantId",
                    "@attributeValue", "blue", "@updatedOn", DateTime.Now, "@attributeID", "PagingTheme", "@tenantId", "B590CD25-3093-DF11-8DEB-001EC9DAB123");
                Assert.Equal(1, update.ExecuteNonQuery());
                // PagingTheme exists only for this test's row, so the scalar is that row's value.
                Assert.Equal("blue", Command(connection, "SELECT TenantSetting_AttributeValue FROM TenantSetting WHERE TenantSetting_AttributeID = 'PagingTheme'").ExecuteScalar());

                var parent = Guid.NewGuid();
                for (int i = 0; i < 3; i++)
                {
                    Command(connection, "INSERT INTO TenantDetails (Tenant_CodeString, Tenant_Name, Tenant_ParentTenantId, Tenant_CreatedOn) VALUES (@code, @name, @parent, @created)",
                        "@code", "child" + i, "@name", "Child " + i, "@parent", parent, "@created", new DateTime(2026, 1, 1).AddDays(i)).ExecuteNonQuery();
                }

                // With page 2 and size 2, TOP(4) numbers the children by creation date, newest
                // first: Child 2 = 1, Child 1 = 2, Child 0 = 3. rowNum > 2 then keeps only Child
                // 0. The Tenant_Code != @parentTenantId condition leaves out the parent itself.
                var page = Command(connection, "WITH Tenants AS (SELECT TOP(@pageNo * @pageSize) ROW_NUMBER() OVER (ORDER BY Tenant_CreatedOn DESC) AS rowNum, td.* FROM TenantDetails AS td  WITH (NOLOCK) WHERE Tenant_Code != @parentTenantId AND Tenant_ParentTenantId = @parentTenantId) SELECT * FROM Tenants WHERE rowNum > (@pageNo - 1) * @pageSize",
                    "@pageNo", 2, "@pageSize", 2, "@parentTenantId", parent);
                using (var reader = page.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal("Child 0", reader["Tenant_Name"]);
                    // ROW_NUMBER yields bigint, hence the Int64 comparison.
                    Assert.Equal(3L, Convert.ToInt64(reader["rowNum"]));
                    Assert.False(reader.Read());
                }
            }
        }

        [Fact]
        public void StoredProcedureWithATableValuedParameterReturnsTheMatchingMemberships()
        {
            using (var connection = Open())
            {
                var names = new DataTable();
                names.Columns.Add("Membership_UserName");
                names.Rows.Add("admin");
                names.Rows.Add("nobody");
                var command = new SqlCommand("sp_GetMembershipIds", connection) { CommandType = CommandType.StoredProcedure };
                // TypeName must name the database's table type; the DataTable's single column
                // feeds it.
                command.Parameters.Add(new SqlParameter { ParameterName = "@dtUserName", TypeName = "StringTable", Value = names });
                command.Parameters.AddWithValue("@tenantId", "b590cd25-3093-df11-8deb-001ec9dab123");
                using (var reader = command.ExecuteReader())
                {
                    // Only "admin" has a membership for the tenant, so "nobody" produces no row.
                    Assert.True(reader.Read());
                    Assert.Equal("admin", reader["Membership_UserName"]);
                    Assert.Equal(new Guid("5f0b8c7e-2a4d-4e3b-8c1a-6d2e9f3a4b02"), reader["Membership_ID"]);
                    Assert.False(reader.Read());
                }

                // Calling an unknown procedure gives error 2812.
                var missing = Assert.Throws<SqlException>(() => new SqlCommand("sp_NoSuchProcedure", connection) { CommandType = CommandType.StoredProcedure }.ExecuteNonQuery());
                Assert.Equal(2812, missing.Number);
            }
        }

        [Fact]
        public void ProductAdminPasswordIsStoredAsTheInstallsTenantKeyEncryptsIt()
        {
            // Sign-in compares the stored password with the product's encryption of the one typed,
            // made with the tenant key that TenantCryptKeyDAL reads.
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            // The tenant key's PublicKey, decrypted with the install's key and vector, gives the
            // key that encrypts the typed password. The stored password must equal that encryption
            // exactly.
            var tenantKey = new NorbeVex.EncryptionProvider.SqlDAL.TenantCryptKeyDAL().GetTenantCryptKey("b590cd25-3093-df11-8deb-001ec9dab123");
            var keyStore = new NorbeVex.Library.Encryption.EncryptionKeyStore();
            string privateKey = NorbeVex.Library.Encryption.TripleDESCryptoService.DecryptValue(keyStore.GetCryptKey(), keyStore.Get3DESSampleVector(), tenantKey.PublicKey);
            string expected = NorbeVex.Library.Encryption.TripleDESCryptoService.EncryptValue(privateKey, keyStore.Get3DESSampleVector(), "Admin@123");

            using (var connection = Open())
            {
                // The subquery finds the productadmin tenant's code from its code string, so the
                // membership lookup needs no id written here.
                Assert.Equal(expected, Command(connection, "SELECT Membership_Password FROM Membership WHERE Membership_UserName = @name AND Membership_TenantID = (SELECT Tenant_Code FROM TenantDetails WHERE Tenant_CodeString = @company)", "@name", "admin", "@company", "productadmin").ExecuteScalar());
            }
        }
    }
}
