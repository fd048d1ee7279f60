/*
 * Reads and writes the licensing tables with hand-built, parameterized SQL: tenant licenses,
 * license packages with their service, module, feature and usage rows, per-license module, feature
 * and usage rows, and role, user and tenant service links. Each method that runs SQL creates its
 * own database object from one connection-string name, builds a DbCommand, binds parameters and
 * executes it, so calls share no state apart from the unrestricted package id and the ambient
 * UserIdentity used for audit columns. Package reads first load the package rows, then run one
 * query per child kind for all packages together, and AssignPackageDetails joins the results,
 * filling names from the configuration manager. IN lists are written by GetInClause and bound by
 * AddInParameters, which must get the same prefix and array. Inserts return the new id read from
 * an OUTPUT row, and permanent package deletion removes child rows before the package row inside a
 * transaction scope.
 */
using NorbeVex.DAL.LicenseManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Helpers;
using NorbeVex.Model.LicenseManagement;
using System.Configuration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Transactions;

namespace NorbeVex.SqlDAL.LicenseManagement
{
    /// <summary>
    /// DAL class for license management
    /// </summary>
    public class LicenseDAL : ILicenseDAL
    {
        /// <summary>
        /// Package id that GetPackageDetailsByPackageId and GetAssignablePackageDetailsByPackageId
        /// test with string equality and answer from configuration through GetUnRestrictedPackage,
        /// without touching the database. The == test is ordinal and case-sensitive, so the same
        /// GUID written in another letter case or format is not recognised and goes down the
        /// database path instead.
        /// </summary>
        public const string UnRestrictedPackageId = "a8174fd7-808f-4cb1-a3e4-f3013684deee";

        /// <summary>
        /// To Get the Tenant License for the given tenantId
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public TenantLicense GetTenantLicense(string tenantId)
        {
            // Builds a query for the tenant's status-1 licenses whose validity window contains
            // @date, newest ValidityStart first. Several licenses can qualify at once when their
            // windows overlap; the query returns all of them and the caller below keeps only the
            // first, so the one that started latest wins.
            string query = "SELECT TL.TenantLicense_Code ,TL.TenantLicense_TenantID,TL.TenantLicense_LicensePackageId,";
            query += " TL.TenantLicense_PricePlanId,TL.TenantLicense_TrialEndDate,TL.TenantLicense_NumberOfUser,TL.TenantLicense_ValidityEnd,";
            query += " TL.TenantLicense_ValidityStart,LP.LicensePackage_Name FROM TenantLicense AS TL";
            // The INNER JOIN supplies LicensePackage_Name for the mapper, and it also drops any
            // license whose package row is missing, so such a license is never returned here even
            // when its dates are current.
            query += " INNER JOIN LicensePackage AS LP ON LP.LicensePackage_ID = TL.TenantLicense_LicensePackageId";
            // Both bounds are inclusive. For example, a license whose ValidityEnd equals @date
            // still counts as current at that instant, and one whose ValidityStart equals @date
            // already counts.
            query += " WHERE TL.TenantLicense_ValidityStart <= @date";
            query += " AND (TL.TenantLicense_ValidityEnd IS NULL OR TL.TenantLicense_ValidityEnd >= @date)";
            // The tenant filter is combined with the status and date tests by AND, so a tenant
            // with only inactive or out-of-window licenses yields no rows and the method returns
            // null.
            query += " AND TL.TenantLicense_Status = 1 AND TL.TenantLicense_TenantID = @tenantId ORDER BY TenantLicense_ValidityStart DESC";
            // A new database object is created on every call from the shared connection-string
            // name; nothing is cached between calls, so each lookup sees the current table
            // contents.
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            // The tenant id is bound as a parameter, never concatenated into the SQL text, so any
            // value is treated as data.
            DbHelper.AddParameter("@tenantId", tenantId, db, dbCmd);
            // The window is checked against the application server's clock, not the database's.
            DbHelper.AddParameter("@date", DateTime.Now, db, dbCmd);
            // Stays null unless a row is read, so callers get null, not an empty license, for a
            // tenant with no current license.
            TenantLicense tenantLicense = null;
            // The using block disposes the reader on every path, including when the mapper throws
            // part-way through a row.
            using (IDataReader tenantLicenseReader = db.ExecuteReader(dbCmd))
            {
                // Read is called once. Any further rows, older overlapping licenses, are left
                // unread and discarded when the reader is disposed.
                if (tenantLicenseReader.Read())
                {
                    // GetTenantLicenseFromReader reads columns by name, so the SELECT list above
                    // must keep every TenantLicense column it maps plus LicensePackage_Name from
                    // the join.
                    tenantLicense = GetTenantLicenseFromReader(tenantLicenseReader);
                }
            }

            // Null or the single newest current license; no list is returned even when several
            // licenses are current.
            return tenantLicense;
        }

        /// <summary>
        /// Uses the same date window and status as GetTenantLicense, but only counts. It is true
        /// when at least one license is current.
        /// </summary>
        public bool ValidateTenantLicense(string tenantId)
        {
            // Counts the same date window and status as GetTenantLicense but has no join to
            // LicensePackage, so a current license whose package row is missing still makes this
            // return true while GetTenantLicense returns null for it.
            string query = "SELECT COUNT(*) FROM TenantLicense AS TL";
            query += " WHERE TL.TenantLicense_ValidityStart <= @date";
            query += " AND (TL.TenantLicense_ValidityEnd IS NULL OR TL.TenantLicense_ValidityEnd >= @date)";
            // Status 1 and the tenant id are required together with the window; an active license
            // whose window has not started yet does not count.
            query += " AND TL.TenantLicense_Status = 1 AND TL.TenantLicense_TenantID = @tenantId";
            // Fresh database object per call, as in the other methods; the check is not cached.
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            DbHelper.AddParameter("@tenantId", tenantId, db, dbCmd);
            DbHelper.AddParameter("@date", DateTime.Now, db, dbCmd);
            // ExecuteScalar returns the COUNT as an object and Convert.ToInt32 turns it into an
            // int. For example, two overlapping current licenses give 2, which is greater than 0,
            // so the method returns true.
            int value = Convert.ToInt32(db.ExecuteScalar(dbCmd));
            // Any positive count means valid; the exact number of current licenses is not
            // reported.
            return value > 0;
        }

        /// <summary>
        /// To Get the In-Active Tenant License for the given tenantId.
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public TenantLicense GetInActiveTenantLicense(string tenantId)
        {
            // Returned as null when the tenant has no status-1 license at all.
            TenantLicense tenantLicense = null;
            // TOP 1 with ORDER BY ValidityStart DESC returns the status-1 license that started
            // latest, whatever its dates: it may be expired, current, or not started yet, because
            // no date window is applied here.
            string query = "SELECT TOP 1 TL.TenantLicense_Code ,TL.TenantLicense_TenantID,TL.TenantLicense_LicensePackageId,";
            query += " TL.TenantLicense_PricePlanId, TL.TenantLicense_TrialEndDate,";
            query += " TL.TenantLicense_NumberOfUser,TL.TenantLicense_ValidityEnd,TL.TenantLicense_ValidityStart, ";
            query += " LP.LicensePackage_Name FROM TenantLicense AS TL INNER JOIN LicensePackage AS LP";
            query += " ON LP.LicensePackage_ID = TL.TenantLicense_LicensePackageId";
            // Only status and tenant are filtered. A license with another status is never
            // returned, even though its dates are not examined.
            query += " WHERE TL.TenantLicense_Status = 1 AND TL.TenantLicense_TenantID = @tenantId";
            // The ordering decides which row TOP 1 picks; without it the chosen license would not
            // be defined.
            query += " ORDER BY TenantLicense_ValidityStart DESC";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            DbHelper.AddParameter("@tenantId", tenantId, db, dbCmd);
            // Disposed by the using block whether or not a row was read.
            using (IDataReader tenantLicenseReader = db.ExecuteReader(dbCmd))
            {
                // At most one row exists because of TOP 1, so a single Read is enough.
                if (tenantLicenseReader.Read())
                {
                    tenantLicense = GetTenantLicenseFromReader(tenantLicenseReader);
                }
            }

            // Null, or the newest status-1 license regardless of its validity dates.
            return tenantLicense;
        }

        /// <summary>
        /// To Get the Tenant License history for the given tenantId.
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public List<TenantLicense> GetTenantLicenseHistory(string tenantId)
        {
            // Starts empty and is returned empty, never null, when the tenant has no status-1
            // license.
            List<TenantLicense> tenantLicenses = new List<TenantLicense>();
            string query = "SELECT TL.TenantLicense_Code ,TL.TenantLicense_TenantID,TL.TenantLicense_LicensePackageId,";
            query += " TL.TenantLicense_PricePlanId, TL.TenantLicense_TrialEndDate,";
            query += " TL.TenantLicense_NumberOfUser,TL.TenantLicense_ValidityEnd,TL.TenantLicense_ValidityStart, ";
            query += " LP.LicensePackage_Name FROM TenantLicense AS TL INNER JOIN LicensePackage AS LP";
            query += " ON LP.LicensePackage_ID = TL.TenantLicense_LicensePackageId";
            // Only status-1 rows appear in the history, so licenses with any other status are left
            // out; dates are not filtered, so past, current and future licenses are all listed.
            query += " WHERE TL.TenantLicense_Status = 1 AND TL.TenantLicense_TenantID = @tenantId";
            query += " ORDER BY TenantLicense_ValidityStart DESC";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            DbHelper.AddParameter("@tenantId", tenantId, db, dbCmd);
            using (IDataReader tenantLicensesReader = db.ExecuteReader(dbCmd))
            {
                // Every row is mapped in reader order, so the list keeps the newest-first
                // ValidityStart order of the query.
                while (tenantLicensesReader.Read())
                {
                    TenantLicense tenantLicense = GetTenantLicenseFromReader(tenantLicensesReader);
                    tenantLicenses.Add(tenantLicense);
                }
            }

            // One entry per status-1 license of the tenant, newest start first.
            return tenantLicenses;
        }

