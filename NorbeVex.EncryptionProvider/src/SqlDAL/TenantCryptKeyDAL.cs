/*
 * Reads and writes the TenantCryptKey table through CelloDbFactory under one connection string
 * name. Insert adds an active row, stamped with the current user and local time, and reads back
 * the generated id from the OUTPUT clause. Select returns the tenant's own active key if one
 * exists, and otherwise the shared active row whose tenant is NULL.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using NorbeVex.EncryptionProvider.DAL;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Encryption;
using NorbeVex.Library.Helpers;

namespace NorbeVex.EncryptionProvider.SqlDAL
{
    public class TenantCryptKeyDAL : ITenantCryptKeyDAL
    {
        /// <summary>
        /// Both methods open the database through this single connection string name.
        /// </summary>
        private static string GetConnectionStringName()
        {
            return "NorbeVexConnectionString";
        }

        public string InsertTenantCryptKey(string tenantId, TenantCryptKey tenantCryptKey)
        {
            // OUTPUT Inserted.TenantCryptKey_Id returns the new id as a result row, which is why
            // the command runs through ExecuteReader below.
            var insert = @"Insert into TenantCryptKey(TenantCryptKey_TenantId, TenantCryptKey_Key, TenantCryptKey_CreatedBy, TenantCryptKey_CreatedOn, TenantCryptKey_Status) OUTPUT Inserted.TenantCryptKey_Id values (@TenantCryptKey_TenantId, @TenantCryptKey_Key, @TenantCryptKey_CreatedBy, @TenantCryptKey_CreatedOn, @TenantCryptKey_Status)";            

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = db.DbProviderFactory.CreateCommand();
            cmd.CommandText = insert;
            cmd.CommandType = CommandType.Text;

            DbParameter dbPar = db.DbProviderFactory.CreateParameter();
            dbPar.ParameterName = "TenantCryptKey_Id";
            dbPar.Direction = ParameterDirection.Output;
            dbPar.DbType = DbType.Guid;
            cmd.Parameters.Add(dbPar);

            dbPar = db.DbProviderFactory.CreateParameter();
            dbPar.ParameterName = "@TenantCryptKey_TenantId";
            dbPar.Value =  tenantId;
            cmd.Parameters.Add(dbPar);

            dbPar = db.DbProviderFactory.CreateParameter();
            dbPar.ParameterName = "@TenantCryptKey_Key";
            // The key is stored exactly as given, still encrypted; the password services decrypt
            // it with the shared crypt key after reading it.
            dbPar.Value = tenantCryptKey.PublicKey;
            cmd.Parameters.Add(dbPar);

            dbPar = db.DbProviderFactory.CreateParameter();
            dbPar.ParameterName = "@TenantCryptKey_CreatedBy";
            dbPar.Value = UserIdentity.UserId;
            cmd.Parameters.Add(dbPar);

            dbPar = db.DbProviderFactory.CreateParameter();
            dbPar.ParameterName = "@TenantCryptKey_CreatedOn";
            dbPar.Value = DateTime.Now;
            cmd.Parameters.Add(dbPar);

            dbPar = db.DbProviderFactory.CreateParameter();
            dbPar.ParameterName = "@TenantCryptKey_Status";
            // Status true marks the row active, and GetTenantCryptKey selects only rows with
            // status 1.
            dbPar.Value = true;
            cmd.Parameters.Add(dbPar);

            using (IDataReader reader = db.ExecuteReader(cmd))
            {
                if (reader.Read())
                {
                    // The id comes back as a Guid string; an empty string means no row came back,
                    // and DBStore.StoreTenantKey reports that as false.
                    return reader.GetGuid(0).ToString();
                }

                // Reached only when the insert produced no output row.
                return string.Empty;
            }
        }

        public TenantCryptKey GetTenantCryptKey(string tenantId)
        {
            // Rows with a NULL tenant always qualify; the match on the tenant is appended only
            // when tenantId is non-empty.
            var sbSelect = new StringBuilder("SELECT TOP(1) * FROM TenantCryptKey WHERE (TenantCryptKey_TenantId IS NULL ");
            sbSelect.Append(!string.IsNullOrEmpty(tenantId) ? " OR TenantCryptKey_TenantId = @tenantId " : string.Empty);
            // In SQL Server, NULL sorts lowest, so DESC puts the tenant's own row ahead of the
            // shared one. For tenant "abc" with rows ("abc", NULL), TOP(1) picks "abc", and if
            // "abc" has no row it picks the NULL one.
            sbSelect.Append(" ) AND TenantCryptKey_Status = 1 ORDER BY TenantCryptKey_TenantId DESC ");
            
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = db.DbProviderFactory.CreateCommand();
            cmd.CommandText = sbSelect.ToString();
            cmd.CommandType = CommandType.Text;

            // The parameter is added even when the query text does not reference @tenantId, which
            // happens when tenantId is empty.
            DbHelper.AddNullableStringParameter("@tenantId", tenantId, db, cmd, false);
           
            using (IDataReader reader = db.ExecuteReader(cmd))
            {
                TenantCryptKey tenantCryptKey = null;
                if (reader.Read())
                {
                    tenantCryptKey = new TenantCryptKey();
                    // A NULL tenant column becomes an empty string through DBNull.ToString, and
                    // DBStore later overwrites it with the requested id.
                    tenantCryptKey.TenantId = reader["TenantCryptKey_TenantId"].ToString();
                    tenantCryptKey.PublicKey = reader["TenantCryptKey_Key"].ToString();
                }
                // The result is null when no active row matches, including when no shared row
                // exists.
                return tenantCryptKey;
            }
        }
    }
}