        /// <summary>
        /// Returns, for each requested tenant, the one license picked by the inner subquery,
        /// narrowed by package or price plan and by license status, keyed by the tenant's GUID.
        /// Filter fragments are appended to a StringBuilder while their parameters are added to
        /// dbCmd at the same moment, and the final SQL text is assembled and assigned only after
        /// every parameter is in place.
        /// </summary>
        public Dictionary<Guid, TenantLicense> SearchTenantLicenses(TenantLicenseSearchCondition condition)
        {
            // A tenant that has no qualifying license is simply absent from the dictionary; it is
            // never mapped to null.
            Dictionary<Guid, TenantLicense> dictionary = new Dictionary<Guid, TenantLicense>();

            // One database object and one command carry all the parameters added by the filter
            // branches below.
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            // Collects the package or price-plan filter and the status window. Each fragment
            // starts with " AND " because it is placed after the closing parenthesis of the IN
            // (...) condition on TenantLicense_Code.
            StringBuilder whereClauseForLicenseInterval = new StringBuilder();

            // Package ids take precedence: when PackageIds has at least one entry, PricePlanIds is
            // not consulted at all, so a condition carrying both filters only by package.
            if (condition.PackageIds != null && condition.PackageIds.Length > 0)
            {
                // One id uses an equality test with a plain parameter; several ids use an IN list.
                // For example, two ids produce "IN (@packageId0,@packageId1)" and two bound
                // parameters.
                if (condition.PackageIds.Length == 1)
                {
                    whereClauseForLicenseInterval.AppendFormat(" AND TL.TenantLicense_LicensePackageId = @packageId");
                    // The single id is bound as the array element itself, without the
                    // invariant-culture string conversion used for the multi-id branch.
                    DbHelper.AddParameter("@packageId", condition.PackageIds[0], db, dbCmd);
                }
                else
                {
                    // ToStringArray converts every id with the invariant culture, and the same
                    // resulting array feeds both GetInClause and AddInParameters, so names and
                    // values stay aligned.
                    string[] packageIds = ToStringArray(condition.PackageIds);
                    // GetInClause returns only the parameter names; the values are bound on the
                    // next line.
                    whereClauseForLicenseInterval.AppendFormat(" AND TL.TenantLicense_LicensePackageId IN ({0})", GetInClause("@packageId", packageIds));
                    // Same prefix and array as the GetInClause call above, so each @packageIdN
                    // placeholder gets its value.
                    AddInParameters("@packageId", packageIds, db, dbCmd);
                }

            }
            else if (condition.PricePlanIds != null && condition.PricePlanIds.Length > 0)
            {
                // Reached only when no package ids were given; the same single-or-many split as
                // for packages applies to price plans.
                if (condition.PricePlanIds.Length == 1)
                {
                    whereClauseForLicenseInterval.AppendFormat(" AND TL.TenantLicense_PricePlanId = @planId");
                    // As for a single package id, the plan id is bound as the element itself.
                    DbHelper.AddParameter("@planId", condition.PricePlanIds[0], db, dbCmd);
                }
                else
                {
                    // Invariant-culture strings, shared by the names and the bound values of the
                    // IN list.
                    string[] planIds = ToStringArray(condition.PricePlanIds);
                    whereClauseForLicenseInterval.AppendFormat(" AND TL.TenantLicense_PricePlanId IN ({0})", GetInClause("@planId", planIds));
                    AddInParameters("@planId", planIds, db, dbCmd);
                }
            }

            // A null LicenseStatus adds no status filter and no @date parameter, since none of the
            // remaining SQL refers to @date.
            if (condition.LicenseStatus != null)
            {
                // Exactly one window fragment is appended per call; the statuses are not combined.
                switch (condition.LicenseStatus.Value)
                {
                    case TenantLicenseStatus.Active:
                    // An unknown status value falls through to the Active window.
                    default:
                        whereClauseForLicenseInterval.Append(" AND (TL.TenantLicense_ValidityStart <= @date AND (TL.TenantLicense_ValidityEnd IS NULL OR TL.TenantLicense_ValidityEnd >= @date))");
                        break;
                    // Expired needs a non-NULL end strictly before @date, so an open-ended license
                    // is never expired, and a license ending exactly at @date still counts as
                    // active rather than expired.
                    case TenantLicenseStatus.Expired:
                        // Start dates are not checked for the expired case; a license that ended
                        // in the past always matches here.
                        whereClauseForLicenseInterval.Append(" AND (TL.TenantLicense_ValidityEnd IS NOT NULL AND TL.TenantLicense_ValidityEnd < @date)");
                        break;
                    case TenantLicenseStatus.Trial:
                        // Trial means the trial end date is today or later. The validity dates are
                        // not checked here, so a trial license can also match as expired.
                        whereClauseForLicenseInterval.Append(" AND (TL.TenantLicense_TrialEndDate IS NOT NULL AND TL.TenantLicense_TrialEndDate >= @date)");
                        break;
                }

                // Added once, after the switch, because every branch that runs refers to @date; a
                // single value therefore serves whichever fragment was chosen.
                DbHelper.AddParameter("@date", DateTime.Now, db, dbCmd);
            }

            // The tenant list always goes into the IN clause. When it is null or empty,
            // GetInClause emits a single quoted empty literal and no tenant parameters are bound.
            string[] tenantIds = ToStringArray(condition.TenantIds);
            // The same tenantIds array is passed to GetInClause when the query string is formatted
            // below, so every @tenantIdN name written there has a value bound here.
            AddInParameters("@tenantId", tenantIds, db, dbCmd);

            // For each requested tenant, the inner subquery picks the code of that tenant's active
            // (status 1) license with the latest ValidityStart. FOR XML PATH('') with TYPE and
            // .value('.', 'uniqueidentifier') turn that single-row result into a scalar per
            // grouped tenant. The interval filter in {1} is applied afterwards, to that one
            // license only. A tenant whose newest license fails the filter is therefore left out;
            // an older license is never used in its place.
            string query = string.Format(CultureInfo.InvariantCulture, @"SELECT TL.TenantLicense_Code, TL.TenantLicense_TenantID,TL.TenantLicense_LicensePackageId,
TL.TenantLicense_PricePlanId, TL.TenantLicense_TrialEndDate,
TL.TenantLicense_NumberOfUser,TL.TenantLicense_ValidityEnd,TL.TenantLicense_ValidityStart
,LP.LicensePackage_Name
FROM TenantLicense AS TL 
INNER JOIN LicensePackage AS LP ON LP.LicensePackage_ID = TL.TenantLicense_LicensePackageId
WHERE TL.TenantLicense_Code IN (SELECT b.LicenseId FROM
(
	SELECT a.TenantLicense_TenantID, 
		(
			SELECT TOP 1 T.TenantLicense_Code FROM TenantLicense T
			WHERE a.TenantLicense_TenantID = T.TenantLicense_TenantID AND T.TenantLicense_Status = 1 
			ORDER BY T.TenantLicense_ValidityStart DESC
			for xml path(''), type
		).value('.', 'uniqueidentifier') as LicenseId
	FROM TenantLicense a
	WHERE a.TenantLicense_Status = 1 AND a.TenantLicense_TenantID IN ({0})
	GROUP BY a.TenantLicense_TenantID
) as b
) {1}", GetInClause("@tenantId", tenantIds), whereClauseForLicenseInterval.ToString());

            // Assigned last because the status and filter fragments and the tenant IN list had to
            // exist before the text could be formatted.
            dbCmd.CommandText = query;

            // The reader is disposed by the using block even if Guid.Parse throws for a row.
            using (IDataReader tenantLicensesReader = db.ExecuteReader(dbCmd))
            {
                // Every returned row is mapped before the duplicate test, so a second row for a
                // tenant costs a mapping but is then dropped.
                while (tenantLicensesReader.Read())
                {
                    TenantLicense tenantLicense = GetTenantLicenseFromReader(tenantLicensesReader);
                    // Guid.Parse throws if the stored tenant id is not a GUID. The ContainsKey
                    // guard keeps the first row read for each tenant.
                    Guid tenantId = Guid.Parse(tenantLicense.TenantId);
                    // Keeps the first row read for a tenant and ignores later ones, instead of
                    // letting Add throw on a duplicate key.
                    if (!dictionary.ContainsKey(tenantId))
                    {
                        dictionary.Add(tenantId, tenantLicense);
                    }
                }
            }

            // Holds at most one license per tenant, for tenants whose picked license passed every
            // filter.
            return dictionary;
        }

        /// <summary>
        /// To Get the License Usage for the given tenantId.
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="filterActive"></param>
        /// <returns></returns>
        public static List<LicenseUsage> GetLicenseUsageForTenant(string tenantId, bool filterActive)
        {
            // Joins each LicenseUsage row to its Usage row on the usage code to pick up the usage
            // name and module code; usage rows whose code has no Usage row are dropped by the
            // inner join.
            string query = "Select LU.*,U.Usage_Name,Usage_ModuleCode from LicenseUsage as LU " +
                " inner join Usage as U on Usage_Code=LicenseUsage_UsageCode ";
            // With filterActive only status-1 usage rows are returned; without it every joined row
            // is returned, whatever its status.
            if (filterActive)
            {
                query += " where  LU.LicenseUsage_Status = 1 ";
            }
            // The method is static, so it needs no LicenseDAL instance; it still builds its own
            // database object from the shared connection-string name.
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            // The reader is disposed when the return inside the block leaves it, and also if a
            // conversion throws for a row.
            using (IDataReader licenseUsageReader = db.ExecuteReader(dbCmd))
            {
                // The list is created inside the using block and returned from it; it is empty,
                // not null, when no rows match.
                List<LicenseUsage> licenseUsages = new List<LicenseUsage>();
                LicenseUsage licenseUsage = null;
                // One LicenseUsage object is built per row, in reader order.
                while (licenseUsageReader.Read())
                {
                    // The code columns are copied with ToString, so a NULL code arrives as an
                    // empty string rather than null.
                    licenseUsage = new LicenseUsage
                    {
                        LicenseUsageCode = licenseUsageReader["LicenseUsage_ID"].ToString(),
                        UsageName = licenseUsageReader["Usage_Name"].ToString(),
                        ModuleCode = licenseUsageReader["Usage_ModuleCode"].ToString(),
                        TenantLicenseCode = licenseUsageReader["LicenseUsage_TenantLicenseCode"].ToString(),
                        UsageCode = licenseUsageReader["LicenseUsage_UsageCode"].ToString()
                    };
                    // The emptiness test on the string form acts as the NULL check: DBNull prints
                    // empty and skips the conversion. The invariant culture only matters if the
                    // driver returns the value as text.
                    if (!string.IsNullOrEmpty(licenseUsageReader["LicenseUsage_MinCap"].ToString()))
                        licenseUsage.MinimumCapacity = Convert.ToDouble(
                            licenseUsageReader["LicenseUsage_MinCap"],
                            CultureInfo.InvariantCulture);
                    if (!string.IsNullOrEmpty(licenseUsageReader["LicenseUsage_MaxCap"].ToString()))
                        licenseUsage.MaximumCapacity = Convert.ToDouble(
                            licenseUsageReader["LicenseUsage_MaxCap"],
                            CultureInfo.InvariantCulture);
                    // A NULL purchased count leaves NumberPurchased unset; any stored number is
                    // converted with Convert.ToInt32.
                    if (!string.IsNullOrEmpty(licenseUsageReader["LicenseUsage_NumberPurchased"].ToString()))
                        licenseUsage.NumberPurchased = Convert.ToInt32(
                            licenseUsageReader["LicenseUsage_NumberPurchased"],
                            CultureInfo.InvariantCulture);
                    // Copied as text, so a NULL payment type becomes the empty string here,
                    // although InsertLicenseUsage writes an empty one as NULL.
                    licenseUsage.PaymentTypeCode = licenseUsageReader["LicenseUsage_PaymentTypeCode"].ToString();
                    // A NULL over-usage flag leaves AllowOverUsage unset, so unset and false stay
                    // distinguishable.
                    if (!string.IsNullOrEmpty(licenseUsageReader["LicenseUsage_AllowOverUsage"].ToString()))
                        licenseUsage.AllowOverUsage = Convert.ToBoolean(
                            licenseUsageReader["LicenseUsage_AllowOverUsage"],
                            CultureInfo.InvariantCulture);
                    // CreatedBy is copied as text; a NULL becomes an empty string.
                    licenseUsage.CreatedBy = licenseUsageReader["LicenseUsage_CreatedBy"].ToString();
                    // CreatedOn is converted without a DBNull check, so a NULL CreatedOn throws.
                    // UpdatedOn below is guarded and stays unset when NULL.
                    licenseUsage.CreatedOn = Convert.ToDateTime(licenseUsageReader["LicenseUsage_CreatedOn"]);
                    licenseUsage.UpdatedBy = licenseUsageReader["LicenseUsage_UpdatedBy"].ToString();
                    // UpdatedOn is set only when the column is not NULL, so rows never updated
                    // keep the property's default.
                    if (!string.IsNullOrEmpty(licenseUsageReader["LicenseUsage_UpdatedOn"].ToString()))
                        licenseUsage.UpdatedOn = Convert.ToDateTime(licenseUsageReader["LicenseUsage_UpdatedOn"]);
                    // Convert.ToBoolean accepts a bit column. A NULL status throws here.
                    licenseUsage.Status = Convert.ToBoolean(licenseUsageReader["LicenseUsage_Status"],
                        CultureInfo.InvariantCulture);
                    // Added after every optional field has been settled for the row.
                    licenseUsages.Add(licenseUsage);
                }

                // Returned from inside the using block; the reader is closed on the way out.
                return licenseUsages;
            }
        }

        /// <summary>
        /// get a list of tenants who uses the corresponding licensepackage.
        /// </summary>
        /// <param name="packageId"></param>
        /// <returns></returns>
        public List<TenantLicense> GetTenantLicenseByPackageId(string packageId)
        {
            // Empty list, not null, when no status-1 license uses the package.
            List<TenantLicense> tenantLicense = new List<TenantLicense>();
            // SELECT * over the join returns both tables' columns; GetTenantLicenseFromReader
            // picks only the ones it names, including LicensePackage_Name from the package side.
            string query = "SELECT * FROM TenantLicense AS TL";
            query += " INNER JOIN LicensePackage AS LP";
            query += " ON LP.LicensePackage_ID = TL.TenantLicense_LicensePackageId";
            // Only status is filtered, not dates, so expired, current and future licenses of the
            // package are all listed.
            query += " WHERE TL.TenantLicense_Status = 1 AND TL.TenantLicense_LicensePackageId = @licensePackageId";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            // Built by hand rather than with DbHelper.AddParameter; the raw packageId string is
            // the bound value.
            DbParameter dbparam = db.DbProviderFactory.CreateParameter();
            dbparam.ParameterName = "@licensePackageId";
            dbparam.Value = packageId;
            dbCmd.Parameters.Add(dbparam);
            using (IDataReader tenantLicenseReader = db.ExecuteReader(dbCmd))
            {
                // Every matching row is mapped, in whatever order the database returns them, since
                // the query has no ORDER BY.
                while (tenantLicenseReader.Read())
                {
                    TenantLicense currentTenantLicense = GetTenantLicenseFromReader(tenantLicenseReader);
                    tenantLicense.Add(currentTenantLicense);
                }
            }

            // One entry per status-1 license of the package.
            return tenantLicense;
        }

        /// <summary>
        /// To Insert the License Purchased Module
        /// </summary>
        /// <param name="moduleLicense"></param>
        /// <returns></returns>
        public string InsertModuleLicense(LicenseModule moduleLicense)
        {
            // Guard.NullOrEmpty checks the tenant license code and, on the next line, the
            // purchased module code; both report the parameter name "moduleLicense" on failure.
            Guard.NullOrEmpty("moduleLicense", moduleLicense.TenantLicenseCode, true);
            Guard.NullOrEmpty("moduleLicense", moduleLicense.PurchasedModuleCode, true);
            // The check rejects 0 and negative counts. The null test further down shows
            // NumberOfUsers is nullable: a null value makes <= 0 false under C#'s lifted
            // comparison, so it passes here and is stored as NULL.
            if (moduleLicense.NumberOfUsers <= 0)
                throw new ArgumentException("Number of Users is less than zero.", "moduleLicense");
            // An unset ValidityStart is detected as DateTime.MinValue; any other date, past or
            // future, is accepted.
            if (moduleLicense.ValidityStart.Equals(DateTime.MinValue))
                throw new ArgumentException("ValidityStartDate is null or Empty", "moduleLicense");

            // The statement is one INSERT ... OUTPUT ... VALUES command; the OUTPUT clause sits
            // between the column list and VALUES, as SQL Server expects.
            var query = new StringBuilder();
            // OUTPUT Inserted.LicenseModule_ID returns the new id as a one-row result set. The id
            // is read from the reader, not from the output parameter added below.
            query.Append("Insert into LicenseModule (LicenseModule_PurchasedModuleCode,LicenseModule_NumberOfUsers,LicenseModule_TenantLicenseCode,LicenseModule_ValidityStart,LicenseModule_ValidityEnd,LicenseModule_CreatedBy,LicenseModule_CreatedOn,LicenseModule_Status) OUTPUT Inserted.LicenseModule_ID ");
            // The eight placeholders map to the eight columns above in the same order.
            query.Append("values(@moduleId,@numberOfUser,@tenantLicenseId,@validityStartDate,@validityEndDate,@createdBy,@createdOn,@status);");
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query.ToString();
            dbCmd.CommandType = CommandType.Text;

            //Add parameter
            DbParameter dbParam = db.DbProviderFactory.CreateParameter();
            // @moduleId carries PurchasedModuleCode into LicenseModule_PurchasedModuleCode.
            dbParam.ParameterName = "@moduleId";
            dbParam.Value = moduleLicense.PurchasedModuleCode;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@numberOfUser";
            // After the check above, NumberOfUsers is either null, stored as NULL, or a positive
            // count. The object cast lets both branches of the conditional share one type.
            dbParam.Value = moduleLicense.NumberOfUsers == null ? DBNull.Value : (object)moduleLicense.NumberOfUsers;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@tenantLicenseId";
            // Links the module row to its tenant license; the guard above has already refused an
            // empty code.
            dbParam.Value = moduleLicense.TenantLicenseCode;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@validityStartDate";
            // The start date is stored exactly as given, time of day included.
            dbParam.Value = moduleLicense.ValidityStart;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@validityEndDate";
            // Equals(null) is true only when the nullable date has no value; in that case NULL is
            // stored.
            if (moduleLicense.ValidityEnd.Equals(null))
            {
                dbParam.Value = DBNull.Value;
            }
            else
            {
                // The nullable date is stored with its time of day; no truncation to the date is
                // applied.
                dbParam.Value = moduleLicense.ValidityEnd;
            }

            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@createdBy";
            // CreatedBy comes from the ambient UserIdentity, not from moduleLicense, so the
            // calling context decides the audit value.
            dbParam.Value = UserIdentity.UserId;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@createdOn";
            // CreatedOn is the application server's local time.
            dbParam.Value = DateTime.Now;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@status";
            // Every new module license is stored with status true.
            dbParam.Value = true;
            dbCmd.Parameters.Add(dbParam);

            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "LicenseModule_ID";
            dbParam.Direction = ParameterDirection.Output;
            dbParam.DbType = DbType.Guid;
            dbCmd.Parameters.Add(dbParam);

            // ExecuteReader is used rather than ExecuteNonQuery because the OUTPUT clause returns
            // the new id as a result set.
            using (IDataReader module = db.ExecuteReader(dbCmd))
            {
                // Returns the empty string when the insert produced no row.
                return !module.Read() ? string.Empty : module.GetGuid(0).ToString();
            }
        }

        /// <summary>
        /// To Insert the License Usage
        /// </summary>
        /// <param name="licenseUsage"></param>
        /// <returns></returns>
        public string InsertLicenseUsage(LicenseUsage licenseUsage)
        {
            // No argument checks run here: empty codes and negative capacities are passed to the
            // database unchanged.
            var query = new StringBuilder();
            // OUTPUT Inserted.LicenseUsage_ID returns the new id as a one-row result set, read
            // back at the end of the method.
            query.Append("Insert into LicenseUsage (LicenseUsage_TenantLicenseCode,LicenseUsage_UsageCode,LicenseUsage_MinCap,LicenseUsage_MaxCap,LicenseUsage_NumberPurchased,LicenseUsage_PaymentTypeCode,LicenseUsage_AllowOverUsage,LicenseUsage_CreatedBy,LicenseUsage_CreatedOn,LicenseUsage_Status) OUTPUT Inserted.LicenseUsage_ID ");
            // Ten placeholders, one per column above, in the same order; parameters below must use
            // exactly these names.
            query.Append("values(@tenantLicenseId,@usageCode,@minimumcapacity,@maximuncapacity,@numberpurchased,@paymentType,@allowoverUsage,@createdBy,@createdOn,@status);");
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query.ToString();
            dbCmd.CommandType = CommandType.Text;

            //Add parameter
            DbParameter dbParam = db.DbProviderFactory.CreateParameter(); dbParam.ParameterName = "@tenantLicenseId";
            // Links the usage row to its tenant license; an empty code is sent as it is.
            dbParam.Value = licenseUsage.TenantLicenseCode;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@usageCode";
            // The usage code is stored unchanged and later joined to Usage by
            // GetLicenseUsageForTenant, which drops rows whose code has no Usage row.
            dbParam.Value = licenseUsage.UsageCode;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@minimumcapacity";
            // As with the module license end date, a nullable without a value is stored as NULL. A
            // capacity of 0 is a real value and is stored as 0, not NULL.
            if (licenseUsage.MinimumCapacity.Equals(null))
            {
                dbParam.Value = DBNull.Value;
            }
            else
            {
                dbParam.Value = licenseUsage.MinimumCapacity;
            }

            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@maximuncapacity";
            // Same rule for the maximum: only a missing value becomes NULL.
            if (licenseUsage.MaximumCapacity.Equals(null))
            {
                dbParam.Value = DBNull.Value;
            }
            else
            {
                dbParam.Value = licenseUsage.MaximumCapacity;
            }

            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@numberpurchased";
            // Checks whether the value is empty through its string form. A nullable with no value
            // prints as the empty string and is stored as NULL.
            if (string.IsNullOrEmpty(licenseUsage.NumberPurchased.ToString()))
            {
                // Stored as NULL, which GetLicenseUsageForTenant reads back as an unset
                // NumberPurchased.
                dbParam.Value = DBNull.Value;
            }
            else
            {
                dbParam.Value = licenseUsage.NumberPurchased;
            }

            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@paymentType";
            // An empty payment type is stored as NULL, not as an empty string.
            if (string.IsNullOrEmpty(licenseUsage.PaymentTypeCode))
            {
                // The empty string and null are both written as NULL, so they cannot be told apart
                // after a round trip.
                dbParam.Value = DBNull.Value;
            }
            else
            {
                dbParam.Value = licenseUsage.PaymentTypeCode;
            }

            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@allowoverUsage";
            // A bool? with a value prints "True" or "False" and is stored; only a missing value
            // prints empty and becomes NULL. A stored false therefore stays distinct from NULL.
            if (string.IsNullOrEmpty(licenseUsage.AllowOverUsage.ToString()))
            {
                dbParam.Value = DBNull.Value;
            }
            else
            {
                dbParam.Value = licenseUsage.AllowOverUsage;
            }

            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@createdBy";
            // Audit user from the ambient UserIdentity.
            dbParam.Value = UserIdentity.UserId;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@createdOn";
            // Application server clock, time of day included.
            dbParam.Value = DateTime.Now;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@status";
            dbParam.Value = true;
            dbCmd.Parameters.Add(dbParam);

            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "LicenseUsage_ID";
            dbParam.Direction = ParameterDirection.Output;
            dbParam.DbType = DbType.Guid;
            dbCmd.Parameters.Add(dbParam);

            // The reader is disposed whether or not a row came back.
            using (IDataReader licenseUsageReader = db.ExecuteReader(dbCmd))
            {
                // Returns the new LicenseUsage_ID as a string, or the empty string when the insert
                // produced no row.
                return !licenseUsageReader.Read() ? string.Empty : licenseUsageReader.GetGuid(0).ToString();
            }
        }

        /// <summary>
        /// To Insert the Tenant License
        /// </summary>
        /// <param name="tenantLicense"></param>
        /// <returns></returns>
        public string InsertTenantLicense(TenantLicense tenantLicense)
        {
            // The tenant license is stored through OUTPUT like the other inserts, and its new
            // TenantLicense_Code is returned.
            var query = new StringBuilder();
            // Ten columns; TenantLicense_CreatedOn and TenantLicense_Status take literal values in
            // VALUES rather than parameters.
            query.Append("insert into TenantLicense(TenantLicense_LicensePackageId,TenantLicense_NumberOfUser,TenantLicense_TenantID,TenantLicense_ValidityStart,TenantLicense_ValidityEnd,TenantLicense_CreatedOn,TenantLicense_CreatedBy,TenantLicense_Status,TenantLicense_PricePlanId,TenantLicense_TrialEndDate) OUTPUT Inserted.TenantLicense_Code ");
            // Status is hard-coded to 1 and CreatedOn uses the database clock (GETDATE()). The
            // module, feature and usage inserts use the application clock instead.
            query.Append("values(@licensepackageId,@numberOfUser,@tenantID,@validityStartDate,@validityEndDate,GETDATE(),@createdBy,1,@pricePlanId,@trialEndDate);");
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query.ToString();
            dbCmd.CommandType = CommandType.Text;
            // PackageId is bound without a check. The read methods join on it, so a license whose
            // package row does not exist cannot be read back by GetTenantLicense,
            // GetTenantLicenseHistory or SearchTenantLicenses.
            DbHelper.AddParameter("@licensepackageId", tenantLicense.PackageId, db, dbCmd);
            // TenantId is stored as given; SearchTenantLicenses later parses it with Guid.Parse.
            DbHelper.AddParameter("@tenantID", tenantLicense.TenantId, db, dbCmd);
            DbHelper.AddParameter("@validityStartDate", tenantLicense.ValidityStart, db, dbCmd);
            // A missing ValidityEnd is what the read queries treat as an open-ended license,
            // matched by the IS NULL branch of their date window.
            DbHelper.AddNullableParameter("@validityEndDate", tenantLicense.ValidityEnd, db, dbCmd);
            DbHelper.AddNullableParameter("@trialEndDate", tenantLicense.TrialEndDate, db, dbCmd);
            // A missing user count is stored through the nullable helper and read back with
            // DbHelper.ToNullableInt.
            DbHelper.AddNullableParameter("@numberOfUser", tenantLicense.NumberOfUsers, db, dbCmd);
            // Audit user from the ambient UserIdentity.
            DbHelper.AddParameter("@createdBy", UserIdentity.UserId, db, dbCmd);
            // The trailing true is passed through to AddNullableStringParameter unchanged.
            DbHelper.AddNullableStringParameter("@pricePlanId", tenantLicense.PricePlanId, db, dbCmd, true);

            // Returns the new TenantLicense_Code as a GUID string, or the empty string when no row
            // came back.
            using (IDataReader reader = db.ExecuteReader(dbCmd))
            {
                return !reader.Read() ? string.Empty : reader.GetGuid(0).ToString();
            }
        }

        /// <summary>
        /// Every column is overwritten, and status is always reset to active. Returns the license
        /// code only when exactly one row changed; otherwise returns the empty string.
        /// </summary>
        public string UpdateTenantLicense(TenantLicense tenantLicense)
        {
            // The row is found by TenantLicense_Code alone, and TenantLicense_TenantID is in the
            // SET list, so an update can also move a license to another tenant. UpdatedOn uses the
            // database clock.
            var query = "UPDATE TenantLicense SET TenantLicense_TenantID = @tenantID,TenantLicense_ValidityStart = @validityStartDate,TenantLicense_ValidityEnd = @validityEndDate,TenantLicense_NumberOfUser = @numberOfUser,TenantLicense_LicensePackageId = @licensepackageId,TenantLicense_UpdatedOn = GETDATE() ,TenantLicense_UpdatedBy = @updatedBy,TenantLicense_Status =@status,TenantLicense_PricePlanId=@pricePlanId,TenantLicense_TrialEndDate=@trialEndDate WHERE TenantLicense_Code = @tenantLicenseCode";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;

            //Add params
            DbHelper.AddParameter("@tenantLicenseCode", tenantLicense.TenantLicenseCode, db, dbCmd);
            // Every column is bound from tenantLicense; a field the caller leaves unset overwrites
            // the stored value rather than keeping it.
            DbHelper.AddParameter("@licensepackageId", tenantLicense.PackageId, db, dbCmd);
            DbHelper.AddParameter("@tenantID", tenantLicense.TenantId, db, dbCmd);
            DbHelper.AddParameter("@validityStartDate", tenantLicense.ValidityStart, db, dbCmd);
            DbHelper.AddNullableParameter("@validityEndDate", tenantLicense.ValidityEnd, db, dbCmd);
            DbHelper.AddNullableParameter("@trialEndDate", tenantLicense.TrialEndDate, db, dbCmd);
            DbHelper.AddNullableParameter("@numberOfUser", tenantLicense.NumberOfUsers, db, dbCmd);
            DbHelper.AddParameter("@updatedBy", UserIdentity.UserId, db, dbCmd);
            // Because status is rewritten to true, this method cannot deactivate a license; a
            // license with another status is reactivated by any update.
            DbHelper.AddParameter("@status", true, db, dbCmd);
            // The trailing true is passed to AddNullableStringParameter unchanged, as in
            // InsertTenantLicense.
            DbHelper.AddNullableStringParameter("@pricePlanId", tenantLicense.PricePlanId, db, dbCmd, true);
            // Zero rows, meaning an unknown code, and more than one row are both reported as the
            // empty string.
            return db.ExecuteNonQuery(dbCmd) == 1 ? tenantLicense.TenantLicenseCode : string.Empty;
        }

        /// <summary>
        /// To Insert the License Feature
        /// </summary>
        /// <param name="licenseFeature"></param>
        /// <returns></returns>
        public string InsertLicenseFeature(LicenseFeature licenseFeature)
        {
            // Both the tenant license code and the feature code must be non-empty before the
            // insert.
            NorbeVex.Library.Guard.NullOrEmpty("licenseFeature", licenseFeature.TenantLicenseCode, true);
            // Both guards run before any SQL is built, so a rejected feature never reaches the
            // database.
            NorbeVex.Library.Guard.NullOrEmpty("licenseFeature", licenseFeature.FeatureCode, true);
            // The row id comes back through OUTPUT Inserted.LicenseFeature_ID. Unlike
            // InsertModuleLicense, the start date has no DateTime.MinValue check.
            string query = "Insert into LicenseFeature (LicenseFeature_TenantLicenseCode,LicenseFeature_PurchasedFeatureCode,LicenseFeature_ValidityStartDate,LicenseFeature_ValidityEndDate,LicenseFeature_CreatedBy,LicenseFeature_CreatedOn,LicenseFeature_Status) OUTPUT Inserted.LicenseFeature_ID " +
                " values (@tenantLicenseCode,@featureCode,@validityStartdate,@ValidityEndDate,@createdBy,@createdOn,@status)";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            // The SQL text is a single INSERT statement with seven placeholders.
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            //Add parameter
            DbParameter dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@tenantLicenseCode";
            // Links the feature row to its tenant license.
            dbParam.Value = licenseFeature.TenantLicenseCode;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@featureCode";
            dbParam.Value = licenseFeature.FeatureCode;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@validityStartdate";
            // The start date is stored exactly as given, with no validation.
            dbParam.Value = licenseFeature.ValidityStartDate;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@ValidityEndDate";
            // A missing end date is stored as NULL, leaving the feature open-ended.
            if (licenseFeature.ValidityEndDate.Equals(null))
            {
                dbParam.Value = DBNull.Value;
            }
            else
            {
                dbParam.Value = licenseFeature.ValidityEndDate;
            }

            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@createdBy";
            // Audit user from the ambient UserIdentity.
            dbParam.Value = UserIdentity.UserId;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@createdOn";
            // Application server clock.
            dbParam.Value = DateTime.Now;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@status";
            dbParam.Value = true;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "LicenseFeature_ID";
            dbParam.Direction = ParameterDirection.Output;
            dbParam.DbType = DbType.Guid;
            dbCmd.Parameters.Add(dbParam);
            // ExecuteReader is needed to read the OUTPUT row.
            using (IDataReader feature = db.ExecuteReader(dbCmd))
            {
                // Returns the new LicenseFeature_ID as a string, or empty when the insert returned
                // no row.
                return !feature.Read() ? string.Empty : feature.GetGuid(0).ToString();
            }
        }

        /// <summary>
        /// To Get the License Package
        /// </summary>
        /// <param name="packageId"></param>
        /// <returns></returns>
        public LicensePackage GetLicensePackage(string packageId)
        {
            // Returns null when the package is missing or inactive.
            string query = "select * from LicensePackage where LicensePackage_Status = 1 and LicensePackage_ID = @packageId";
            // Fresh database object per call.
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            DbHelper.AddParameter("@packageId", packageId, db, dbCmd);
            // Disposed on both paths, including the early return from inside the block.
            using (IDataReader licensePackageReader = db.ExecuteReader(dbCmd))
            {
                // LicensePackage_ID is compared by equality, so the first matching row is the one
                // mapped and returned.
                if (licensePackageReader.Read())
                {
                    // Returning inside the using block still disposes the reader.
                    return GetLicensePackageFromReader(licensePackageReader);

                }

            }

            // Reached only when no active package row matched.
            return null;
        }

        /// <summary>
        /// To Get All License Package
        /// </summary>
        /// <param name="packageId"></param>
        /// <returns></returns>
        public List<LicensePackage> GetAllPackages(string packageId, string tenantId)
        {
            // Empty list, not null, when the tenant has no other active package.
            List<LicensePackage> licensePackage = new List<LicensePackage>();
            // Returns the tenant's active packages sorted by name, excluding packageId.
            string query = "select * from LicensePackage where LicensePackage_Status = 1 and LicensePackage_ID != @packageId and LicensePackage_TenantId = @tenantId order by LicensePackage_Name";
            // Fresh database object per call.
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            // The excluded id is bound as given; an id that matches no package excludes nothing,
            // so all of the tenant's active packages are returned.
            DbHelper.AddParameter("@packageId", packageId, db, dbCmd);
            // Packages belonging to other tenants are never returned.
            DbHelper.AddParameter("@tenantId", tenantId, db, dbCmd);
            using (IDataReader licensePackageReader = db.ExecuteReader(dbCmd))
            {

                // Rows arrive sorted by name and are added in that order.
                while (licensePackageReader.Read())
                {
                    LicensePackage currentLicensePackage = GetLicensePackageFromReader(licensePackageReader);
                    licensePackage.Add(currentLicensePackage);
                }
            }

            // The list keeps the name order from the query.
            return licensePackage;
        }

        /// <summary>
        /// To Get All License Package details
        /// </summary>
        /// <param name="unrestrictedPackageId"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public Dictionary<string, PackageDetails> GetAllPackageDetails(string unrestrictedPackageId, string tenantId)
        {
            // Includes inactive packages and inactive child rows.
            return GetAllLicensePackageDetails(false/*filterActive*/, unrestrictedPackageId, tenantId);
        }
        /// <summary>
        /// To Get All License Package details
        /// </summary>
        /// <param name="unrestrictedPackageId"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public Dictionary<string, PackageDetails> GetPackageDetails(string unrestrictedPackageId, string tenantId)
        {
            // Restricted to active packages and active child rows.
            return GetAllLicensePackageDetails(true /*filterActive*/, unrestrictedPackageId, tenantId);
        }

        /// <summary>
        /// To Get PackageIds
        /// </summary>
        /// <param name="filterActive"></param>
        /// <param name="skipLicensePackageId"></param>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public string[] GetPackageIds(bool filterActive, string skipLicensePackageId, string tenantId)
        {
            // Excludes skipLicensePackageId. Inactive packages are included unless filterActive is
            // true.
            List<string> packageIds = new List<string>();
            // The same tenant and exclusion filter as GetAllLicensePackageDetails, but only the id
            // column is read.
            string query = "SELECT LicensePackage_ID FROM LicensePackage where LicensePackage_ID != @packageId and LicensePackage_TenantId = @tenantId";
            // Status is filtered only on request; with filterActive false, soft-deleted packages
            // are included.
            if (filterActive)
            {
                query += " and LicensePackage_Status = 1 ";
            }
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            // Excluded id bound as given; an unknown id excludes nothing.
            DbHelper.AddParameter("@packageId", skipLicensePackageId, db, dbCmd);
            DbHelper.AddParameter("@tenantId", tenantId, db, dbCmd);
            using (IDataReader licensePackageReader = db.ExecuteReader(dbCmd))
            {
                while (licensePackageReader.Read())
                {

                    // The id is read by ordinal 0, the only selected column, and turned into a
                    // string with ToString.
                    packageIds.Add(licensePackageReader[0].ToString());

                }
            }

            // Empty array, not null, when nothing matches. No ORDER BY is used, so the order is
            // whatever the database returns.
            return packageIds.ToArray();

        }


        /// <summary>
        /// To Get Package details by PackageId
        /// </summary>
        /// <param name="packageId"></param>
        /// <returns></returns>
        public PackageDetails GetPackageDetailsByPackageId(string packageId)
        {
            // The fixed unrestricted id is never looked up in the database. Its details are built
            // in memory from configuration.
            if (packageId == UnRestrictedPackageId)
            {
                // A freshly built package is returned on each call, so a caller can change it
                // without affecting later calls.
                return GetUnRestrictedPackage();
            }
            else
            {
                // Stays null unless a package row is read.
                PackageDetails packageDetails = null;
                // No status filter: an inactive package is still returned, while its child rows
                // below are limited to active ones.
                string query = "select * from LicensePackage where LicensePackage_ID = @packageId";
                // Fresh database object for the package row; the four child loaders below create
                // their own.
                NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                dbCmd.CommandType = CommandType.Text;
                dbCmd.CommandText = query;
                DbHelper.AddParameter("@packageId", packageId, db, dbCmd);
                using (IDataReader packageIdReader = db.ExecuteReader(dbCmd))
                {
                    // Only the first matching row is mapped.
                    if (packageIdReader.Read())
                    {
                        // Maps only the package's own columns; the child dictionaries are attached
                        // further down.
                        packageDetails = GetPackageDetailsFromReader(packageIdReader);

                    }

                }

                // Null for an unknown id; the four child queries run only for a package row that
                // exists.
                if (packageDetails == null)
                {
                    return null;

                }
                // The final false asks for possessed rows. GetAssignablePackageDetailsByPackageId
                // passes true and gets assignable rows.
                Dictionary<string, Dictionary<string, PackageService>> servicePackageDictionary = GetServiceDetailsByPackageIds(packageId, true /*filterActive*/, false);

                // Modules, features and usages are loaded the same way as services: one query
                // each, restricted to this package and to active rows.
                Dictionary<string, Dictionary<string, PackageModule>> modulePackageDictionary = GetModuleDetailsByPackageIds(packageId, true /*filterActive*/, false);
                Dictionary<string, Dictionary<string, PackageFeature>> featurePackageDictionary = GetFeatureDetailsByPackageIds(packageId, true /*filterActive*/, false);
                Dictionary<string, Dictionary<string, PackageUsage>> usagePackageDictionary = GetUsageDetailsByPackageIds(packageId, true /*filterActive*/, false);

                // Attaches the child dictionaries to packageDetails in place; the same object is
                // then returned.
                AssignPackageDetails(packageDetails, servicePackageDictionary, modulePackageDictionary, featurePackageDictionary, usagePackageDictionary, packageId);
                return packageDetails;
            }
        }



        /// <summary>
        /// To Get Package Details by packageId
        /// </summary>
        /// <param name="packageId"></param>
        /// <returns></returns>
        public PackageDetails GetAssignablePackageDetailsByPackageId(string packageId)
        {
            // The unrestricted package marks every entry both possessed and assignable, so the
            // same in-memory package serves this view and the possessed one.
            if (packageId == UnRestrictedPackageId)
            {
                // Built from configuration, not from the database, with fresh ids on every call.
                return GetUnRestrictedPackage();
            }
            else
            {

                PackageDetails packageDetails = null;
                // No status filter on the package row, same as GetPackageDetailsByPackageId, so an
                // inactive package is still returned.
                string query = "select * from LicensePackage where LicensePackage_ID = @packageId";
                NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                dbCmd.CommandType = CommandType.Text;
                dbCmd.CommandText = query;
                DbHelper.AddParameter("@packageId", packageId, db, dbCmd);
                using (IDataReader packageIdReader = db.ExecuteReader(dbCmd))
                {
                    if (packageIdReader.Read())
                    {
                        packageDetails = GetPackageDetailsFromReader(packageIdReader);

                    }

                }

                // Null for an unknown id; the child queries are skipped.
                if (packageDetails == null)
                {
                    return null;

                }
                // The final true returns only rows marked assignable, not the possessed ones.
                Dictionary<string, Dictionary<string, PackageService>> servicePackageDictionary = GetServiceDetailsByPackageIds(packageId, true /*filterActive*/, true);

                // Assignable, active modules of the package; these are the modules that features
                // and usages are attached to below.
                Dictionary<string, Dictionary<string, PackageModule>> modulePackageDictionary = GetModuleDetailsByPackageIds(packageId, true /*filterActive*/, true);
                Dictionary<string, Dictionary<string, PackageFeature>> featurePackageDictionary = GetFeatureDetailsByPackageIds(packageId, true /*filterActive*/, true);
                Dictionary<string, Dictionary<string, PackageUsage>> usagePackageDictionary = GetUsageDetailsByPackageIds(packageId, true /*filterActive*/, true);

                // Features and usages attach only to modules in the assignable module set; one
                // whose module is not assignable still appears in the flat feature or usage
                // dictionary but under no module.
                AssignPackageDetails(packageDetails, servicePackageDictionary, modulePackageDictionary, featurePackageDictionary, usagePackageDictionary, packageId);
                return packageDetails;
            }
        }

        /// <summary>
        /// The tenant comes from the current UserIdentity. When packageId is given, that package is
        /// excluded, so renaming a package to its own name is not reported as a duplicate. Only
        /// active packages count.
        /// </summary>
        public bool CheckDupliucatePackageName(string packageName, string packageId)
        {
            // Counts the tenant's active packages with exactly this name. The equality follows the
            // database column's collation, so whether letter case matters is decided by the
            // database.
            string query = "select COUNT(LicensePackage_ID) from LicensePackage where LicensePackage_Name =@packageName and LicensePackage_Status = 1 and LicensePackage_TenantId = @tenantId";
            // The exclusion clause and its parameter are added under the same condition, so the
            // SQL never names @packageId without a bound value.
            if (!string.IsNullOrEmpty(packageId))
            {
                query += " and  LicensePackage_ID != @packageId";
            }
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            DbHelper.AddParameter("@packageName", packageName, db, dbCmd);
            // The tenant is read from UserIdentity at call time.
            DbHelper.AddParameter("@tenantId", UserIdentity.TenantID, db, dbCmd);
            if (!string.IsNullOrEmpty(packageId))
            {
                DbHelper.AddParameter("@packageId", packageId, db, dbCmd);
            }
            // ExecuteScalar returns the COUNT; any positive count means the name is taken.
            int value = Convert.ToInt32(db.ExecuteScalar(dbCmd));
            // True when at least one other active package of the tenant already uses the name.
            return value > 0;
        }

        /// <summary>
        /// The same check as above, but for an explicit tenant instead of the current user's.
        /// </summary>
        public bool CheckDupliucatePackageName(string packageName, string packageId, string tenantId)
        {
            // The same SQL as the first overload; only the source of @tenantId differs.
            string query = "select COUNT(LicensePackage_ID) from LicensePackage where LicensePackage_Name =@packageName and LicensePackage_Status = 1 and LicensePackage_TenantId = @tenantId";
            if (!string.IsNullOrEmpty(packageId))
            {
                query += " and  LicensePackage_ID != @packageId";
            }
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            DbHelper.AddParameter("@packageName", packageName, db, dbCmd);
            // Explicit tenant id from the caller instead of UserIdentity.
            DbHelper.AddParameter("@tenantId", tenantId, db, dbCmd);
            if (!string.IsNullOrEmpty(packageId))
            {
                DbHelper.AddParameter("@packageId", packageId, db, dbCmd);
            }
            // The COUNT result, converted to int.
            int value = Convert.ToInt32(db.ExecuteScalar(dbCmd));
            return value > 0;
        }

        #region "  -- services --"

        /// <summary>
        /// Returns all active services
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Model.LicenseManagement.Service> GetAllServices()
        {
            // Keyed by service code.
            Dictionary<string, Model.LicenseManagement.Service> services = new Dictionary<string, Model.LicenseManagement.Service>();
            // Reads the Services table directly, unlike the role and user service lookups, which
            // resolve service codes through the configuration manager.
            string query = "Select * from Services where service_status=1";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            // Disposed on every path, including when a duplicate key makes Add throw.
            using (IDataReader reader = db.ExecuteReader(dbCmd))
            {
                while (reader.Read())
                {
                    // The newly constructed Service is replaced at once by the mapped one; only
                    // the mapped object is kept.
                    Model.LicenseManagement.Service currentService = new Model.LicenseManagement.Service();
                    currentService = GetServiceDetailsFromReader(reader);
                    // Rows with an empty service code never reach the dictionary.
                    if (!string.IsNullOrEmpty(currentService.ServiceCode))
                    {
                        // Keyed by service code. Rows with an empty code are skipped, and a
                        // duplicate code makes Add throw.
                        services.Add(currentService.ServiceCode, currentService);
                    }

                }
            }
            // Empty dictionary, not null, when there are no active services.
            return services;
        }

        /// <summary>
        /// Returns services based on servicecode
        /// </summary>
        /// <param name="serviceId"></param>
        /// <returns></returns>
        public Service GetService(string serviceId)
        {
            // When the service is missing or inactive, a new empty Service is returned rather than
            // null.
            Service service = new Service();
            // Only an active service with exactly this code is found.
            string query = "Select * from Services where service_code = @serviceId and service_status=1";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            // Built by hand; the raw serviceId string is the bound value.
            DbParameter param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@serviceId";
            param.Value = serviceId;
            dbCmd.Parameters.Add(param);

            using (IDataReader reader = db.ExecuteReader(dbCmd))
            {
                // Only the first matching row is mapped.
                if (reader.Read())
                {
                    // Replaces the empty Service created at the start of the method.
                    service = GetServiceDetailsFromReader(reader);
                }
            }

            // Either the mapped service or the empty placeholder created at the start.
            return service;
        }

        /// <summary>
        /// Returns features based on provided serviceIds
        /// </summary>
        /// <param name="serviceIds"></param>
        /// <returns></returns>
        public Dictionary<string, Model.LicenseManagement.Feature> GetFeaturesByServiceIds(string[] serviceIds)
        {
            // Keyed by feature code, across all requested services.
            Dictionary<string, Model.LicenseManagement.Feature> features = new Dictionary<string, Model.LicenseManagement.Feature>();
            // Only features whose service, module and feature are all active are returned.
            string query = "select F.* from Services as S inner join Modules as M" +
                " on S.Service_Code = M.Module_ServiceCode and S.Service_Status =1 and M.Module_Status = 1" +
                " inner join Features as F on M.Module_Code = F.Feature_ModuleCode and F.Feature_Status = 1" +
                " where S.Service_Code in (" + GetInClause("@serviceId", serviceIds) + ")";
            // Fresh database object per call.
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            // Same prefix and array as the GetInClause call in the query, so each @serviceIdN gets
            // a value. A null or empty serviceIds gives the '' literal and no parameters, so the
            // query only matches a service whose code is the empty string.
            AddInParameters("@serviceId", serviceIds, db, dbCmd);
            using (IDataReader reader = db.ExecuteReader(dbCmd))
            {
                Model.LicenseManagement.Feature currentFeature = null;
                while (reader.Read())
                {
                    // Maps the feature columns selected by F.*.
                    currentFeature = GetFeatureDetailsFromReader(reader);
                    // Features with an empty code are skipped.
                    if (!string.IsNullOrEmpty(currentFeature.FeatureCode))
                    {
                        // A feature code appearing twice across the requested services makes Add
                        // throw.
                        features.Add(currentFeature.FeatureCode, currentFeature);
                    }
                }
            }

            // Empty dictionary, not null, when nothing matches.
            return features;
        }

        /// <summary>
        /// Returns module based on serviceIds
        /// </summary>
        /// <param name="serviceIds"></param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, Model.LicenseManagement.Module>> GetModuleByServiceIds(string[] serviceIds)
        {
            // Assigned inside the reader block, so a call that returns normally always returns a
            // dictionary, possibly empty.
            Dictionary<string, Dictionary<string, Model.LicenseManagement.Module>> modules = null;
            // Only active modules of active services are selected, for the listed service codes.
            string query = "select M.* from Services as S"
                + " inner join Modules as M on S.Service_Code = M.Module_ServiceCode and S.Service_Status =1 and M.Module_Status = 1"
                + " where S.Service_Code in (" + GetInClause("@serviceId", serviceIds) + ")";

            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            // Names and values built from the same serviceIds array as the IN clause.
            AddInParameters("@serviceId", serviceIds, db, dbCmd);
            using (IDataReader reader = db.ExecuteReader(dbCmd))
            {
                Model.LicenseManagement.Module currentModule = null;
                // Created after the reader opened; rows are grouped into it below.
                modules = new Dictionary<string, Dictionary<string, Model.LicenseManagement.Module>>();
                while (reader.Read())
                {
                    // The module's service code comes from the nullable reader, so a NULL becomes
                    // null.
                    currentModule = GetModuleDetailsFromReader(reader);
                    // Modules with no service code are skipped, since there is no key to group
                    // them under.
                    if (!string.IsNullOrEmpty(currentModule.ServiceCode))
                    {
                        // The first module of a service creates the inner dictionary.
                        if (!modules.ContainsKey(currentModule.ServiceCode))
                        {
                            modules.Add(currentModule.ServiceCode, new Dictionary<string, Model.LicenseManagement.Module>());
                        }
                        // Grouped by service code, then by module code. A duplicate module code
                        // within one service makes Add throw.
                        modules[currentModule.ServiceCode].Add(currentModule.ModuleCode, currentModule);
                    }

                }
            }
            // Outer key service code, inner key module code.
            return modules;
        }

        /// <summary>
        /// Returns role services based on roleId
        /// </summary>
        /// <param name="roleId"></param>
        /// <returns></returns>

        public Dictionary<string, Model.LicenseManagement.Service> GetServicesByRoleId(string roleId)
        {
            // The empty dictionary created here is replaced by the configuration manager's result.
            Dictionary<string, Model.LicenseManagement.Service> Services = new Dictionary<string, Model.LicenseManagement.Service>();
            // Only active roles with active role-service rows count. The service details come from
            // the configuration manager rather than from this query.
            string query = "Select RS.RoleService_ServiceCode from Roles as R " +
                " inner join RoleService RS on R.Role_ID = RS.RoleService_RoleId " +
                " and R.Role_Status = 1 where RS.RoleService_RoleId=@roleId and RS.RoleService_Status = 1 ";
            // Fresh database object per call.
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbcmd = db.DbProviderFactory.CreateCommand();
            dbcmd.CommandText = query;
            dbcmd.CommandType = CommandType.Text;
            // Role id bound as a parameter.
            DbHelper.AddParameter("@roleId", roleId, db, dbcmd);
            using (IDataReader Servicereader = db.ExecuteReader(dbcmd))
            {
                List<string> serviceCodes = new List<string>();
                // Service codes are collected in reader order; duplicates are not removed before
                // the lookup.
                while (Servicereader.Read())
                {
                    // Each row contributes its service code as text.
                    serviceCodes.Add(Servicereader["RoleService_ServiceCode"].ToString());
                }
                // Unknown codes are resolved, or dropped, by the configuration manager.
                NorbeVex.Configuration.CelloConfigurationManager cmd = new NorbeVex.Configuration.CelloConfigurationManager();
                // The returned dictionary is whatever the configuration manager builds from the
                // collected codes.
                Services = cmd.GetServices(serviceCodes.ToArray());
            }
            // The configuration manager's dictionary, not rows read from the database.
            return Services;
        }


        /// <summary>
        /// Returns role services based on roleId
        /// </summary>
        /// <param name="roleIds"></param>
        /// <returns></returns>
        public Dictionary<string, Model.LicenseManagement.Service> GetServicesByRoleIds(string[] roleIds)
        {
            // Replaced by the configuration manager's result below.
            Dictionary<string, Model.LicenseManagement.Service> Services = new Dictionary<string, Model.LicenseManagement.Service>();
            // The same query as GetServicesByRoleId but for a set of roles through an IN list; a
            // code held by several roles is collected once per holding role.
            string query = "Select RS.RoleService_ServiceCode from Roles as R" +
                " inner join RoleService RS on R.Role_ID = RS.RoleService_RoleId  and R.Role_Status = 1 where RS.RoleService_RoleId in (" + GetInClause("@roleId", roleIds) + ") and RS.RoleService_Status = 1 ";
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbcmd = db.DbProviderFactory.CreateCommand();
            dbcmd.CommandText = query;
            dbcmd.CommandType = CommandType.Text;
            // Names and values from the same roleIds array as the IN clause.
            AddInParameters("@roleId", roleIds, db, dbcmd);
            using (IDataReader Servicereader = db.ExecuteReader(dbcmd))
            {
                List<string> serviceCodes = new List<string>();
                while (Servicereader.Read())
                {
                    serviceCodes.Add(Servicereader["RoleService_ServiceCode"].ToString());
                }
                NorbeVex.Configuration.CelloConfigurationManager cmd = new NorbeVex.Configuration.CelloConfigurationManager();
                // Resolves the codes gathered across all roles in one call.
                Services = cmd.GetServices(serviceCodes.ToArray());
            }
            return Services;
        }

        /// <summary>
        /// update role services
        /// </summary>
        /// <param name="roleId"></param>
        /// <param name="serviceIds"></param>
        public void UpdateRoleServices(string roleId, string[] serviceIds)
        {
            // Drops codes the role already actively holds, so only new links are inserted. For
            // example, requesting A and B when A is already active leaves only B.
            serviceIds = GetValidatedServiceIdByRoleId(roleId, serviceIds);
            string roleServiceId = string.Empty;
            // Each insert runs as its own command with no surrounding transaction, so an exception
            // part-way leaves the earlier inserts in place.
            foreach (string serviceId in serviceIds)
            {
                // Inserts one active RoleService row and returns its new id.
                roleServiceId = InsertRoleService(roleId, serviceId);
                // An empty id ends the loop with an exception; later codes are not inserted.
                if (string.IsNullOrEmpty(roleServiceId))
                    throw new Exception("RoleService is not inserted");
            }
        }

        /// <summary>
        /// To delete the roleservices by roleId and a set of serviceIds
        /// </summary>
        /// <param name="roleId"></param>
        /// <param name="serviceIds"></param>
        public void DeleteRoleServices(string roleId, string[] serviceIds)
        {
            // This is a physical delete. An empty serviceIds array matches through the empty IN
            // literal.
            string query = "Delete from RoleService where RoleService_RoleId=@roleId and RoleService_ServiceCode in (" + GetInClause("@serviceId", serviceIds) + ")";

            // Fresh database object per call.
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbcmd = db.DbProviderFactory.CreateCommand();
            dbcmd.CommandText = query;
            dbcmd.CommandType = CommandType.Text;
            // The delete is limited to this role.
            DbHelper.AddParameter("@roleId", roleId, db, dbcmd);
            // The @serviceIdN names come from the same array passed to GetInClause above.
            AddInParameters("@serviceId", serviceIds, db, dbcmd);
            // The affected row count is not checked, so deleting links that do not exist is not an
            // error.
            db.ExecuteNonQuery(dbcmd);
        }

        /// <summary>
        /// Returns Services based on UserId
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public Dictionary<string, Model.LicenseManagement.Service> GetServicesByUserId(string userId)
        {
            // Both the user and the user-service row must be active.
            Dictionary<string, Model.LicenseManagement.Service> Services = new Dictionary<string, Model.LicenseManagement.Service>();
            // Selects the service codes linked to one user, requiring both the user row and the
            // link to be active.
            string query = "select US.UserService_ServiceCode from UserDetails as UD inner join UserService as US" +
                " on UD.User_UserID = US.UserService_UserId and UD.User_Status = 1  and US.UserService_Status = 1 " +
                " where UD.User_UserID = @userId";
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbcmd = db.DbProviderFactory.CreateCommand();
            dbcmd.CommandText = query;
            dbcmd.CommandType = CommandType.Text;
            // User id bound as a parameter.
            DbHelper.AddParameter("@userId", userId, db, dbcmd);
            using (IDataReader Servicereader = db.ExecuteReader(dbcmd))
            {
                List<string> serviceCodes = new List<string>();
                while (Servicereader.Read())
                {
                    // Each link contributes its service code as text.
                    serviceCodes.Add(Servicereader["UserService_ServiceCode"].ToString());
                }
                NorbeVex.Configuration.CelloConfigurationManager cmd = new NorbeVex.Configuration.CelloConfigurationManager();
                // Resolves the codes into service objects through the configuration manager.
                Services = cmd.GetServices(serviceCodes.ToArray());
            }
            return Services;
        }


        /// <summary>
        /// Returns user services based on userId
        /// </summary>
        /// <param name="userIds"></param>
        /// <returns></returns>
        public Dictionary<string, Model.LicenseManagement.Service> GetServicesByUserIds(string[] userIds)
        {
            // Replaced by the configuration manager's result.
            Dictionary<string, Model.LicenseManagement.Service> Services = new Dictionary<string, Model.LicenseManagement.Service>();
            // Unlike GetServicesByUserId, this query does not filter on UserService_Status.
            string query = "select US.UserService_ServiceCode from UserDetails as UD inner join UserService as US" +
                " on UD.User_UserID = US.UserService_UserId and UD.User_Status = 1  where UD.User_UserID in (" + GetInClause("@userId", userIds) + ")";
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbcmd = db.DbProviderFactory.CreateCommand();
            dbcmd.CommandText = query;
            dbcmd.CommandType = CommandType.Text;
            // Names and values from the same userIds array as the IN clause.
            AddInParameters("@userId", userIds, db, dbcmd);
            using (IDataReader Servicereader = db.ExecuteReader(dbcmd))
            {
                List<string> serviceCodes = new List<string>();
                while (Servicereader.Read())
                {
                    // Codes are collected from every listed user, duplicates included.
                    serviceCodes.Add(Servicereader["UserService_ServiceCode"].ToString());
                }
                NorbeVex.Configuration.CelloConfigurationManager cmd = new NorbeVex.Configuration.CelloConfigurationManager();
                // One configuration lookup for all collected codes.
                Services = cmd.GetServices(serviceCodes.ToArray());
            }
            return Services;
        }

        /// <summary>
        /// update user services
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="serviceIds"></param>
        public void UpdateUserServices(string userId, string[] serviceIds)
        {
            // Same filtering as UpdateRoleServices: codes the user already actively holds are
            // dropped.
            serviceIds = GetValidatedServiceIdByUserId(userId, serviceIds);
            // Each remaining code is inserted with its own command; there is no surrounding
            // transaction.
            foreach (string serviceId in serviceIds)
            {
                // The id returned by InsertUserService is not checked here, unlike
                // UpdateRoleServices.
                InsertUserService(userId, serviceId);
            }
        }

        /// <summary>
        /// To delete the userservices by userId and a set of serviceIds
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="serviceIds"></param>
        public void DeleteUserServices(string userId, string[] serviceIds)
        {
            // Physical delete of the user's links for the listed codes, built the same way as
            // DeleteRoleServices.
            string query = "Delete from UserService where UserService_UserId=@userId and UserService_ServiceCode in (" + GetInClause("@serviceId", serviceIds) + ")";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbcmd = db.DbProviderFactory.CreateCommand();
            dbcmd.CommandText = query;
            dbcmd.CommandType = CommandType.Text;
            // The delete is limited to this user.
            DbHelper.AddParameter("@userId", userId, db, dbcmd);
            AddInParameters("@serviceId", serviceIds, db, dbcmd);
            // Affected row count ignored; missing links are not an error.
            db.ExecuteNonQuery(dbcmd);
        }

        /// <summary>
        /// Returns services based on tenantId
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public Dictionary<string, TenantServiceMapping> GetTenantServicesByTenantId(string tenantId)
        {
            // Delegates with fetchFuture false, so mappings starting after today are excluded.
            return GetTenantServicesByTenantId(tenantId, false);
        }

        /// <summary>
        /// Returns services based on tenantId
        /// </summary>
        /// <param name="tenantId"></param>
        /// <returns></returns>
        public Dictionary<string, TenantServiceMapping> GetTenantServicesByTenantId(string tenantId, bool fetchFuture)
        {
            // Declared outside the try so the finally block can reach it.
            IDataReader reader = null;
            // Keyed by mapping id; empty, not null, when nothing matches.
            Dictionary<string, TenantServiceMapping> tenantServices = new Dictionary<string, TenantServiceMapping>();

            // Uses try/finally instead of a using block to close the reader.
            try
            {
                StringBuilder query = new StringBuilder();
                // Only active mappings of the tenant are selected; the date conditions are
                // appended below.
                query.Append("select TSM.* from TenantServiceMapping as TSM" +
                    " where TSM.TenantServiceMapping_TenantId =@tenantId and TSM.TenantServiceMapping_Status = 1 ");
                // Without fetchFuture a mapping must have started by today; with it, future-dated
                // mappings are returned too.
                if (!fetchFuture)
                {
                    // CONVERT(DATE, GETDATE()) is today's date on the database server, without the
                    // time. For example, a mapping starting tomorrow is excluded here unless
                    // fetchFuture is true; a NULL start date counts as already started.
                    query.Append(" and (TSM.TenantServiceMapping_StartDate is null or TSM.TenantServiceMapping_StartDate <= CONVERT(DATE,GETDATE()))");
                }
                // The end test applies either way: ended mappings are never returned, while one
                // ending today still counts.
                query.Append(" and (TSM.TenantServiceMapping_EndDate is null or TSM.TenantServiceMapping_EndDate >= CONVERT(DATE,GETDATE()))");

                NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = query.ToString();
                dbCmd.CommandType = CommandType.Text;
                DbParameter param = db.DbProviderFactory.CreateParameter();
                param.ParameterName = "@tenantId";
                param.Value = tenantId;
                dbCmd.Parameters.Add(param);
                // Not in a using block; the finally below closes it.
                reader = db.ExecuteReader(dbCmd);
                while (reader.Read())
                {
                    TenantServiceMapping tenantServiceMapping = new TenantServiceMapping();
                    // The freshly constructed mapping is replaced at once by the mapped one.
                    tenantServiceMapping = GetTenantServiceMappingFromReader(reader);
                    // Keyed by mapping id. Rows with empty or duplicate ids are skipped rather
                    // than throwing.
                    if (!(string.IsNullOrEmpty(tenantServiceMapping.TenantServiceMappingId)) && !(tenantServices.ContainsKey(tenantServiceMapping.TenantServiceMappingId)))
                    {
                        tenantServices.Add(tenantServiceMapping.TenantServiceMappingId, tenantServiceMapping);
                    }

                }

            }
            finally
            {
                // The reader is closed in finally, so it is released even if mapping a row throws.
                if (reader != null && !reader.IsClosed)
                {
                    // Closed only when it was opened and is still open.
                    reader.Close();
                }
            }
            // Mappings that are active by status and date, keyed by their ids.
            return tenantServices;
        }

        /// <summary>
        /// Returns services based on tenantServiceMappingId
        /// </summary>
        /// <param name="tenantServiceMappingId"></param>
        /// <returns></returns>
        public TenantServiceMapping GetTenantServiceByMappingId(string tenantServiceMappingId)
        {
            // Declared outside the try so the finally can close it.
            IDataReader reader = null;
            // When nothing matches, an empty mapping is returned, not null.
            TenantServiceMapping tenantService = new TenantServiceMapping();
            // The reader is closed in finally on every path.
            try
            {
                // Only active mappings are found; dates are not checked, so a mapping that has
                // ended is still returned.
                string query = "select TSM.* from TenantServiceMapping as TSM" +
                    " where TSM.TenantServiceMapping_Id = @tenantServiceMappingId and TSM.TenantServiceMapping_Status = 1 ";

                NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
                DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
                dbCmd.CommandText = query;
                dbCmd.CommandType = CommandType.Text;
                DbParameter param = db.DbProviderFactory.CreateParameter();
                param.ParameterName = "@tenantServiceMappingId";
                param.Value = tenantServiceMappingId;
                dbCmd.Parameters.Add(param);
                // Executed inside the try, so a failure here still runs the finally.
                reader = db.ExecuteReader(dbCmd);


                // Only the first matching row is mapped.
                if (reader.Read())
                {
                    // Replaces the empty mapping created at the start.
                    tenantService = GetTenantServiceMappingFromReader(reader);
                }
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                {
                    reader.Close();
                }
            }
            // The mapped row or the empty placeholder.
            return tenantService;
        }

        /// <summary>
        /// True when another active mapping of the same service for the tenant overlaps the given
        /// period. With an end date, an existing mapping overlaps if it starts on or before the new
        /// end date and is open-ended or ends on or after the new start date. The mapping's own id is excluded so that
        /// an update does not conflict with itself. Without an end date, any existing mapping that
        /// is open-ended or ends on or after the new start overlaps.
        /// </summary>
        public bool CheckTenantServicePeriod(TenantServiceMapping tenantServiceMapping)
        {
            // Builds a COUNT query over the tenant's active mappings of the same service, narrowed
            // by the date tests below.
            StringBuilder query = new StringBuilder();
            // Only mappings of the same service can conflict; mappings of other services never
            // count.
            query.Append("SELECT COUNT(*) FROM TenantServiceMapping WHERE TenantServiceMapping_ServiceId = @serviceId");
            query.Append(" AND TenantServiceMapping_Status = 1 ");
            // Only this tenant's mappings are compared.
            query.Append(" AND TenantServiceMapping_TenantId=@tenantId");
            // Example with an end date: new period from the 10th to the 20th. An existing mapping
            // from the 15th to the 25th gives 15 <= 20 and 25 >= 10, so it overlaps; one ending on
            // the 5th gives 5 >= 10 false, so it does not.
            if (tenantServiceMapping.EndDate.HasValue)
            {
                // Existing mappings with a NULL start date fail this comparison, since a NULL
                // compared with <= is not true in SQL.
                query.Append(" AND (TenantServiceMapping_StartDate <= @endDate ");
                query.Append(" AND (TenantServiceMapping_EndDate IS NULL OR TenantServiceMapping_EndDate >= @startDate))");
            }
            else
            {
                // With no end date the new period is open-ended, so any existing mapping still
                // running on or after the new start overlaps, however late it starts.
                query.Append(" AND (TenantServiceMapping_EndDate IS NULL OR TenantServiceMapping_EndDate >= @startDate)");
            }

            // A new mapping has no id yet and skips the exclusion.
            if (!String.IsNullOrEmpty(tenantServiceMapping.TenantServiceMappingId))
            {
                // The own-id exclusion applies in both branches, so the mapping never matches
                // itself.
                query.Append(" AND TenantServiceMapping_Id NOT IN(@tenantServiceMappingId)");
            }

            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query.ToString();
            dbCmd.CommandType = CommandType.Text;
            DbParameter dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@tenantId";
            // Tenant from the mapping being checked.
            dbParam.Value = tenantServiceMapping.TenantId;
            dbCmd.Parameters.Add(dbParam);

            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@serviceId";
            // Service from the mapping being checked.
            dbParam.Value = tenantServiceMapping.ServiceId;
            dbCmd.Parameters.Add(dbParam);

            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@startDate";
            // StartDate must have a value; .Value throws on null. Only the date part is compared.
            dbParam.Value = tenantServiceMapping.StartDate.Value.Date;
            dbCmd.Parameters.Add(dbParam);

            if (tenantServiceMapping.EndDate.HasValue)
            {
                dbParam = db.DbProviderFactory.CreateParameter();
                dbParam.ParameterName = "@endDate";
                // The end date is also compared by date only. Both bounds are inclusive, so
                // periods that meet on the same day overlap.
                dbParam.Value = tenantServiceMapping.EndDate.Value.Date;
                dbCmd.Parameters.Add(dbParam);
            }

            if (!String.IsNullOrEmpty(tenantServiceMapping.TenantServiceMappingId))
            {
                // Bound only when the exclusion clause was appended above.
                DbHelper.AddParameter("@tenantServiceMappingId", tenantServiceMapping.TenantServiceMappingId, db, dbCmd);
            }
            // Convert.ToInt16 overflows above 32767 matches, but the result is only tested for >
            // 0.
            int result = Convert.ToInt16(db.ExecuteScalar(dbCmd), CultureInfo.InvariantCulture);
            // True means at least one conflicting mapping exists.
            return result > 0;
        }

        /// <summary>
        /// Insert Tenant Services
        /// </summary>
        /// <param name="tenantServiceMapping"></param>
        /// <returns></returns>
        public string InsertTenantService(TenantServiceMapping tenantServiceMapping)
        {
            // Inserts a mapping with status true and returns its id from the OUTPUT row. The
            // insert does not call CheckTenantServicePeriod, so any overlap test has to run before
            // this method.
            string query = "Insert into TenantServiceMapping (TenantServiceMapping_TenantId,TenantServiceMapping_ServiceId,TenantServiceMapping_StartDate,TenantServiceMapping_EndDate,TenantServiceMapping_CreatedBy,TenantServiceMapping_CreatedOn,TenantServiceMapping_Status) " +
   "OUTPUT Inserted.TenantServiceMapping_Id values(@tenantId,@serviceId,@startDate,@endDate,@createdBy,@createdOn,@status) ";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            DbParameter dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@tenantId";
            dbParam.Value = tenantServiceMapping.TenantId;
            dbCmd.Parameters.Add(dbParam);

            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@serviceId";
            dbParam.Value = tenantServiceMapping.ServiceId;
            dbCmd.Parameters.Add(dbParam);

            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@startDate";
            // An unset start date is stored as NULL, which GetTenantServicesByTenantId treats as
            // already started.
            if (tenantServiceMapping.StartDate.Equals(null))
            {
                dbParam.Value = DBNull.Value;
            }
            else
            {
                dbParam.Value = tenantServiceMapping.StartDate;
            }

            dbCmd.Parameters.Add(dbParam);

            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@endDate";
            // An unset end date is stored as NULL, meaning open-ended in both the listing and the
            // overlap queries.
            if (tenantServiceMapping.EndDate.Equals(null))
            {
                dbParam.Value = DBNull.Value;
            }
            else
            {
                dbParam.Value = tenantServiceMapping.EndDate;
            }
            dbCmd.Parameters.Add(dbParam);

            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@createdBy";
            // Audit user from the ambient UserIdentity.
            dbParam.Value = UserIdentity.UserId;
            dbCmd.Parameters.Add(dbParam);

            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@createdOn";
            // Only the date is stored, with no time of day.
            dbParam.Value = DateTime.Now.Date;
            dbCmd.Parameters.Add(dbParam);

            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@status";
            dbParam.Value = true;
            dbCmd.Parameters.Add(dbParam);

            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "TenantServiceMapping_Id";
            dbParam.Direction = ParameterDirection.Output;
            dbParam.DbType = DbType.Guid;
            dbCmd.Parameters.Add(dbParam);
            // Declared outside the try so the finally can close it.
            IDataReader reader = null;
            try
            {
                // ExecuteReader is needed because the id comes back as a result set from OUTPUT.
                reader = db.ExecuteReader(dbCmd);
                // Returns the new id, or the empty string when the insert returned no row; the
                // finally still runs after the return value is computed.
                return !reader.Read() ? string.Empty : reader.GetGuid(0).ToString();
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                {
                    // Closes the reader on both the normal and the exception path.
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Only the dates and the audit columns change. It throws ArgumentException when no row
        /// matches the id.
        /// </summary>
        public void UpdateTenantService(TenantServiceMapping tenantServiceMapping)
        {
            // The mapping is found by id alone; no overlap test runs here either.
            // CheckTenantServicePeriod, called with this mapping's id set, excludes the row being
            // changed.
            string query = "Update TenantServiceMapping set TenantServiceMapping_StartDate = @startDate,TenantServiceMapping_EndDate = @endDate,TenantServiceMapping_UpdatedBy=@updatedBy,TenantServiceMapping_UpdatedOn=@updatedOn where TenantServiceMapping_Id = @Id";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            DbParameter dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@Id";
            // The id decides which row changes.
            dbParam.Value = tenantServiceMapping.TenantServiceMappingId;
            dbCmd.Parameters.Add(dbParam);

            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@startDate";
            // An unset start date clears the stored one to NULL; the old value is not kept.
            if (tenantServiceMapping.StartDate.Equals(null))
            {
                dbParam.Value = DBNull.Value;

            }
            else
            {

                // The start date keeps its time of day; it is not truncated here.
                dbParam.Value = tenantServiceMapping.StartDate;

            }
            dbCmd.Parameters.Add(dbParam);

            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@endDate";
            // An unset end date clears the stored one to NULL, making the mapping open-ended.
            if (tenantServiceMapping.EndDate.Equals(null))
            {
                dbParam.Value = DBNull.Value;

            }
            else
            {
                dbParam.Value = tenantServiceMapping.EndDate;

            }
            dbCmd.Parameters.Add(dbParam);

            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@updatedBy";
            // Audit user from the ambient UserIdentity.
            dbParam.Value = UserIdentity.UserId;
            dbCmd.Parameters.Add(dbParam);

            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@updatedOn";
            // Date only, matching CreatedOn on insert.
            dbParam.Value = DateTime.Now.Date;
            dbCmd.Parameters.Add(dbParam);

            // ExecuteNonQuery returns the affected row count; 0 means no mapping has this id.
            if (db.ExecuteNonQuery(dbCmd) <= 0)
            {
                throw new ArgumentException("Tenant Service Mapping is not updated.");
            }
        }

        /// <summary>
        /// To Delete the Tenant Service
        /// </summary>
        /// <param name="tenantServiceMappingId"></param>
        public void DeleteTenantService(string tenantServiceMappingId)
        {
            // Physical delete, not a status change.
            string query = "Delete from TenantServiceMapping where TenantServiceMapping_Id = @Id";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            DbParameter dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@Id";
            // The id is bound as given.
            dbParam.Value = tenantServiceMappingId;
            dbCmd.Parameters.Add(dbParam);
            // An id that matches no row is reported as an ArgumentException.
            if (db.ExecuteNonQuery(dbCmd) <= 0)
            {
                throw new ArgumentException("Tenant Service Mapping is not deleted.");
            }
        }
        /// <summary>
        /// To Delete the Tenants Service
        /// </summary>
        /// <param name="tenantServiceMappingIds"></param>
        public void DeleteTenantServices(string[] tenantServiceMappingIds)
        {
            // Deletes all listed mappings in one statement. Unknown ids are ignored, without an
            // error.
            string query = "Delete from TenantServiceMapping where TenantServiceMapping_Id in (" + GetInClause("@mappingId", tenantServiceMappingIds) + ")";
            // Fresh database object per call.
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            // Names and values from the same array as the IN clause; a null or empty array deletes
            // only mappings whose id equals the empty literal.
            AddInParameters("@mappingId", tenantServiceMappingIds, db, dbCmd);
            // The affected row count is ignored.
            db.ExecuteNonQuery(dbCmd);

        }
        #endregion

        #region "  -- package --"
        /// <summary>
        /// Returns all active modules
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Model.LicenseManagement.Module> GetAllModules()
        {
            // Keyed by module code.
            Dictionary<string, Model.LicenseManagement.Module> modules = new Dictionary<string, Model.LicenseManagement.Module>();
            // Only active modules are read.
            string query = "Select * from modules where module_status=1";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            using (IDataReader reader = db.ExecuteReader(dbCmd))
            {
                while (reader.Read())
                {
                    // The new Module is replaced immediately by the mapped one.
                    Model.LicenseManagement.Module currentModule = new Model.LicenseManagement.Module();
                    currentModule = GetModuleDetailsFromReader(reader);
                    // Modules with an empty code are skipped.
                    if (!string.IsNullOrEmpty(currentModule.ModuleCode))
                    {
                        // A duplicate module code makes Add throw; an empty code is skipped.
                        modules.Add(currentModule.ModuleCode, currentModule);
                    }

                }
            }
            // Empty dictionary, not null, when there are no active modules.
            return modules;
        }

        /// <summary>
        /// Returns features based on moduleIds
        /// </summary>
        /// <param name="moduleId"></param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, NorbeVex.Model.LicenseManagement.Feature>> GetFeatureByModuleIds(string[] moduleId)
        {
            // Outer key module code, inner key feature code.
            Dictionary<string, Dictionary<string, NorbeVex.Model.LicenseManagement.Feature>> features = new Dictionary<string, Dictionary<string, NorbeVex.Model.LicenseManagement.Feature>>();
            // Only status-1 features are selected; the status of the modules themselves is not
            // checked here.
            string query = "Select * from Features where Feature_ModuleCode in (" + GetInClause("@moduleId", moduleId) + ") and Feature_status=1";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            // Names and values from the same moduleId array as the IN clause.
            AddInParameters("@moduleId", moduleId, db, dbCmd);
            using (IDataReader reader = db.ExecuteReader(dbCmd))
            {
                NorbeVex.Model.LicenseManagement.Feature currentFeature = null;
                while (reader.Read())
                {
                    // FeatureModuleCode from the mapped row is the grouping key.
                    currentFeature = GetFeatureDetailsFromReader(reader);
                    // Grouped by module code, then by feature code. A duplicate feature code
                    // within a module throws.
                    if (features.ContainsKey(currentFeature.FeatureModuleCode))
                    {
                        // An existing module group gets the feature added.
                        features[currentFeature.FeatureModuleCode].Add(currentFeature.FeatureCode, currentFeature);
                    }
                    else
                    {
                        // The first feature of a module creates its inner dictionary with that
                        // feature already in it.
                        features.Add(currentFeature.FeatureModuleCode, new Dictionary<string, Model.LicenseManagement.Feature>()
                        {
                            { currentFeature.FeatureCode,currentFeature}
                        });
                    }
                }
            }
            // Features grouped by module; empty when nothing matches.
            return features;
        }

        /// <summary>
        /// Returns Usage based on moduleIds
        /// </summary>
        /// <param name="moduleId"></param>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, Model.LicenseManagement.Usage>> GetUsageByModuleIds(string[] moduleId)
        {
            // Outer key module code, inner key usage code.
            Dictionary<string, Dictionary<string, Model.LicenseManagement.Usage>> usages = new Dictionary<string, Dictionary<string, NorbeVex.Model.LicenseManagement.Usage>>();
            // The inner join drops usages whose usage type row is missing.
            string query = " Select * from Usage INNER JOIN UsageType on UsageType_Code=Usage_UsageTypeCode where Usage_ModuleCode in (" + GetInClause("@moduleId", moduleId) + ") and Usage_Status = 1";
            // Fresh database object per call.
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            // Names and values from the same moduleId array as the IN clause.
            AddInParameters("@moduleId", moduleId, db, dbCmd);

            using (IDataReader reader = db.ExecuteReader(dbCmd))
            {
                Model.LicenseManagement.Usage currentUsage = null;
                while (reader.Read())
                {
                    // Usage type name comes from the joined UsageType row.
                    currentUsage = GetUsageDetailsFromReader(reader);
                    // Grouped by module, then by usage code; a duplicate usage code within a
                    // module makes Add throw, and an empty code is not skipped.
                    if (usages.ContainsKey(currentUsage.UsageModuleCode))
                    {
                        // An existing module group gets the usage added.
                        usages[currentUsage.UsageModuleCode].Add(currentUsage.UsageCode, currentUsage);
                    }
                    else
                    {
                        // The first usage of a module creates its inner dictionary.
                        usages.Add(currentUsage.UsageModuleCode, new Dictionary<string, Model.LicenseManagement.Usage>()
                        {
                            { currentUsage.UsageCode,currentUsage}
                        });
                    }
                }
            }
            // Usages grouped by module; empty when nothing matches.
            return usages;
        }

        /// <summary>
        /// to permanent delete the license module by using LicenseCode
        /// </summary>
        /// <param name="tenantLicenseId"></param>
        public void PermanentDeleteLicenseModule(string tenantLicenseId)
        {
            // Removes every LicenseModule row of one tenant license, whatever its status.
            string query = "Delete from  LicenseModule where LicenseModule_TenantLicenseCode =@tenantLicenseId;";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;

            DbParameter dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@tenantLicenseId";
            dbParam.Value = tenantLicenseId;
            dbCmd.Parameters.Add(dbParam);
            // The affected row count is ignored; a license without module rows is not an error.
            db.ExecuteNonQuery(dbCmd);
        }

        /// <summary>
        /// to permanent delete the license usage by using LicenseCode
        /// </summary>
        /// <param name="tenantLicenseId"></param>
        public void PermanentDeleteLicenseUsage(string tenantLicenseId)
        {
            // Removes every LicenseUsage row of one tenant license, whatever its status.
            string query = "Delete  from LicenseUsage where LicenseUsage_TenantLicenseCode=@tenantLicenseId";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;

            DbParameter dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@tenantLicenseId";
            dbParam.Value = tenantLicenseId;
            dbCmd.Parameters.Add(dbParam);
            // The affected row count is ignored.
            db.ExecuteNonQuery(dbCmd);
        }

        /// <summary>
        /// to permanent delete the license features by using LicenseCode
        /// </summary>
        /// <param name="tenantLicenseId"></param>
        public void PermanentDeleteLicenseFeature(string tenantLicenseId)
        {
            // Removes every LicenseFeature row of one tenant license; the argument is bound as
            // @tenantLicenseCode.
            string query = "Delete  from LicenseFeature where LicenseFeature_TenantLicenseCode = @tenantLicenseCode";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            DbParameter dbParam = db.DbProviderFactory.CreateParameter();
            // The name matches the placeholder in the SQL above.
            dbParam.ParameterName = "@tenantLicenseCode";
            dbParam.Value = tenantLicenseId;
            dbCmd.Parameters.Add(dbParam);
            // The affected row count is ignored.
            db.ExecuteNonQuery(dbCmd);
        }

        /// <summary>
        /// To Insert the Service for Package
        /// </summary>
        /// <param name="licensePackageService"></param>
        /// <returns></returns>
        public string InsertServiceForPackage(PackageService licensePackageService)
        {
            // Links one service to one package with separate assignable and possessed flags;
            // GetServiceDetailsByPackageIds later reads either the assignable set or the possessed
            // set, never both together.
            string query = "INSERT INTO LicensePackageService (LicensePackageService_ServiceID ,LicensePackageService_LicensepackageID,LicensePackageService_IsAssignable,LicensePackageService_IsPossessed ,LicensePackageService_CreatedBy,LicensePackageService_CreatedOn,LicensePackageService_Status) OUTPUT Inserted.LicensePackageService_ID  " +
                "VALUES (@serviceId,@licensePackageId,@isAssignable,@isPossessed,@createdBy,@createdOn,@status)";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;

            //Add parameter
            DbParameter dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@serviceId";
            // The service code is stored in LicensePackageService_ServiceID and read back as both
            // ServiceCode and the aliased Service_Name.
            dbParam.Value = licensePackageService.ServiceCode;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@licensePackageId";
            // The owning package id.
            dbParam.Value = licensePackageService.PackageId;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@isAssignable";
            // Decides whether the link appears in the assignable view.
            dbParam.Value = licensePackageService.IsAssignable;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@isPossessed";
            // Decides whether the link appears in the possessed view.
            dbParam.Value = licensePackageService.IsPossessed;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@createdBy";
            // Audit user from the ambient UserIdentity.
            dbParam.Value = UserIdentity.UserId;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@createdOn";
            // Application server clock.
            dbParam.Value = DateTime.Now;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@status";

            // A supplied status is kept, true or false.
            if (licensePackageService.Status.HasValue)
            {
                // A supplied false stores an inactive link, which reads with filterActive true
                // leave out.
                dbParam.Value = licensePackageService.Status;
            }
            else
            {
                // A missing status is stored as active.
                dbParam.Value = 1;
            }

            dbCmd.Parameters.Add(dbParam);
            // ExecuteReader is needed to read the OUTPUT row.
            using (IDataReader reader = db.ExecuteReader(dbCmd))
            {
                // New link id, or the empty string when no row came back.
                return !reader.Read() ? string.Empty : reader.GetGuid(0).ToString();
            }
        }

        /// <summary>
        /// To Insert the Module for Package
        /// </summary>
        /// <param name="licensePackageModule"></param>
        /// <returns></returns>
        public string InsertModuleForPackage(PackageModule licensePackageModule)
        {
            // Same shape as InsertServiceForPackage, for LicensePackageModule rows; the module
            // code is stored in LicensePackageModule_ModuleID.
            string query = "INSERT INTO LicensePackageModule (LicensePackageModule_ModuleID ,LicensePackageModule_LicensepackageID ,LicensePackageModule_IsAssignable, LicensePackageModule_IsPossessed,LicensePackageModule_CreatedBy,LicensePackageModule_CreatedOn,LicensePackageModule_Status) OUTPUT Inserted.LicensePackageModule_ID  " +
                "VALUES (@moduleId,@licensePackageId,@isAssignable,@isPossessed,@createdBy,@createdOn,@status)";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            //Add parameter
            DbParameter dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@moduleId";
            // Module code of the link; the module loader reads it back as both ModuleCode and the
            // aliased Module_Name.
            dbParam.Value = licensePackageModule.ModuleCode;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@licensePackageId";
            dbParam.Value = licensePackageModule.PackageId;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@isAssignable";
            // Assignable flag for the module link.
            dbParam.Value = licensePackageModule.IsAssignable;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@isPossessed";
            dbParam.Value = licensePackageModule.IsPossessed;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@createdBy";
            dbParam.Value = UserIdentity.UserId;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@createdOn";
            dbParam.Value = DateTime.Now;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@status";
            // A supplied status is kept as given.
            if (licensePackageModule.Status.HasValue)
            {
                dbParam.Value = licensePackageModule.Status;
            }
            else
            {
                // A missing status is stored as 1, active, as for services.
                dbParam.Value = 1;
            }

            dbCmd.Parameters.Add(dbParam);
            // New link id, or the empty string.
            using (IDataReader reader = db.ExecuteReader(dbCmd))
            {
                return !reader.Read() ? string.Empty : reader.GetGuid(0).ToString();
            }
        }

        /// <summary>
        /// To Insert the Usage for Package
        /// </summary>
        /// <param name="licensePackageUsage"></param>
        /// <returns></returns>
        public string InsertUsageForPackage(PackageUsage licensePackageUsage)
        {
            // Unlike the other package child inserts, usage rows also carry capacities, a
            // purchased count and an over-usage flag, each stored as NULL when unset.
            string query = "INSERT INTO LicensePackageUsage (LicensePackageUsage_UsageCode,LicensePackageUsage_LicensePackageID,LicensePackageUsage_MinCap,LicensePackageUsage_MaxCap,  LicensePackageUsage_NumberPurchased,LicensePackageUsage_AllowOverUsage,LicensePackageUsage_CreatedBy,LicensePackageUsage_CreatedOn,LicensePackageUsage_Status, LicensePackageUsage_IsPossessed, LicensePackageUsage_IsAssignable) OUTPUT Inserted.LicensePackageUsage_ID  " +
                "VALUES (@UsageCode,@LicensePackageID,@minCap,@maxCap,@numberPurchased,@allowOverUsage,@CreatedBy,@CreatedOn,@Status,@isPossessed, @isAssignable)";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;

            DbParameter dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@UsageCode";
            // Usage code of the link, later matched against configured usages per module.
            dbParam.Value = licensePackageUsage.UsageCode;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@LicensePackageID";
            // The owning package id.
            dbParam.Value = licensePackageUsage.PackageId;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@minCap";
            // A missing minimum capacity is stored as NULL; 0 is a real value and stored as 0.
            if (!licensePackageUsage.MinimumCapacity.HasValue)
            {
                dbParam.Value = DBNull.Value;
            }
            else
            {
                dbParam.Value = licensePackageUsage.MinimumCapacity;
            }

            dbCmd.Parameters.Add(dbParam);

            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@maxCap";
            // Same rule for the maximum capacity.
            if (!licensePackageUsage.MaximumCapacity.HasValue)
            {
                dbParam.Value = DBNull.Value;
            }
            else
            {
                dbParam.Value = licensePackageUsage.MaximumCapacity;
            }

            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@numberPurchased";
            // A missing purchased count is stored as NULL.
            if (!licensePackageUsage.NumberPurchased.HasValue)
            {
                dbParam.Value = DBNull.Value;
            }
            else
            {
                dbParam.Value = licensePackageUsage.NumberPurchased;
            }

            dbCmd.Parameters.Add(dbParam);

            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@allowOverUsage";
            // A missing over-usage flag is stored as NULL; false is stored as false.
            if (!licensePackageUsage.AllowOverUsage.HasValue)
            {
                dbParam.Value = DBNull.Value;
            }
            else
            {
                dbParam.Value = licensePackageUsage.AllowOverUsage;
            }

            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@CreatedBy";
            // Audit user from the ambient UserIdentity.
            dbParam.Value = UserIdentity.UserId;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@CreatedOn";
            // Application server clock.
            dbParam.Value = DateTime.Now;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@Status";
            // A missing status is stored as active.
            dbParam.Value = licensePackageUsage.Status.HasValue ? licensePackageUsage.Status : true;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@isPossessed";
            // Possessed flag of the usage link.
            dbParam.Value = licensePackageUsage.IsPossessed;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@isAssignable";
            // Assignable flag of the usage link.
            dbParam.Value = licensePackageUsage.IsAssignable;
            dbCmd.Parameters.Add(dbParam);
            // ExecuteReader is needed to read the OUTPUT row.
            using (IDataReader usage = db.ExecuteReader(dbCmd))
            {
                return !usage.Read() ? string.Empty : usage.GetGuid(0).ToString();
            }
        }

        /// <summary>
        /// To Insert the Feature for Package
        /// </summary>
        /// <param name="licensePackageFeature"></param>
        /// <returns></returns>
        public string InsertFeatureForPackage(PackageFeature licensePackageFeature)
        {
            // Links one feature to one package; the id comes back through OUTPUT.
            string query = "INSERT INTO LicensePackageFeature" +
                "(LicensePackageFeature_LicensePackageID,LicensePackageFeature_FeatureID,LicensePackageFeature_IsAssignable,LicensePackageFeature_IsPossessed,LicensePackageFeature_CreatedBy,LicensePackageFeature_CreatedOn,LicensePackageFeature_Status) OUTPUT Inserted.LicensePackageFeature_ID  " +
                "VALUES(@licensePackageID,@featureID,@isAssignable,@isPossessed,@createdBy,@createdOn,@status)";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;

            //Add parameter
            DbParameter dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@licensePackageID";
            // The owning package id.
            dbParam.Value = licensePackageFeature.PackageId;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@featureID";
            // FeatureId is stored in LicensePackageFeature_FeatureID and later matched against
            // configured feature codes to find the module it belongs to.
            dbParam.Value = licensePackageFeature.FeatureId;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@isAssignable";
            // Assignable flag of the feature link.
            dbParam.Value = licensePackageFeature.IsAssignable;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@isPossessed";
            dbParam.Value = licensePackageFeature.IsPossessed;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@createdBy";
            dbParam.Value = UserIdentity.UserId;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@createdOn";
            dbParam.Value = DateTime.Now;
            dbCmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@status";
            // Tests for a missing status; the branches are in the opposite order to the service
            // and module inserts.
            if (!licensePackageFeature.Status.HasValue)
            {
                // A missing status is stored as 1, active.
                dbParam.Value = 1;
            }
            else
            {
                dbParam.Value = licensePackageFeature.Status;
            }

            dbCmd.Parameters.Add(dbParam);
            // New link id, or the empty string.
            using (IDataReader feature = db.ExecuteReader(dbCmd))
            {
                return !feature.Read() ? string.Empty : feature.GetGuid(0).ToString();
            }
        }
        /// <summary>
        /// To insert a License Packge
        /// </summary>
        /// <param name="packageDetails"></param>
        /// <returns></returns>

        public string InsertLicensepackage(LicensePackage packageDetails)
        {
            // CreatedOn is GETDATE(), the database clock; the new package id comes back through
            // OUTPUT.
            string query = "INSERT INTO LicensePackage(LicensePackage_TenantId,LicensePackage_Name,LicensePackage_Description,LicensePackage_CreatedBy,LicensePackage_CreatedOn,LicensePackage_Status,LicensePackage_IntegrateForBilling,LicensePackage_ExpiryDays,LicensePackage_IsEvaluation) " +
                "OUTPUT Inserted.LicensePackage_ID VALUES(@tenantId,@name,@description,@createdBy,GETDATE(),@status,@integrateForBilling,@expiryDays,@isEvaluation)";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;

            // The tenant that owns the package; the package lists and name checks filter on this
            // column.
            DbHelper.AddParameter("@tenantId", packageDetails.TenantId, db, dbCmd);
            DbHelper.AddParameter("@name", packageDetails.Name, db, dbCmd);
            // The description goes through AddNullableStringParameter with the extra true flag,
            // passed to the helper unchanged.
            DbHelper.AddNullableStringParameter("@description", packageDetails.Description, db, dbCmd, true);
            DbHelper.AddParameter("@createdBy", UserIdentity.UserId, db, dbCmd);
            // Status is nullable here; AddNullableParameter decides how a missing status is sent.
            DbHelper.AddNullableParameter("@status", packageDetails.Status, db, dbCmd);
            // Billing flag stored as given.
            DbHelper.AddParameter("@integrateForBilling", packageDetails.IntegrateForBilling, db, dbCmd);
            // Expiry days stored as given; no range is checked here.
            DbHelper.AddParameter("@expiryDays", packageDetails.ExpiryDays, db, dbCmd);
            // Evaluation flag stored as given.
            DbHelper.AddParameter("@isEvaluation", packageDetails.IsEvaluation, db, dbCmd);

            // ExecuteScalar returns the first column of the OUTPUT row, the new package id. A null
            // result would throw on ToString.
            return db.ExecuteScalar(dbCmd).ToString();
        }

        /// <summary>
        /// To update the License Package
        /// </summary>
        /// <param name="packageDetails"></param>
        /// <returns></returns>
        public string UpdateLicensePackage(LicensePackage packageDetails)
        {
            // TenantId is not in the SET list, so this update cannot move a package between
            // tenants; UpdatedOn uses the database clock.
            string query = "UPDATE LicensePackage SET  LicensePackage_Name =@name ,LicensePackage_Description = @description,LicensePackage_UpdatedBy = @updatedBy,LicensePackage_UpdatedOn = GETDATE(),LicensePackage_Status = @status, LicensePackage_IntegrateForBilling = @integrateForBilling, LicensePackage_ExpiryDays=@expiryDays, LicensePackage_IsEvaluation=@isEvaluation WHERE LicensePackage_ID = @licensePackageID";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            // The package id selects the row to update.
            DbHelper.AddParameter("@licensePackageID", packageDetails.LicensepackageId, db, dbCmd);
            DbHelper.AddParameter("@name", packageDetails.Name, db, dbCmd);
            DbHelper.AddNullableStringParameter("@description", packageDetails.Description, db, dbCmd, true);
            DbHelper.AddParameter("@updatedBy", UserIdentity.UserId, db, dbCmd);
            // Status is rewritten from packageDetails, so this update can also deactivate or
            // reactivate a package.
            DbHelper.AddNullableParameter("@status", packageDetails.Status, db, dbCmd);
            DbHelper.AddParameter("@integrateForBilling", packageDetails.IntegrateForBilling, db, dbCmd);
            DbHelper.AddParameter("@expiryDays", packageDetails.ExpiryDays, db, dbCmd);
            DbHelper.AddParameter("@isEvaluation", packageDetails.IsEvaluation, db, dbCmd);
            // Returns the package id only when exactly one row was updated.
            return db.ExecuteNonQuery(dbCmd) == 1 ? packageDetails.LicensepackageId : string.Empty;
        }

        /// <summary>
        /// To Delete the Given Licensepackage usage
        /// </summary>
        /// <param name="packageId"></param>
        public void DeleteUsagesForPackage(string packageId)
        {
            // Soft delete of the package's usages: status 0 keeps the rows. They are hidden only
            // from reads called with filterActive set to true.
            string query = "Update LicensePackageUsage set LicensePackageUsage_Status = 0 where LicensePackageUsage_LicensePackageID = @licensePackageID";
            // Fresh database object per call.
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            // Every usage row of the package is affected, whatever its current status.
            DbHelper.AddParameter("@licensePackageID", packageId, db, dbCmd);
            // The affected row count is ignored; a package with no usages is not an error.
            db.ExecuteNonQuery(dbCmd);
        }
        /// <summary>
        /// Counterpart to DeleteUsagesForPackage that removes the rows instead of setting status 0,
        /// including usages that were already soft-deleted.
        /// </summary>
        public void PermanentDeleteUsagesForPackage(string packageId)
        {
            // Hard delete of the package's usage rows. Nothing else in the package is touched.
            string query = "DELETE FROM LicensePackageUsage WHERE LicensePackageUsage_LicensePackageID = @licensePackageID";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            DbHelper.AddParameter("@licensePackageID", packageId, db, dbCmd);
            // The affected row count is ignored.
            db.ExecuteNonQuery(dbCmd);
        }

        /// <summary>
        /// To Delete the Given License Package features
        /// </summary>
        /// <param name="packageId"></param>
        public void DeleteFeaturesForPackage(string packageId)
        {
            // Soft delete: the feature rows stay, with status 0.
            string query = "Update LicensePackageFeature set LicensePackageFeature_Status = 0 where LicensePackageFeature_LicensePackageID = @licensePackageID";
            // Fresh database object per call.
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            DbHelper.AddParameter("@licensePackageID", packageId, db, dbCmd);
            // The affected row count is ignored.
            db.ExecuteNonQuery(dbCmd);
        }

        /// <summary>
        /// Removes the package's feature rows outright, whatever their status.
        /// </summary>
        public void PermanentDeleteFeaturesForPackage(string packageId)
        {
            // Only feature links of this package are removed; other child kinds are untouched.
            string query = "DELETE FROM LicensePackageFeature WHERE LicensePackageFeature_LicensePackageID = @licensePackageID";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            DbHelper.AddParameter("@licensePackageID", packageId, db, dbCmd);
            // The affected row count is ignored.
            db.ExecuteNonQuery(dbCmd);
        }

        /// <summary>
        /// To Delete the Given License Package Modules
        /// </summary>
        /// <param name="packageId"></param>
        public void DeleteModulesForPackage(string packageId)
        {
            // Soft delete: the module rows stay, with status 0.
            string query = "Update LicensePackageModule set LicensePackageModule_Status = 0 where LicensePackageModule_LicensepackageID = @licensePackageID";
            // Fresh database object per call.
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            DbHelper.AddParameter("@licensePackageID", packageId, db, dbCmd);
            // The affected row count is ignored.
            db.ExecuteNonQuery(dbCmd);
        }

        /// <summary>
        /// Removes the package's module rows outright, whatever their status.
        /// </summary>
        public void PermanentDeleteModulesForPackage(string packageId)
        {
            string query = "DELETE FROM LicensePackageModule WHERE LicensePackageModule_LicensepackageID = @licensePackageID";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            DbHelper.AddParameter("@licensePackageID", packageId, db, dbCmd);
            // The affected row count is ignored.
            db.ExecuteNonQuery(dbCmd);
        }

        /// <summary>
        /// To Delete the Given License Package Services
        /// </summary>
        /// <param name="packageId"></param>
        public void DeleteServicesForPackage(string packageId)
        {
            // Soft delete: the service rows stay, with status 0.
            string query = "Update LicensePackageService set LicensePackageService_Status = 0 where LicensePackageService_LicensepackageID = @licensePackageID";
            // Fresh database object per call.
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            DbHelper.AddParameter("@licensePackageID", packageId, db, dbCmd);
            // The affected row count is ignored.
            db.ExecuteNonQuery(dbCmd);
        }

        /// <summary>
        /// Removes the package's service rows outright, whatever their status.
        /// PermanentDeleteLicenseChild does not include LicensePackageService, so this is the
        /// method here that removes package service rows physically.
        /// </summary>
        public void PermanentDeleteServicesForPackage(string packageId)
        {
            // Only service links of this package are removed.
            string query = "DELETE FROM LicensePackageService WHERE LicensePackageService_LicensepackageID = @licensePackageID";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            DbHelper.AddParameter("@licensePackageID", packageId, db, dbCmd);
            // The affected row count is ignored.
            db.ExecuteNonQuery(dbCmd);
        }

        /// <summary>
        /// To delete the license Package
        /// </summary>
        /// <param name="licensePackageId"></param>
        public void DeleteLicensePackage(string licensePackageId)
        {
            // Soft delete: the row stays, with status 0. Readers that filter on
            // LicensePackage_Status = 1 stop returning it, while GetPackageDetailsByPackageId
            // still finds it because it has no status filter.
            string query = "Update LicensePackage set LicensePackage_Status = 0 where LicensePackage_ID = @licensePackageID";
            // Fresh database object per call.
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            DbHelper.AddParameter("@licensePackageID", licensePackageId, db, dbCmd);
            // The affected row count is ignored, so an unknown id is not an error.
            db.ExecuteNonQuery(dbCmd);
        }

        /// <summary>
        /// To delete License Package
        /// </summary>
        /// <param name="licensePackageId"></param>
        public void PermanentDeleteLicensePackage(string licensePackageId)
        {
            // The package delete command is built before the transaction starts and is executed
            // inside it, after the child delete.
            string query = "Delete from LicensePackage where LicensePackage_ID = @licensePackageID";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            // The package id is bound once here; PermanentDeleteLicenseChild binds its own copy.
            DbHelper.AddParameter("@licensePackageID", licensePackageId, db, dbCmd);
            // The child rows and the package row are deleted under one ReadCommitted
            // TransactionScope. If either command throws, Complete is never reached and both
            // commands roll back together. The children go first because the package row is
            // removed last.
            var txOptions = new TransactionOptions();

            // ReadCommitted is set explicitly; TransactionOptions left at its default would
            // request Serializable.
            txOptions.IsolationLevel = System.Transactions.IsolationLevel.ReadCommitted;

            // Required joins an ambient transaction when the caller already has one, so in that
            // case the caller's scope decides the final commit.
            using (var scope = new TransactionScope(TransactionScopeOption.Required, txOptions))
            {
                // PermanentDeleteLicenseChild builds its own command; both commands run inside the
                // same scope.
                PermanentDeleteLicenseChild(licensePackageId);
                // The package row goes after its children.
                db.ExecuteNonQuery(dbCmd);
                // Without Complete, disposing the scope rolls back both deletes.
                scope.Complete();
            }

        }

        /// <summary>
        /// To get the connection string name
        /// </summary>
        /// <returns></returns>
        private static string GetConnectionStringName()
        {
            // Every method connects through this one configuration name.
            return "NorbeVexConnectionString";
        }

        /// <summary>
        /// To Get the Package Details From Reader
        /// </summary>
        /// <param name="dataReader"></param>
        /// <returns></returns>
        private static PackageDetails GetPackageDetailsFromReader(IDataReader dataReader)
        {
            // Flags and ExpiryDays go through DbHelper, so NULL handling is whatever those helpers
            // do.
            return new PackageDetails()
            {
                TenantId = dataReader["LicensePackage_TenantId"].ToString(),
                PackageId = dataReader["LicensePackage_ID"].ToString(),
                PackageName = dataReader["LicensePackage_Name"].ToString(),
                PackageDescription = dataReader["LicensePackage_Description"].ToString(),
                Status = DbHelper.ToBool(dataReader, "LicensePackage_Status"),
                IntegrateForBilling = DbHelper.ToBool(dataReader, "LicensePackage_IntegrateForBilling"),
                ExpiryDays = DbHelper.ToInt(dataReader, "LicensePackage_ExpiryDays"),
                IsEvaluation = DbHelper.ToBool(dataReader, "LicensePackage_IsEvaluation")
            };
        }

        /// <summary>
        /// To Get the LicensePackage From Reader
        /// </summary>
        /// <param name="dataReader"></param>
        /// <returns></returns>
        private static LicensePackage GetLicensePackageFromReader(IDataReader dataReader)
        {
            // Maps the LicensePackage columns used by the package list readers; Description and
            // the audit user columns use ToString, so a NULL becomes an empty string.
            return new LicensePackage
                                {
                                    LicensepackageId = dataReader["LicensePackage_ID"].ToString(),
                                    Name = dataReader["LicensePackage_Name"].ToString(),
                                    Description = dataReader["LicensePackage_Description"].ToString(),
                                    TenantId = dataReader["LicensePackage_TenantId"].ToString(),
                                    CreatedBy = dataReader["LicensePackage_CreatedBy"].ToString(),
                                    UpdatedBy = dataReader["LicensePackage_UpdatedBy"].ToString(),
                                    Status = DbHelper.ToBool(dataReader, "LicensePackage_Status"),
                                    IntegrateForBilling = DbHelper.ToBool(dataReader, "LicensePackage_IntegrateForBilling"),
                                    ExpiryDays = DbHelper.ToInt(dataReader, "LicensePackage_ExpiryDays"),
                                    IsEvaluation = DbHelper.ToBool(dataReader, "LicensePackage_IsEvaluation"),
                                    CreatedOn = DbHelper.ToDateTime(dataReader, "LicensePackage_CreatedOn"),
                                    UpdatedOn = DbHelper.ToDateTime(dataReader, "LicensePackage_UpdatedOn")
                                };
        }

        /// <summary>
        /// Maps one TenantLicense row joined with LicensePackage; every tenant-license query here
        /// selects the columns named below, including LicensePackage_Name, which is present only
        /// because of the join. Codes use ToString, so a NULL code becomes an empty string, while
        /// the price plan, user count and end and trial dates go through DbHelper's nullable
        /// readers.
        /// </summary>
        private static Model.LicenseManagement.TenantLicense GetTenantLicenseFromReader(IDataReader tenantlicensereader)
        {
            // A new object per row; readers are never shared between rows.
            return new TenantLicense
                                    {

                                        TenantLicenseCode = tenantlicensereader["TenantLicense_Code"].ToString(),
                                        TenantId = tenantlicensereader["TenantLicense_TenantID"].ToString(),
                                        PackageId = tenantlicensereader["TenantLicense_LicensePackageId"].ToString(),
                                        PricePlanId = DbHelper.ToNullableString(tenantlicensereader, "TenantLicense_PricePlanId"),
                                        PackageName = tenantlicensereader["LicensePackage_Name"].ToString(),
                                        NumberOfUsers = DbHelper.ToNullableInt(tenantlicensereader, "TenantLicense_NumberOfUser"),
                                        ValidityStart = DbHelper.ToDateTime(tenantlicensereader, "TenantLicense_ValidityStart"),
                                        ValidityEnd = DbHelper.ToNullableDateTime(tenantlicensereader, "TenantLicense_ValidityEnd"),
                                        TrialEndDate = DbHelper.ToNullableDateTime(tenantlicensereader, "TenantLicense_TrialEndDate")
                                    };
        }

        /// <summary>
        /// Maps a Modules row. ServiceCode uses the nullable reader, and GetModuleByServiceIds
        /// skips modules whose ServiceCode is null or empty.
        /// </summary>
        private static NorbeVex.Model.LicenseManagement.Module GetModuleDetailsFromReader(IDataReader moduleReader)
        {
            return new NorbeVex.Model.LicenseManagement.Module()
            {
                ModuleCode = moduleReader["Module_Code"].ToString(),
                ModuleName = moduleReader["Module_Name"].ToString(),
                ServiceCode = DbHelper.ToNullableString(moduleReader, "Module_ServiceCode"),
                CreatedBy = moduleReader["Module_CreatedBy"].ToString(),
                CreatedOn = DbHelper.ToDateTime(moduleReader, "Module_CreatedOn"),
                UpdatedBy = DbHelper.ToNullableString(moduleReader, "Module_UpdatedBy"),
                UpdatedOn = DbHelper.ToDateTime(moduleReader, "Module_UpdatedOn"),
                Status = DbHelper.ToBool(moduleReader, "Module_Status")
            };
        }

        /// <summary>
        /// Maps a Services row for GetAllServices and GetService; the audit and status columns go
        /// through DbHelper.
        /// </summary>
        private static NorbeVex.Model.LicenseManagement.Service GetServiceDetailsFromReader(IDataReader serviceReader)
        {
            return new NorbeVex.Model.LicenseManagement.Service()
            {
                ServiceCode = serviceReader["Service_Code"].ToString(),
                ServiceName = serviceReader["Service_Name"].ToString(),
                ServiceDescription = serviceReader["Service_Description"].ToString(),
                CreatedBy = serviceReader["Service_CreatedBy"].ToString(),
                CreatedOn = DbHelper.ToDateTime(serviceReader, "Service_CreatedOn"),
                UpdatedBy = DbHelper.ToNullableString(serviceReader, "Service_UpdatedBy"),
                UpdatedOn = DbHelper.ToDateTime(serviceReader, "Service_UpdatedOn"),
                Status = DbHelper.ToBool(serviceReader, "Service_Status")
            };
        }

        /// <summary>
        /// StartDate and EndDate use DbHelper.ToDateTime, not the nullable reader, so how a NULL
        /// date comes back depends on that helper.
        /// </summary>
        private static TenantServiceMapping GetTenantServiceMappingFromReader(IDataReader tenantServiceReader)
        {
            return new TenantServiceMapping()
            {
                TenantServiceMappingId = tenantServiceReader["TenantServiceMapping_Id"].ToString(),
                TenantId = tenantServiceReader["TenantServiceMapping_TenantId"].ToString(),
                ServiceId = tenantServiceReader["TenantServiceMapping_ServiceId"].ToString(),
                StartDate = DbHelper.ToDateTime(tenantServiceReader, "TenantServiceMapping_StartDate"),
                EndDate = DbHelper.ToDateTime(tenantServiceReader, "TenantServiceMapping_EndDate"),
                CreatedBy = tenantServiceReader["TenantServiceMapping_CreatedBy"].ToString(),
                CreatedOn = DbHelper.ToDateTime(tenantServiceReader, "TenantServiceMapping_CreatedOn"),
                UpdatedBy = tenantServiceReader["TenantServiceMapping_UpdatedBy"].ToString(),
                UpdatedOn = DbHelper.ToDateTime(tenantServiceReader, "TenantServiceMapping_UpdatedOn"),
                Status = DbHelper.ToBool(tenantServiceReader, "TenantServiceMapping_Status")

            };
        }

        /// <summary>
        /// FeatureModuleCode is the grouping key in GetFeatureByModuleIds, and FeatureCode the key
        /// within a module.
        /// </summary>
        private static NorbeVex.Model.LicenseManagement.Feature GetFeatureDetailsFromReader(IDataReader featureReader)
        {
            return new NorbeVex.Model.LicenseManagement.Feature()
            {
                FeatureCode = featureReader["Feature_Code"].ToString(),
                FeatureName = featureReader["Feature_Name"].ToString(),
                FeatureModuleCode = featureReader["Feature_ModuleCode"].ToString(),
                CreatedBy = featureReader["Feature_CreatedBy"].ToString(),
                CreatedOn = DbHelper.ToDateTime(featureReader, "Feature_CreatedOn"),
                UpdatedBy = featureReader["Feature_UpdatedBy"].ToString(),
                UpdatedOn = DbHelper.ToDateTime(featureReader, "Feature_UpdatedOn"),
                Status = DbHelper.ToBool(featureReader, "Feature_Status")
            };
        }

        /// <summary>
        /// Needs UsageType_Name, so the query must include the join to UsageType, as
        /// GetUsageByModuleIds does.
        /// </summary>
        private static NorbeVex.Model.LicenseManagement.Usage GetUsageDetailsFromReader(IDataReader usageReader)
        {
            return new NorbeVex.Model.LicenseManagement.Usage()
            {
                UsageCode = usageReader["Usage_Code"].ToString(),
                UsageModuleCode = usageReader["Usage_ModuleCode"].ToString(),
                UsageName = usageReader["Usage_Name"].ToString(),
                UsageTypeCode = usageReader["Usage_UsageTypeCode"].ToString(),
                UsageTypeName = usageReader["UsageType_Name"].ToString(),
                Threshold = DbHelper.ToDouble(usageReader, "Usage_Threshold"),
                CanGenerateInvoice = DbHelper.ToBool(usageReader, "Usage_CanGenerateInvoice"),
                Status = DbHelper.ToBool(usageReader, "Usage_Status"),
                CreatedBy = usageReader["Usage_CreatedBy"].ToString(),
                CreatedOn = DbHelper.ToDateTime(usageReader, "Usage_CreatedOn"),
                UpdatedBy = usageReader["Usage_UpdatedBy"].ToString(),
                UpdatedOn = DbHelper.ToDateTime(usageReader, "Usage_UpdatedOn")
            };
        }

        /// <summary>
        /// Loads the packages of one tenant, excluding licensePackageId, ordered by name. Their
        /// services, modules, features and usages are then fetched with one query per kind for all
        /// packages together, rather than once per package.
        /// </summary>
        private static Dictionary<string, PackageDetails> GetAllLicensePackageDetails(bool filterActive, string licensePackageId, string tenantId)
        {
            // Keyed by package id.
            Dictionary<string, PackageDetails> packageDetails = new Dictionary<string, PackageDetails>();
            // All the tenant's packages except the skipped id; the status filter is added only on
            // request.
            string query = "select * from LicensePackage where LicensePackage_ID != @packageId and LicensePackage_TenantId = @tenantId";
            // With filterActive false, soft-deleted packages and their soft-deleted child rows are
            // both included.
            if (filterActive)
            {
                query += " and LicensePackage_Status = 1 ";
            }
            // Orders the package rows by name before they are added.
            query += " order by LicensePackage_Name ";
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query;
            dbCmd.CommandType = CommandType.Text;
            // The skipped id, normally the unrestricted package id passed in by the public
            // wrappers.
            DbHelper.AddParameter("@packageId", licensePackageId, db, dbCmd);
            // Only this tenant's packages are loaded.
            DbHelper.AddParameter("@tenantId", tenantId, db, dbCmd);
            using (IDataReader licensePackageReader = db.ExecuteReader(dbCmd))
            {
                // One PackageDetails per package row.
                while (licensePackageReader.Read())
                {
                    // Maps only the package's own columns; children are attached after the reader
                    // closes.
                    PackageDetails currentLicensePackage = GetPackageDetailsFromReader(licensePackageReader);
                    // Add throws if two rows share a package id.
                    packageDetails.Add(currentLicensePackage.PackageId, currentLicensePackage);
                }
            }

            // With no packages the four child queries are skipped and an empty dictionary is
            // returned.
            if (packageDetails.Count > 0)
            {
                // The package ids become the IN list of all four child queries.
                string[] packageIds = packageDetails.Keys.ToArray();
                // The ids are joined with "','" and split back on the same separator by the
                // Get...ByPackageIds helpers. For example, ids "A" and "B" become "A','B" and then
                // split back into ["A", "B"]. An id that itself contains "','" would split
                // wrongly.
                string packageIdClubbed = string.Join("','", packageIds);

                // isAssignable is false, so only possessed child rows are loaded, as in
                // GetPackageDetailsByPackageId.
                Dictionary<string, Dictionary<string, PackageService>> servicePackageDictionary = GetServiceDetailsByPackageIds(packageIdClubbed, filterActive, false);

                // Same package ids and filters for modules.
                Dictionary<string, Dictionary<string, PackageModule>> modulePackageDictionary = GetModuleDetailsByPackageIds(packageIdClubbed, filterActive, false);
                Dictionary<string, Dictionary<string, PackageFeature>> featurePackageDictionary = GetFeatureDetailsByPackageIds(packageIdClubbed, filterActive, false);
                Dictionary<string, Dictionary<string, PackageUsage>> usagePackageDictionary = GetUsageDetailsByPackageIds(packageIdClubbed, filterActive, false);

                // Each package takes its slice of the four grouped dictionaries; a package with no
                // child rows gets none.
                foreach (string id in packageIds)
                {
                    // Attaches children in place on the dictionary's own PackageDetails object.
                    AssignPackageDetails(packageDetails[id], servicePackageDictionary, modulePackageDictionary, featurePackageDictionary, usagePackageDictionary, id);
                }

            }

            // Package ids mapped to fully assembled package details.
            return packageDetails;
        }

        /// <summary>
        /// Nothing is attached unless the package has at least one module row. Features, usages and
        /// services are attached only inside that branch.
        /// </summary>
        private static void AssignPackageDetails(PackageDetails packageDetails, Dictionary<string, Dictionary<string, PackageService>> packageServiceDictionary, Dictionary<string, Dictionary<string, PackageModule>> packageModuleDictionary, Dictionary<string, Dictionary<string, PackageFeature>> packageFeatureDictionary, Dictionary<string, Dictionary<string, PackageUsage>> packageUsageDictionary, string packageId)
        {
            // No module rows for the package means no children are attached at all.
            if (packageModuleDictionary.ContainsKey(packageId))
            {
                // The module dictionary receives features and usages below.
                Dictionary<string, PackageModule> tempmodulePackageDictionary = packageModuleDictionary[packageId];
                // Set before services are processed, since services read it back from
                // packageDetails.
                packageDetails.PacakageModuleDetails = tempmodulePackageDictionary;
                // Features are attached to modules before the flat feature dictionary is set, and
                // GetFeatureDetailsForModule fills FeatureName on the same PackageFeature objects.
                if (packageFeatureDictionary.ContainsKey(packageId))
                {
                    // Fills each module's FeatureDetails and the features' names from
                    // configuration.
                    GetFeatureDetailsForModule(tempmodulePackageDictionary, packageFeatureDictionary[packageId]);
                    // The flat feature dictionary holds every package feature, attached to a
                    // module or not.
                    packageDetails.PacakgeFeatureDetails = packageFeatureDictionary[packageId];
                }

                // GetUsageDetailsForModule copies names, type, threshold and invoice flag from
                // configuration onto the same PackageUsage objects that are then set as
                // PackageUsageDetails.
                if (packageUsageDictionary != null && packageUsageDictionary.ContainsKey(packageId))
                {
                    // Enriches and attaches usages to their modules.
                    GetUsageDetailsForModule(tempmodulePackageDictionary, packageUsageDictionary[packageId]);
                    packageDetails.PackageUsageDetails = packageUsageDictionary[packageId];
                }

                // Services come last and read packageDetails.PacakageModuleDetails, which was set
                // above.
                if (packageServiceDictionary.ContainsKey(packageId))
                {
                    // Attaches modules to services by comparing each module's ServiceId with the
                    // service code.
                    GetModuleDetailsForService(packageServiceDictionary[packageId], packageDetails.PacakageModuleDetails);
                    packageDetails.PackageServiceDetails = packageServiceDictionary[packageId];
                }
            }
        }

        /// <summary>
        /// Loads the service links of one or more packages, grouped by package id and then by
        /// service code. packageIds is one id or several joined with "','" as built in
        /// GetAllLicensePackageDetails.
        /// </summary>
        private static Dictionary<string, Dictionary<string, PackageService>> GetServiceDetailsByPackageIds(string packageIds, bool filterActive, bool isAssignable)
        {
            // A single id contains no separator and passes through as a one-element array. A null
            // string gives an empty array, so the query gets the empty IN literal.
            string[] packageIdList = packageIds == null ? new string[0] : packageIds.Split(new[] { "','" }, StringSplitOptions.None);
            // Outer key package id, inner key service code.
            Dictionary<string, Dictionary<string, PackageService>> servicePackageDictionary
                = new Dictionary<string, Dictionary<string, PackageService>>();
            StringBuilder query = new StringBuilder();
            // Service_Name is the service id column again, under an alias; no name is looked up in
            // a services table here.
            query
                .Append("select LPS.LicensePackageService_ID,LPS.LicensePackageService_LicensepackageID,")
                .Append(" LPS.LicensePackageService_ServiceID,LPS.LicensePackageService_IsPossessed,")
                .Append(" LPS.LicensePackageService_IsAssignable,LPS.LicensePackageService_ServiceID AS Service_Name,")
                .Append(" LPS.LicensePackageService_CreatedOn,LPS.LicensePackageService_CreatedBy,")
                .Append(" LPS.LicensePackageService_UpdatedBy,LPS.LicensePackageService_UpdatedOn,")
                .Append(" LPS.LicensePackageService_Status from LicensePackageService as LPS")
                .Append(" where LPS.LicensePackageService_LicensepackageID in (" + GetInClause("@packageId", packageIdList) + ") ");
            // IsAssignable selects assignable rows; otherwise only possessed rows are returned.
            // The two sets are never combined in one call.
            if (isAssignable)
            {
                // Assignable links only.
                query.Append(" and LPS.LicensePackageService_IsAssignable = 1 ");
            }
            else
            {
                // Possessed links only.
                query.Append(" and LPS.LicensePackageService_IsPossessed = 1 ");
            }
            // filterActive only adds the status test; without it soft-deleted links are returned
            // too.
            if (filterActive)
            {
                query.Append(" and LPS.LicensePackageService_Status =1");
            }

            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query.ToString();
            dbCmd.CommandType = CommandType.Text;
            // Names and values from the same packageIdList as the IN clause.
            AddInParameters("@packageId", packageIdList, db, dbCmd);
            // Holds the inner dictionary created for a package's first row.
            Dictionary<string, PackageService> tempDictionary = null;
            PackageService tempPackageService = null;
            using (IDataReader serviceReader = db.ExecuteReader(dbCmd))
            {
                // Rows are grouped as they arrive; no ORDER BY is needed.
                while (serviceReader.Read())
                {
                    // The flags go through ToString and Convert.ToBoolean: a bit column prints
                    // "True" or "False", which parses, while a NULL prints empty and throws.
                    tempPackageService = new PackageService()
                    {
                        PackageId = serviceReader["LicensePackageService_LicensepackageID"].ToString(),
                        PackageServiceId = serviceReader["LicensePackageService_ID"].ToString(),
                        ServiceCode = serviceReader["LicensePackageService_ServiceID"].ToString(),
                        ServiceName = serviceReader["Service_Name"].ToString(),
                        IsPossessed = Convert.ToBoolean(serviceReader["LicensePackageService_IsPossessed"].ToString(), CultureInfo.InvariantCulture),
                        IsAssignable = Convert.ToBoolean(serviceReader["LicensePackageService_IsAssignable"].ToString(), CultureInfo.InvariantCulture)
                    };
                    // Groups rows by package id and then by service code. A second row with the
                    // same code in the same package makes Add throw.
                    if (servicePackageDictionary != null && servicePackageDictionary.Keys.Contains(tempPackageService.PackageId))
                    {
                        // An existing package group gets the service added.
                        servicePackageDictionary[tempPackageService.PackageId].Add(tempPackageService.ServiceCode, tempPackageService);
                    }
                    else
                    {
                        // A new package group starts here.
                        tempDictionary = new Dictionary<string, PackageService>();
                        // An empty service code is skipped only for the first row of a package;
                        // the package key is still created so the package appears in the result.
                        if (!String.IsNullOrEmpty(tempPackageService.ServiceCode))
                        {
                            tempDictionary.Add(tempPackageService.ServiceCode, tempPackageService);
                        }
                        // The package key is added even if the inner dictionary stayed empty.
                        servicePackageDictionary.Add(tempPackageService.PackageId, tempDictionary);
                    }
                }
            }
            // Package ids mapped to their service links.
            return servicePackageDictionary;
        }

        /// <summary>
        /// Same grouping as GetServiceDetailsByPackageIds for LicensePackageModule rows: package
        /// id, then module code.
        /// </summary>
        private static Dictionary<string, Dictionary<string, PackageModule>> GetModuleDetailsByPackageIds(string packageIds, bool filterActive, bool isAssignable)
        {
            // One id or several joined with "','"; a null string gives an empty list.
            string[] packageIdList = packageIds == null ? new string[0] : packageIds.Split(new[] { "','" }, StringSplitOptions.None);
            Dictionary<string, Dictionary<string, PackageModule>> modulePackageDictionary
                = new Dictionary<string, Dictionary<string, PackageModule>>();
            StringBuilder query = new StringBuilder();
            // Module_Name is the module id again, under an alias; no module name is looked up
            // here.
            query
                .Append("select LPM.LicensePackageModule_ID,LPM.LicensePackageModule_LicensepackageID,")
                .Append(" LPM.LicensePackageModule_ModuleID,LPM.LicensePackageModule_IsPossessed,")
                .Append(" LPM.LicensePackageModule_IsAssignable,LicensePackageModule_ModuleID AS Module_Name,")
                .Append(" LPM.LicensePackageModule_CreatedOn,LPM.LicensePackageModule_CreatedBy,")
                .Append(" LPM.LicensePackageModule_UpdatedBy,LPM.LicensePackageModule_UpdatedOn,")
                .Append(" LPM.LicensePackageModule_Status from LicensePackageModule as LPM ")
                .Append(" where LPM.LicensePackageModule_LicensepackageID in (" + GetInClause("@packageId", packageIdList) + ")");
            // Assignable modules only; otherwise possessed modules only.
            if (isAssignable)
            {
                query.Append(" and LPM.LicensePackageModule_IsAssignable = 1");
            }
            else
            {
                query.Append(" and LPM.LicensePackageModule_IsPossessed = 1");
            }
            if (filterActive)
            {
                query.Append(" and LPM.LicensePackageModule_Status =1 ");
            }

            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query.ToString();
            dbCmd.CommandType = CommandType.Text;
            // Names and values from the same packageIdList as the IN clause.
            AddInParameters("@packageId", packageIdList, db, dbCmd);
            Dictionary<string, PackageModule> tempDictionary = null;
            PackageModule tempPackageModule = null;
            using (IDataReader moduleReader = db.ExecuteReader(dbCmd))
            {

                while (moduleReader.Read())
                {
                    // ServiceId is set to null for every module built here.
                    tempPackageModule = new PackageModule()
                    {
                        PackageId = moduleReader["LicensePackageModule_LicensepackageID"].ToString(),
                        PackageModuleId = moduleReader["LicensePackageModule_ID"].ToString(),
                        ModuleCode = moduleReader["LicensePackageModule_ModuleID"].ToString(),
                        ModuleName = moduleReader["Module_Name"].ToString(),
                        ServiceId = null,
                        IsPossessed = Convert.ToBoolean(moduleReader["LicensePackageModule_IsPossessed"].ToString(), CultureInfo.InvariantCulture),
                        IsAssignable = Convert.ToBoolean(moduleReader["LicensePackageModule_IsAssignable"].ToString(), CultureInfo.InvariantCulture)
                    };
                    // An existing package key gets the module added; a new key gets a fresh inner
                    // dictionary.
                    if (modulePackageDictionary != null && modulePackageDictionary.Keys.Contains(tempPackageModule.PackageId))
                    {
                        modulePackageDictionary[tempPackageModule.PackageId].Add(tempPackageModule.ModuleCode, tempPackageModule);
                    }
                    else
                    {
                        tempDictionary = new Dictionary<string, PackageModule>();
                        // As in the service loader, a blank module code on a package's first row
                        // still creates the package key.
                        if (!String.IsNullOrEmpty(tempPackageModule.ModuleCode))
                        {
                            tempDictionary.Add(tempPackageModule.ModuleCode, tempPackageModule);
                        }
                        // The package key is added even with an empty inner dictionary.
                        modulePackageDictionary.Add(tempPackageModule.PackageId, tempDictionary);
                    }
                }
            }
            return modulePackageDictionary;
        }

        /// <summary>
        /// Loads the package feature links, grouped by package id and then by feature id.
        /// </summary>
        private static Dictionary<string, Dictionary<string, PackageFeature>> GetFeatureDetailsByPackageIds(string packageIds, bool filterActive, bool isAssignable)
        {
            // One id or several joined with "','"; a null string gives an empty list.
            string[] packageIdList = packageIds == null ? new string[0] : packageIds.Split(new[] { "','" }, StringSplitOptions.None);
            Dictionary<string, Dictionary<string, PackageFeature>> featurePackageDictionary
                = new Dictionary<string, Dictionary<string, PackageFeature>>();
            StringBuilder query = new StringBuilder();
            // SELECT * here, unlike the service and module loaders, so the mapping below reads
            // columns by name from the full row.
            query
                .Append("select * from LicensePackageFeature as LPF ")
                .Append(" where LicensePackageFeature_LicensePackageID in (" + GetInClause("@packageId", packageIdList) + ")");
            // Assignable features only; otherwise possessed features only.
            if (isAssignable)
            {
                query.Append(" and LPF.LicensePackageFeature_IsAssignable = 1");
            }
            else
            {
                query.Append(" and LPF.LicensePackageFeature_IsPossessed = 1");
            }
            if (filterActive)
            {
                query.Append(" and LPF.LicensePackageFeature_Status = 1");
            }

            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query.ToString();
            dbCmd.CommandType = CommandType.Text;
            // Names and values from the same packageIdList as the IN clause.
            AddInParameters("@packageId", packageIdList, db, dbCmd);
            Dictionary<string, PackageFeature> tempDictionary = null;
            PackageFeature tempPackageFeature = null;
            using (IDataReader featureReader = db.ExecuteReader(dbCmd))
            {
                while (featureReader.Read())
                {
                    // ModuleId and FeatureName start empty; GetFeatureDetailsForModule later fills
                    // FeatureName from configuration, while ModuleId stays empty.
                    tempPackageFeature = new PackageFeature()
                    {
                        PackageFeatureId = featureReader["LicensePackageFeature_ID"].ToString(),
                        PackageId = featureReader["LicensePackageFeature_LicensePackageID"].ToString(),
                        ModuleId = string.Empty,
                        FeatureId = featureReader["LicensePackageFeature_FeatureID"].ToString(),
                        IsPossessed = Convert.ToBoolean(featureReader["LicensePackageFeature_IsPossessed"].ToString(), CultureInfo.InvariantCulture),
                        IsAssignable = Convert.ToBoolean(featureReader["LicensePackageFeature_IsAssignable"].ToString(), CultureInfo.InvariantCulture),
                        FeatureName = string.Empty
                    };

                    // An existing package group gets the feature added under its feature id.
                    if (featurePackageDictionary != null && featurePackageDictionary.Keys.Contains(tempPackageFeature.PackageId))
                    {
                        featurePackageDictionary[tempPackageFeature.PackageId].Add(tempPackageFeature.FeatureId, tempPackageFeature);
                    }
                    else
                    {
                        tempDictionary = new Dictionary<string, PackageFeature>();
                        // The first-row guard tests PackageFeatureId, the row id, rather than the
                        // feature id used as the key.
                        if (!String.IsNullOrEmpty(tempPackageFeature.PackageFeatureId))
                        {
                            // Keyed by FeatureId, the value matched against configured feature
                            // codes later.
                            tempDictionary.Add(tempPackageFeature.FeatureId, tempPackageFeature);
                        }
                        // The package key is added even with an empty inner dictionary.
                        featurePackageDictionary.Add(tempPackageFeature.PackageId, tempDictionary);
                    }
                }
            }
            return featurePackageDictionary;
        }

        /// <summary>
        /// Loads the package usage links, grouped by package id and then by usage code, including
        /// capacities and flags.
        /// </summary>
        private static Dictionary<string, Dictionary<string, PackageUsage>> GetUsageDetailsByPackageIds(string packageIds, bool filterActive, bool isAssignable)
        {
            // One id or several joined with "','"; a null string gives an empty list.
            string[] packageIdList = packageIds == null ? new string[0] : packageIds.Split(new[] { "','" }, StringSplitOptions.None);
            Dictionary<string, Dictionary<string, PackageUsage>> usagePackageDictionary = new Dictionary<string, Dictionary<string, PackageUsage>>();
            // SELECT * over LicensePackageUsage; columns are read by name below.
            StringBuilder query = new StringBuilder("SELECT * FROM LicensePackageUsage AS LPU");
            query.Append(" WHERE LPU.LicensePackageUsage_LicensePackageID IN (" + GetInClause("@packageId", packageIdList) + ") ");
            // Assignable usages only; otherwise possessed usages only.
            if (isAssignable)
            {
                query.Append(" and LPU.LicensePackageUsage_IsAssignable = 1");
            }
            else
            {
                query.Append(" and LPU.LicensePackageUsage_IsPossessed = 1");
            }
            if (filterActive)
            {
                query.Append(" and LPU.LicensePackageUsage_Status = 1");
            }
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query.ToString();
            dbCmd.CommandType = CommandType.Text;
            // Names and values from the same packageIdList as the IN clause.
            AddInParameters("@packageId", packageIdList, db, dbCmd);
            Dictionary<string, PackageUsage> tempDictionary = null;
            PackageUsage tempPackageUsage = null;
            using (IDataReader usageReader = db.ExecuteReader(dbCmd))
            {
                while (usageReader.Read())
                {
                    // IsAssignable, IsPossessed, CreatedOn and Status are converted straight from
                    // the column value, without the string step of the other loaders, so a NULL in
                    // any of them throws.
                    tempPackageUsage = new PackageUsage
                    {
                        PackageusageId = usageReader["LicensePackageUsage_ID"].ToString(),
                        PackageId = usageReader["LicensePackageUsage_LicensePackageID"].ToString(),
                        UsageCode = usageReader["LicensePackageUsage_UsageCode"].ToString(),
                        CreatedBy = usageReader["LicensePackageUsage_CreatedBy"].ToString(),
                        IsAssignable = Convert.ToBoolean(usageReader["LicensePackageUsage_IsAssignable"], CultureInfo.InvariantCulture),
                        IsPossessed = Convert.ToBoolean(usageReader["LicensePackageUsage_IsPossessed"], CultureInfo.InvariantCulture),
                        CreatedOn = Convert.ToDateTime(usageReader["LicensePackageUsage_CreatedOn"]),
                        UpdatedBy = usageReader["LicensePackageUsage_UpdatedBy"].ToString(),
                        Status = Convert.ToBoolean(usageReader["LicensePackageUsage_Status"], CultureInfo.InvariantCulture)
                    };
                    // A NULL column reads as DBNull, whose ToString is empty, so the nullable
                    // property stays unset instead of Convert throwing.
                    if (!string.IsNullOrEmpty(usageReader["LicensePackageUsage_MinCap"].ToString()))
                        tempPackageUsage.MinimumCapacity = Convert.ToDouble(usageReader["LicensePackageUsage_MinCap"], CultureInfo.InvariantCulture);
                    // A NULL maximum leaves MaximumCapacity unset.
                    if (!string.IsNullOrEmpty(usageReader["LicensePackageUsage_MaxCap"].ToString()))
                        tempPackageUsage.MaximumCapacity =
                            Convert.ToDouble(usageReader["LicensePackageUsage_MaxCap"], CultureInfo.InvariantCulture);
                    if (!string.IsNullOrEmpty(usageReader["LicensePackageUsage_NumberPurchased"].ToString()))
                        tempPackageUsage.NumberPurchased =
                            Convert.ToInt32(usageReader["LicensePackageUsage_NumberPurchased"], CultureInfo.InvariantCulture);
                    if (!string.IsNullOrEmpty(usageReader["LicensePackageUsage_AllowOverUsage"].ToString()))
                        tempPackageUsage.AllowOverUsage =
                            Convert.ToBoolean(usageReader["LicensePackageUsage_AllowOverUsage"], CultureInfo.InvariantCulture);
                    if (!string.IsNullOrEmpty(usageReader["LicensePackageUsage_UpdatedOn"].ToString()))
                        tempPackageUsage.UpdatedOn = Convert.ToDateTime(usageReader["LicensePackageUsage_UpdatedOn"]);
                    // An existing package group gets the usage added; a duplicate usage code in
                    // one package makes Add throw.
                    if (usagePackageDictionary != null && usagePackageDictionary.Keys.Contains(tempPackageUsage.PackageId))
                    {
                        usagePackageDictionary[tempPackageUsage.PackageId].Add(tempPackageUsage.UsageCode, tempPackageUsage);
                    }
                    else
                    {
                        // Unlike the service, module and feature loaders, the first usage row of a
                        // package is always added, even when its code is empty.
                        tempDictionary = new Dictionary<string, PackageUsage>() { { tempPackageUsage.UsageCode, tempPackageUsage } };
                        // The new package key with its first usage.
                        usagePackageDictionary.Add(tempPackageUsage.PackageId, tempDictionary);
                    }
                }
            }
            return usagePackageDictionary;
        }

        /// <summary>
        /// To update the LicensePackageModule in to PackageModuleDetails
        /// </summary>
        /// <param name="packageServiceDictionary"></param>
        /// <param name="packageModuleDictionary"></param>
        private static void GetModuleDetailsForService(Dictionary<string, PackageService> packageServiceDictionary, Dictionary<string, PackageModule> packageModuleDictionary)
        {
            // Does nothing unless both dictionaries exist. For each service key it scans every
            // module, so the work grows with services times modules.
            if (packageServiceDictionary != null && packageModuleDictionary != null)
            {
                // Service codes are the keys matched against module ServiceIds.
                foreach (string key in packageServiceDictionary.Keys)
                {
                    // Every module of the package is tested against each service.
                    foreach (PackageModule module in packageModuleDictionary.Values)
                    {
                        // A module is attached to a service only when its ServiceId equals the
                        // service code key.
                        if (key == module.ServiceId)
                        {
                            // ModuleDetails is created on first need, so a service with no
                            // matching module keeps a null ModuleDetails.
                            if (packageServiceDictionary[key].ModuleDetails == null)
                            {
                                packageServiceDictionary[key].ModuleDetails = new Dictionary<string, PackageModule>();
                            }
                            // Add throws if the same module code is attached twice to one service.
                            packageServiceDictionary[key].ModuleDetails.Add(module.ModuleCode, module);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// To update the FeatureDetails in to PackageModuleDetails
        /// </summary>
        /// <param name="packageModuleDictionary"></param>
        /// <param name="packageFeatureDictionary"></param>
        private static void GetFeatureDetailsForModule(Dictionary<string, PackageModule> packageModuleDictionary, Dictionary<string, PackageFeature> packageFeatureDictionary)
        {
            // Does nothing unless both dictionaries exist.
            if (packageModuleDictionary != null && packageFeatureDictionary != null)
            {
                // Feature names come from the configuration manager, not from the package tables.
                // A package feature is attached to every module whose configured feature list
                // contains its id.
                string[] moduleKeys = packageModuleDictionary.Keys.ToArray();
                // One configuration lookup for all module codes of the package.
                Dictionary<string, Dictionary<string, NorbeVex.Model.LicenseManagement.Feature>> features = new NorbeVex.Configuration.CelloConfigurationManager().GetFeatures(moduleKeys);
                // Each module of the package is checked against its configured features.
                foreach (string moduleCode in packageModuleDictionary.Keys)
                {
                    // A module unknown to configuration gets no features.
                    Dictionary<string, NorbeVex.Model.LicenseManagement.Feature> currentModuleFeature = (features.ContainsKey(moduleCode)) ? features[moduleCode] : null;
                    if (currentModuleFeature != null)
                    {
                        // Every package feature is tested against the module's configured feature
                        // list.
                        foreach (PackageFeature featureValue in packageFeatureDictionary.Values)
                        {
                            // Matching is by feature id against the configured feature codes.
                            if (currentModuleFeature.ContainsKey(featureValue.FeatureId))
                            {
                                // FeatureName is written on the shared PackageFeature, so the name
                                // also shows in the flat feature dictionary set by
                                // AssignPackageDetails.
                                featureValue.FeatureName = currentModuleFeature[featureValue.FeatureId].FeatureName;
                                if (packageModuleDictionary[moduleCode].FeatureDetails == null)
                                {
                                    packageModuleDictionary[moduleCode].FeatureDetails = new Dictionary<string, PackageFeature>();
                                }
                                // Add throws if the same feature id reaches one module twice.
                                packageModuleDictionary[moduleCode].FeatureDetails.Add(featureValue.FeatureId, featureValue);
                            }

                        }
                    }
                }

            }
        }

        /// <summary>
        /// To get the usage Details For Module
        /// </summary>
        /// <param name="packageModuleDictionary"></param>
        /// <param name="packageUsageDictionary"></param>
        private static void GetUsageDetailsForModule(Dictionary<string, PackageModule> packageModuleDictionary, Dictionary<string, PackageUsage> packageUsageDictionary)
        {
            // Does nothing unless both dictionaries exist.
            if (packageModuleDictionary != null && packageUsageDictionary != null)
            {
                // Module codes of the package, used for the lookup and the loop.
                string[] moduleKeys = packageModuleDictionary.Keys.ToArray();
                // One configuration lookup, then each package usage whose code is listed under a
                // module is enriched and attached to that module.
                Dictionary<string, Dictionary<string, NorbeVex.Model.LicenseManagement.Usage>> usages = new NorbeVex.Configuration.CelloConfigurationManager().GetUsages(moduleKeys);
                // Loops over the same array that was passed to the lookup.
                foreach (string moduleCode in moduleKeys)
                {
                    Dictionary<string, NorbeVex.Model.LicenseManagement.Usage> currentModuleUsage = (usages.ContainsKey(moduleCode)) ? usages[moduleCode] : null;
                    // Modules with no configured usages are skipped.
                    if (currentModuleUsage != null && currentModuleUsage.Count > 0)
                    {
                        // Every package usage is tested against the module's configured usages.
                        foreach (PackageUsage pu in packageUsageDictionary.Values)
                        {
                            string usageCode = pu.UsageCode;
                            // Matching is by usage code.
                            if (currentModuleUsage.ContainsKey(usageCode))
                            {
                                // Name, type, threshold and invoice flag come from configuration;
                                // the package row supplies the capacities and the purchased count.
                                pu.UsageName = currentModuleUsage[usageCode].UsageName;
                                pu.UsageTypeCode = currentModuleUsage[usageCode].UsageTypeCode;
                                pu.UsageTypeName = currentModuleUsage[usageCode].UsageTypeName;
                                // ModuleId is set from the configured usage, so after this call
                                // the usage carries its owning module code.
                                pu.ModuleId = currentModuleUsage[usageCode].UsageModuleCode;
                                pu.UsageThreshold = currentModuleUsage[usageCode].Threshold;
                                pu.CanGenerateInvoice = currentModuleUsage[usageCode].CanGenerateInvoice;
                                // UsageDetails is created on first need.
                                if (packageModuleDictionary[moduleCode].UsageDetails == null)
                                {
                                    packageModuleDictionary[moduleCode].UsageDetails = new Dictionary<string, PackageUsage>();
                                }
                                // Add throws if one module receives the same usage code twice.
                                packageModuleDictionary[moduleCode].UsageDetails.Add(pu.UsageCode, pu);
                            }
                        }
                    }
                }
            }
        }

        private static void PermanentDeleteLicenseChild(string packageId)
        {
            StringBuilder query = new StringBuilder();
            // Child rows are removed before the package row, which the caller deletes afterwards.
            query.Append("delete from LicensePackageFeature where LicensePackageFeature_LicensePackageID=@packageId; ");
            query.Append("delete from LicensePackageModule where LicensePackageModule_LicensepackageID=@packageId; ");
            query.Append("delete from LicensePackageUsage where LicensePackageUsage_LicensePackageID=@packageId; ");
            // Tenant licenses on this package are deleted outright, current ones included; their
            // LicenseModule, LicenseFeature and LicenseUsage rows are not part of this batch.
            query.Append("delete from TenantLicense where TenantLicense_LicensePackageId=@packageId; ");
            // Package settings are the last rows removed in the batch.
            query.Append("delete from PackageSetting where PackageSetting_PackageID=@packageId; ");
            NorbeVex.Library.DataAccessLayer.Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbCmd = db.DbProviderFactory.CreateCommand();
            dbCmd.CommandText = query.ToString();
            dbCmd.CommandType = CommandType.Text;
            DbParameter dbparam = db.DbProviderFactory.CreateParameter();
            dbparam.ParameterName = "@packageId";
            // One parameter serves all five statements in the batch.
            dbparam.Value = packageId;
            dbCmd.Parameters.Add(dbparam);
            // The affected row count is ignored.
            db.ExecuteNonQuery(dbCmd);
        }
        #endregion
        #region "Private methods"

        /// <summary>
        /// Builds the parameter list for an IN clause
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        private static string GetInClause(string prefix, string[] values)
        {
            // A null or empty list yields a quoted empty literal, so "IN (...)" stays valid SQL
            // and AddInParameters adds nothing.
            if (values == null || values.Length == 0)
            {
                return "''";
            }

            // Names are the prefix plus a zero-based index. For example, prefix "@packageId" with
            // 3 values gives "@packageId0,@packageId1,@packageId2". AddInParameters must be called
            // with the same prefix and the same array, so that each name gets a value.
            string[] names = new string[values.Length];
            // One name per value, so the count of names always equals the length of values.
            for (int index = 0; index < values.Length; index++)
            {
                // The invariant culture keeps the index digits plain on every server.
                names[index] = prefix + index.ToString(CultureInfo.InvariantCulture);
            }
            // Comma-separated, ready to sit inside IN ( ... ).
            return string.Join(",", names);
        }

        /// <summary>
        /// Converts a list of identifiers to their string form
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        private static string[] ToStringArray<T>(IEnumerable<T> values)
        {
            // A null input stays null, so the caller's null handling in GetInClause and
            // AddInParameters still applies.
            return values == null ? null : values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// Adds the parameters of an IN clause built by GetInClause
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="values"></param>
        /// <param name="db"></param>
        /// <param name="dbCmd"></param>
        private static void AddInParameters(string prefix, string[] values, NorbeVex.Library.DataAccessLayer.Database db, DbCommand dbCmd)
        {
            // Null means no parameters, matching GetInClause's '' literal; an empty array loops
            // zero times with the same effect.
            if (values == null)
            {
                return;
            }

            // Indices run from 0, the same numbering GetInClause uses for the names.
            for (int index = 0; index < values.Length; index++)
            {
                // A null element is bound as an empty string, so every generated name still gets a
                // value.
                DbHelper.AddParameter(prefix + index.ToString(CultureInfo.InvariantCulture), (object)values[index] ?? string.Empty, db, dbCmd);
            }
        }

        /// <summary>
        /// Returns the requested codes minus those already actively linked to the role.
        /// </summary>
        private static string[] GetValidatedServiceIdByRoleId(string roleId, string[] serviceId)
        {
            // Aliased as ServiceId so the loop below reads one column name.
            string selectQuery = "select RoleService_ServiceCode as ServiceId from RoleService where ";
            // The IN list is built from the same serviceId array that is filtered afterwards.
            selectQuery += " RoleService_RoleId=@roleId and RoleService_Status =1 and RoleService_ServiceCode in (" + GetInClause("@serviceId", serviceId) + ")";
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = db.DbProviderFactory.CreateCommand();
            cmd.CommandText = selectQuery;
            cmd.CommandType = CommandType.Text;
            DbParameter param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@roleId";
            param.Value = roleId;
            cmd.Parameters.Add(param);
            // Names and values from the same array as the IN clause.
            AddInParameters("@serviceId", serviceId, db, cmd);
            // serviceId must not be null, because ToList throws on null. Codes already actively
            // held by the role are removed, one occurrence per returned row, and the remainder is
            // returned for insertion.
            List<string> serviceIds = serviceId.ToList<string>();
            // Disposed once every returned code has been removed from the list.
            using (IDataReader reader = db.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // Each row removes one matching occurrence. For example, a request of A, B and
                    // C with A and C active leaves only B.
                    if (serviceIds.Contains(reader["ServiceId"].ToString()))
                    {
                        // List.Remove deletes the first occurrence only.
                        serviceIds.Remove(reader["ServiceId"].ToString());
                    }
                }
            }
            // Codes still to be inserted.
            return serviceIds.ToArray<string>();
        }

        /// <summary>
        /// Inserts one active role-service link with the current user and today's date, returning
        /// the new RoleService_Id.
        /// </summary>
        private static string InsertRoleService(string roleId, string serviceId)
        {

            // OUTPUT returns the new id as a one-row result.
            string insertQuery = "Insert into RoleService(RoleService_RoleId,RoleService_ServiceCode,RoleService_CreatedBy,RoleService_CreatedOn,RoleService_Status ) OUTPUT Inserted.RoleService_Id";
            insertQuery += " values (@roleId, @serviceId, @createdBy, @createdOn, @status);";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbcmd = db.DbProviderFactory.CreateCommand();
            dbcmd.CommandText = insertQuery;
            dbcmd.CommandType = CommandType.Text;
            DbParameter dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@roleId";
            dbParam.Value = roleId;
            dbcmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@serviceId";
            dbParam.Value = serviceId;
            dbcmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@createdBy";
            dbParam.Value = UserIdentity.UserId;
            dbcmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@createdOn";
            // Date only, as for the tenant service mapping audit dates.
            dbParam.Value = DateTime.Now.Date;
            dbcmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@status";
            // Every new link is stored as active.
            dbParam.Value = true;
            dbcmd.Parameters.Add(dbParam);
            // Returns the new row id from OUTPUT. An empty result is treated as a failure by
            // UpdateRoleServices.
            return db.ExecuteScalar(dbcmd).ToString();
        }

        /// <summary>
        /// Same filtering as the role variant, against UserService.
        /// </summary>
        private static string[] GetValidatedServiceIdByUserId(string userId, string[] serviceId)
        {
            string selectQuery = "select UserService_ServiceCode as ServiceId from UserService where ";
            // Only the user's active links to the listed codes are returned.
            selectQuery += " UserService_UserId=@userId and UserService_Status =1 and UserService_ServiceCode in (" + GetInClause("@serviceId", serviceId) + ")";
            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand cmd = db.DbProviderFactory.CreateCommand();
            cmd.CommandText = selectQuery;
            cmd.CommandType = CommandType.Text;
            DbParameter param = db.DbProviderFactory.CreateParameter();
            param.ParameterName = "@userId";
            param.Value = userId;
            cmd.Parameters.Add(param);
            // Names and values from the same array as the IN clause.
            AddInParameters("@serviceId", serviceId, db, cmd);
            // serviceId must not be null. Codes the user already holds actively are removed, and
            // the remainder is returned for insertion.
            List<string> serviceIds = serviceId.ToList<string>();
            using (IDataReader reader = db.ExecuteReader(cmd))
            {
                while (reader.Read())
                {
                    // Each row removes one matching occurrence from the requested list.
                    if (serviceIds.Contains(reader["ServiceId"].ToString()))
                    {
                        serviceIds.Remove(reader["ServiceId"].ToString());
                    }
                }
            }
            // Codes still to be inserted for the user.
            return serviceIds.ToArray<string>();
        }

        /// <summary>
        /// Inserts one active user-service link with the current user and today's date.
        /// </summary>
        private static string InsertUserService(string userId, string serviceId)
        {

            // OUTPUT returns the new UserService_Id.
            string insertQuery = "Insert into UserService(UserService_UserId,UserService_ServiceCode,UserService_CreatedBy,UserService_CreatedOn,UserService_Status ) OUTPUT Inserted.UserService_Id";
            insertQuery += " values (@UserId, @serviceId, @createdBy, @createdOn, @status);";

            Database db = CelloDbFactory.CreateDataBase(GetConnectionStringName());
            DbCommand dbcmd = db.DbProviderFactory.CreateCommand();
            dbcmd.CommandText = insertQuery;
            dbcmd.CommandType = CommandType.Text;
            DbParameter dbParam = db.DbProviderFactory.CreateParameter();
            // Parameter names are matched without regard to case, so @userId binds the @UserId
            // placeholder in the SQL.
            dbParam.ParameterName = "@userId";
            // The user the link belongs to.
            dbParam.Value = userId;
            dbcmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@serviceId";
            dbParam.Value = serviceId;
            dbcmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@createdBy";
            dbParam.Value = UserIdentity.UserId;
            dbcmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@createdOn";
            // Date only, time of day dropped.
            dbParam.Value = DateTime.Now.Date;
            dbcmd.Parameters.Add(dbParam);
            dbParam = db.DbProviderFactory.CreateParameter();
            dbParam.ParameterName = "@status";
            dbParam.Value = true;
            dbcmd.Parameters.Add(dbParam);
            // Returns the new UserService_Id read from the OUTPUT row through ExecuteScalar.
            return db.ExecuteScalar(dbcmd).ToString();
        }

        /// <summary>
        /// Returns All Packages Info with Services
        /// </summary>
        /// <returns></returns>
        private static PackageDetails GetUnRestrictedPackage()
        {
            // Built in memory on every call. The package-level ids are new GUIDs each time, so
            // they are not stable across calls and match no database row. It possesses and may
            // assign every configured module, feature and usage, with over-usage allowed and both
            // capacities set to 0.0.
            PackageDetails packageDetails = new PackageDetails()
            {
                ExpiryDays = 0,
                IsEvaluation = false,
                IntegrateForBilling = false,
                PackageName = "Product Admin Tenant Package",
                PackageId = UnRestrictedPackageId,
                PackageDescription = "Product admin tenant package contians all modules/features",
                Status = true,
            };

            // Module, feature and usage definitions come from the configuration manager, not from
            // the package tables.
            NorbeVex.Configuration.CelloConfigurationManager cmm = new NorbeVex.Configuration.CelloConfigurationManager();
            // Every configured module becomes part of the package.
            Dictionary<string, NorbeVex.Model.LicenseManagement.Module> modules = cmm.GetAllModules();
            // The module codes drive both configuration lookups below.
            string[] modulecodes = modules.Keys.ToArray();
            // Features are requested once for all module codes.
            Dictionary<string, Dictionary<string, NorbeVex.Model.LicenseManagement.Feature>> moduleFeatures = cmm.GetFeatures(modulecodes);
            // Usages are requested once for all module codes.
            Dictionary<string, Dictionary<string, NorbeVex.Model.LicenseManagement.Usage>> moduleUsages = cmm.GetUsages(modulecodes);
            // The three flat dictionaries start empty, so a configuration with no modules gives a
            // package with empty but non-null collections.
            packageDetails.PacakageModuleDetails = new Dictionary<string, PackageModule>();
            packageDetails.PacakgeFeatureDetails = new Dictionary<string, PackageFeature>();
            packageDetails.PackageUsageDetails = new Dictionary<string, PackageUsage>();
            // One PackageModule per configured module, with its own feature and usage
            // dictionaries.
            foreach (NorbeVex.Model.LicenseManagement.Module module in modules.Values)
            {
                // A module without configured features still gets an empty FeatureDetails
                // dictionary.
                Dictionary<string, PackageFeature> features = new Dictionary<string, PackageFeature>();
                Dictionary<string, PackageUsage> usages = new Dictionary<string, PackageUsage>();
                // Null-safe: a missing feature map or module entry leaves the dictionary empty.
                if (moduleFeatures != null && moduleFeatures.ContainsKey(module.ModuleCode))
                    foreach (KeyValuePair<string, NorbeVex.Model.LicenseManagement.Feature> fval in moduleFeatures[module.ModuleCode])
                    {
                        // Each feature is keyed by its configured code, marked possessed and
                        // assignable, and given a fresh GUID as its package-feature id.
                        features.Add(fval.Key, new PackageFeature()
                        {
                            FeatureId = fval.Key,
                            FeatureName = fval.Value.FeatureName,
                            ModuleId = module.ModuleCode,
                            PackageFeatureId = Guid.NewGuid().ToString(),
                            IsAssignable = true,
                            IsPossessed = true,
                            PackageId = UnRestrictedPackageId,
                            CreatedBy = "Admin",
                            CreatedOn = DateTime.Now,
                            Status = true
                        });
                    }
                // Null-safe in the same way for usages.
                if (moduleUsages != null && moduleUsages.ContainsKey(module.ModuleCode))
                    foreach (KeyValuePair<string, NorbeVex.Model.LicenseManagement.Usage> uval in moduleUsages[module.ModuleCode])
                    {
                        // Each usage is keyed by its configured code and takes its name, type,
                        // threshold and invoice flag from configuration.
                        usages.Add(uval.Key, new PackageUsage()
                        {
                            PackageusageId = Guid.NewGuid().ToString(),
                            PackageId = UnRestrictedPackageId,
                            ModuleId = module.ModuleCode,
                            IsAssignable = true,
                            IsPossessed = true,
                            AllowOverUsage = true,
                            UsageCode = uval.Key,
                            UsageName = uval.Value.UsageName,
                            UsageTypeCode = uval.Value.UsageTypeCode,
                            UsageTypeName = uval.Value.UsageTypeName,
                            UsageThreshold = uval.Value.Threshold,
                            CanGenerateInvoice = uval.Value.CanGenerateInvoice,
                            MaximumCapacity = 0.0,
                            MinimumCapacity = 0.0,
                            CreatedBy = "Admin",
                            CreatedOn = DateTime.Now,
                            Status = true
                        });
                    }
                // Module entries are keyed by module code; the module's own feature and usage
                // dictionaries are the same objects merged into the flat collections below.
                packageDetails.PacakageModuleDetails.Add(module.ModuleCode, new PackageModule()
                {
                    ModuleName = module.ModuleName,
                    ModuleCode = module.ModuleCode,
                    PackageId = UnRestrictedPackageId,
                    PackageModuleId = Guid.NewGuid().ToString(),
                    Status = true,
                    CreatedBy = "Admin",
                    CreatedOn = DateTime.Now,
                    IsAssignable = true,
                    IsPossessed = true,
                    FeatureDetails = features,
                    UsageDetails = usages
                });
                // Each module's features are copied into the package-wide feature dictionary.
                foreach (KeyValuePair<string, PackageFeature> val in features)
                {
                    // Features of all modules are flattened into one dictionary keyed by feature
                    // code. The same code under two modules makes Add throw.
                    packageDetails.PacakgeFeatureDetails.Add(val.Key, val.Value);
                }
                // Each module's usages are copied into the package-wide usage dictionary.
                foreach (KeyValuePair<string, PackageUsage> val in usages)
                {
                    // Usages are flattened in the same way, so a usage code shared by two modules
                    // throws too.
                    packageDetails.PackageUsageDetails.Add(val.Key, val.Value);
                }
            }

            // A package that possesses and may assign everything in configuration.
            return packageDetails;
        }

        #endregion

    }
}
