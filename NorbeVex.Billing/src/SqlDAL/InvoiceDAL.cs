/*
 * Persists and queries invoices together with their line items and payments, and builds billing
 * reports from them. Each public method opens its own object context and disposes it before
 * returning. Writes go through the entity model. Create adds the invoice and its children. Update
 * loads the stored graph, reconciles the children through UpdateLineItems and UpdatePayments, then
 * copies the invoice's own values. Delete marks the children deleted before the parent. The four
 * report methods build SQL text against the underlying store connection instead, adding filters
 * and named parameters through shared builder helpers, and fold the reader rows into dictionaries.
 * Each of these reports, and invoice search, leaves out cancelled invoices.
 */
namespace NorbeVex.Billing.SqlDAL
{
    using NorbeVex.Billing.DAL;
    using NorbeVex.Billing.Model;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Library.Helpers;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.Entity.Core.EntityClient;
    using System.Data.Entity.Core.Objects;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Transactions;

    /// <summary>
    /// The class has no fields, so an instance carries no state between calls and every method
    /// works only through the context it creates.
    /// </summary>
    public class InvoiceDAL : IInvoiceDAL
    {
        #region IInvoiceDAL Members

        /// <summary>
        /// Stamps CreatedOn with local time, adds the invoice and every line item and payment to
        /// the context, and saves them together in one SaveChanges call. A null or empty child
        /// collection just adds no children. The returned Id is whatever the entity holds after
        /// saving.
        /// </summary>
        public Guid Create(Invoice entity)
        {
            using (var ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                entity.CreatedOn = DateTime.Now;
                ctx.Invoices.AddObject(entity);
                if (entity.LineItems != null && entity.LineItems.Count > 0)
                {
                    entity.LineItems.ToList().ForEach(lineItem =>
                    {
                        ctx.InvoiceLineItems.AddObject(lineItem);
                    });
                }
                if (entity.Payments != null && entity.Payments.Count > 0)
                {
                    entity.Payments.ToList().ForEach(payment =>
                    {
                        ctx.InvoicePayments.AddObject(payment);
                    });
                }
                ctx.SaveChanges();
            }

            return entity.Id;
        }

        /// <summary>
        /// The lookup matches both Id and TenantId, so an invoice of another tenant, or an unknown
        /// Id, is not found and the call returns without changing anything.
        /// </summary>
        public void Update(Invoice entity)
        {
            using (var ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                var original = ctx.Invoices.Include("LineItems").Include("Payments").Where(x => x.Id == entity.Id && x.TenantId == entity.TenantId).FirstOrDefault();
                if (original == null)
                {
                    return;
                }

                // CreatedOn and CreatedBy are taken from the stored row because ApplyCurrentValues
                // copies every scalar of the incoming entity onto the tracked invoice, so the
                // incoming values would otherwise overwrite them. UpdatedOn gets the local time.
                entity.CreatedOn = original.CreatedOn;
                entity.CreatedBy = original.CreatedBy;
                entity.UpdatedOn = DateTime.Now;

                // Children are reconciled while the stored graph is tracked, before the incoming
                // values are applied to the stored invoice.
                UpdateLineItems(entity.LineItems, ctx, original);
                UpdatePayments(entity.Payments, ctx, original);

                // The incoming values are copied onto the tracked invoice, so the changed columns
                // are written.
                ctx.Invoices.ApplyCurrentValues(entity);
                ctx.SaveChanges();
            }
        }

        /// <summary>
        /// Does nothing when no invoice matches both ids. Children are marked deleted before the
        /// parent, and all the deletions reach the database in one SaveChanges call.
        /// </summary>
        public void Delete(Guid invoiceId, Guid tenantId)
        {
            using (var ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                var original = ctx.Invoices.Include("LineItems").Include("Payments")
                                .Where(x => x.Id == invoiceId && x.TenantId == tenantId).FirstOrDefault();
                if (original != null)
                {
                    ctx.Invoices.Attach(original);
                    if (original.LineItems != null && original.LineItems.Count > 0)
                    {
                        original.LineItems.ToList().ForEach(lineItem =>
                        {
                            ctx.InvoiceLineItems.Attach(lineItem);
                            ctx.InvoiceLineItems.DeleteObject(lineItem);
                        });
                    }
                    if (original.Payments != null && original.Payments.Count > 0)
                    {
                        original.Payments.ToList().ForEach(payment =>
                        {
                            ctx.InvoicePayments.Attach(payment);
                            ctx.InvoicePayments.DeleteObject(payment);
                        });
                    }

                    ctx.Invoices.DeleteObject(original);
                    ctx.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Returns null when no invoice matches both the id and the tenant. Line items and payments
        /// are loaded eagerly, so they are already populated when the context is disposed.
        /// </summary>
        public Invoice Fetch(Guid invoiceId, Guid tenantId)
        {
            using (var ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                return ctx.Invoices.Include("LineItems").Include("Payments")
                    .Where(x => x.Id == invoiceId && x.TenantId == tenantId).FirstOrDefault();
            }
        }

        /// <summary>
        /// The search conditions are composed first and the matches counted before ordering and
        /// paging, so TotalCount is the number of all matches rather than the size of the returned
        /// page.
        /// </summary>
        public InvoiceSearchResult SearchInvoices(InvoiceSearchCondition condition)
        {
            using (var ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                var query = ctx.Invoices.Include("LineItems").Include("Payments").AsQueryable();
                query = ApplySearchCondition(condition, query);

                var result = new InvoiceSearchResult();
                result.TotalCount = query.Count();

                query = query.OrderByDescending(x => x.InvoiceDate);
                // Paging applies only when both PageNo and PageSize are positive; otherwise every
                // match is returned. Pages are 1-based: PageNo 3 with PageSize 20 skips 40 rows
                // and takes the next 20, newest InvoiceDate first.
                if (condition.PageNo > 0 && condition.PageSize > 0)
                {
                    query = query.Skip((condition.PageNo - 1) * condition.PageSize).Take(condition.PageSize);
                }

                // Items are keyed by invoice Id; invoice Ids are unique, so each row gets its own
                // key.
                result.Items = query.ToDictionary(x => x.Id, y => y);

                return result;
            }
        }

        /// <summary>
        /// Looks for a Regular invoice of the tenant whose status is Cancelled and whose StartDate
        /// falls on the same calendar day as startDate. If several match, the latest StartDate is
        /// returned; if none match, null.
        /// </summary>
        public Invoice GetInvoice(Guid tenantId, DateTime startDate)
        {
            using (var ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                int regularBill = (int)InvoiceType.Regular;
                int invStatus = (int)InvoiceStatus.Cancelled;
                // The time is dropped here and TruncateTime drops it in the database, so a
                // StartDate of 10:30 matches a startDate of 00:00 on the same day.
                var dateTime = startDate.Date;

                return ctx.Invoices
                    .Include("LineItems")
                    .Include("Payments")
                    .Where(x => System.Data.Entity.DbFunctions.TruncateTime(x.StartDate) == dateTime && x.InvoiceTypeValue == regularBill && x.InvoiceStatusValue == invStatus && x.TenantId == tenantId)
                    .OrderByDescending(x => x.StartDate).FirstOrDefault();
            }
        }

        public Invoice GetPreviousInvoice(Guid tenantId)
        {
            // Suppressing the ambient transaction makes this read run outside any transaction the
            // caller has open, so it does not enlist in it.
            using (new TransactionScope(TransactionScopeOption.Suppress))
            {
                using (var ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
                {
                    // The enum values are copied to int locals because the query compares them
                    // with the integer columns InvoiceStatusValue and InvoiceTypeValue.
                    int paid = (int)InvoiceStatus.Paid;
                    int unpaid = (int)InvoiceStatus.UnPaid;
                    int regularBill = (int)InvoiceType.Regular;

                    // Returns the tenant's Regular invoice with the latest StartDate among Paid
                    // and UnPaid ones, or null when there is none.
                    return ctx.Invoices.Include("LineItems").Include("Payments").Where(x => x.TenantId == tenantId
                        && (x.InvoiceStatusValue == paid || x.InvoiceStatusValue == unpaid)
                        && x.InvoiceTypeValue == regularBill)
                        .OrderByDescending(x => x.StartDate)
                        .FirstOrDefault();
                }
            }
        }

        public List<Invoice> GetAdjustmentInvoices(Guid tenantId, DateTime startDate, DateTime endDate)
        {
            using (var ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                int paid = (int)InvoiceStatus.Paid;
                int unpaid = (int)InvoiceStatus.UnPaid;
                int adjustmentBill = (int)InvoiceType.Adjustment;

                // StartDate is compared with both bounds inclusively. With no match the result is
                // an empty list, not null.
                return ctx.Invoices.Include("LineItems").Include("Payments").Where(x => x.TenantId == tenantId
                    && (x.InvoiceStatusValue == paid || x.InvoiceStatusValue == unpaid)
                    && x.InvoiceTypeValue == adjustmentBill
                    && x.StartDate >= startDate && x.StartDate <= endDate).ToList();
            }
        }

        /// <summary>
        /// Builds one two-level SQL statement. The inner select yields one row per invoice with its
        /// line-item total, tax total and paid total. The outer select groups those rows by tenant.
        /// FormSearchConditionQuery writes into the inner WHERE and FormHavingConditionQuery
        /// follows the outer GROUP BY, so the calls must stay at exactly these points in the text.
        /// </summary>
        public Dictionary<Guid, BillStatistics> GetBillStatistics(BillStatisticsSearchCondition condition)
        {
            var result = new Dictionary<Guid, BillStatistics>();

            using (var ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                DbCommand cmd = ((EntityConnection)ctx.Connection).StoreConnection.CreateCommand();

                var query = new StringBuilder();
                // A TopTenants above zero adds TOP n. Together with ORDER BY TotalAmount DESC this
                // keeps the n tenants with the largest billed totals; zero or less keeps all
                // tenants. COALESCE turns a tenant with no payments into TotalPaid 0.
                query.AppendFormat("SELECT {0} a.TenantId, COUNT(*) AS TotalBills, SUM(TotalAmount) AS TotalAmount, COALESCE(SUM(TotalPaid),0) AS TotalPaid,"
                    , condition.TopTenants > 0 ? "TOP " + condition.TopTenants : string.Empty);
                query.Append(" SUM(TaxAmount) AS TotalTax");

                query.Append(" FROM (SELECT i.TenantId");
                query.Append(" ,(SELECT SUM(Amount) FROM InvoiceLineItems WHERE InvoiceId=i.Id) AS TotalAmount");
                query.Append(" ,(SELECT SUM(b.Amount) FROM InvoiceLineItems AS b WHERE b.InvoiceId=i.Id AND Type='Tax') AS TaxAmount");
                query.Append(" ,(SELECT SUM(PaidAmount) FROM InvoicePayments WHERE InvoiceId=i.Id) AS TotalPaid");
                query.Append(" FROM Invoices AS i");
                query.Append(" WHERE i.InvoiceStatus != @invStatus");

                // A null or empty TenantIds leaves the tenant filter out, so every tenant is
                // included.
                if (condition.TenantIds != null && condition.TenantIds.Length != 0)
                {
                    query.AppendFormat(" AND i.TenantId IN ('{0}')", string.Join<Guid>("','", condition.TenantIds));
                }

                // Binds the @invStatus value used by the WHERE clause above. The helper calls
                // below add their own parameters to the same command.
                var param = cmd.CreateParameter();
                param.ParameterName = "invStatus";
                param.Value = (int)InvoiceStatus.Cancelled;
                cmd.Parameters.Add(param);

                FormSearchConditionQuery(condition, cmd, query);

                // Grouping the inner rows by invoice and tenant keeps exactly one row per invoice
                // before the outer level sums them per tenant.
                query.Append(" GROUP BY i.Id,i.TenantId) AS a");
                query.Append(" GROUP BY a.TenantId");
                FormHavingConditionQuery(condition, cmd, query);

                query.Append(" ORDER BY TotalAmount DESC");

                cmd.CommandText = query.ToString();
                cmd.Connection.Open();

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var item = new BillStatistics()
                        {
                            TenantId = reader.ToGuid("TenantId"),
                            TotalBills = reader.ToInt("TotalBills"),
                            TotalAmount = reader.ToDouble("TotalAmount"),
                            TotalPaid = reader.ToDouble("TotalPaid"),
                            TotalTax = reader.ToDouble("TotalTax")
                        };

                        // Add would throw on a duplicate key, but the outer GROUP BY a.TenantId
                        // returns at most one row per tenant.
                        result.Add(item.TenantId, item);
                    }
                }
                cmd.Connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Computes each tenant's billed line-item total minus its payments over its non-cancelled
        /// invoices, using the same two-level SQL as GetBillStatistics. Here the child subqueries
        /// also match TenantId. Example: invoices totalling 150 with payments of 100 give 50; with
        /// no payments, COALESCE makes it 150.
        /// </summary>
        public Dictionary<Guid, double> GetTenantOverdues(Guid[] tenantIds)
        {
            var result = new Dictionary<Guid, double>();

            using (var ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                DbCommand cmd = ((EntityConnection)ctx.Connection).StoreConnection.CreateCommand();

                var query = new StringBuilder();
                query.Append("SELECT a.TenantId, ");
                query.Append(" SUM(TotalAmount)-COALESCE(SUM(TotalPaid),0) AS Overdue");

                query.Append(" FROM (SELECT i.TenantId");
                query.Append(" ,(SELECT SUM(Amount) FROM InvoiceLineItems WHERE InvoiceId=i.Id AND TenantId=i.TenantId) AS TotalAmount");
                query.Append(" ,(SELECT SUM(PaidAmount) FROM InvoicePayments WHERE InvoiceId=i.Id AND TenantId=i.TenantId) AS TotalPaid");
                query.Append(" FROM Invoices AS i");
                query.Append(" WHERE i.InvoiceStatus != @invStatus");

                // A null or empty tenantIds means every tenant is included.
                if (tenantIds != null && tenantIds.Length != 0)
                {
                    query.AppendFormat(" AND i.TenantId IN ('{0}')", string.Join<Guid>("','", tenantIds));
                }

                var param = cmd.CreateParameter();
                param.ParameterName = "invStatus";
                param.Value = (int)InvoiceStatus.Cancelled;
                cmd.Parameters.Add(param);

                query.Append(" GROUP BY i.Id,i.TenantId) AS a");
                query.Append(" GROUP BY a.TenantId");
                cmd.CommandText = query.ToString();
                cmd.Connection.Open();

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The tenant is read by ordinal 0, which is TenantId in the SELECT. When
                        // the Overdue text read is null, the "0.0" fallback converts to 0.
                        result.Add(reader.GetGuid(0), Convert.ToDouble(reader.ToNullableString("Overdue") ?? "0.0"));
                    }
                }
                cmd.Connection.Close();
            }

            return result;
        }

        /// <summary>
        /// Scans the invoices of every tenant and returns the largest InvoiceNo cast to an integer
        /// in SQL, or 0 when the table is empty. The CAST needs every stored InvoiceNo to be
        /// numeric text, or the database raises a conversion error.
        /// </summary>
        public int GetMaxInvoiceNo()
        {
            using (var ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                var query = "SELECT COALESCE(MAX(CAST(InvoiceNo AS Int)),0) FROM Invoices";

                return ExecuteScalarCommand(ctx, query);
            }
        }

        public bool CheckInvoiceNoExists(string invoiceNo)
        {
            using (var ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                // The query has no tenant filter, so a number used by any tenant counts as
                // existing.
                return ctx.Invoices.Any(x => x.InvoiceNo == invoiceNo);
            }
        }

        /// <summary>
        /// Returns per-month totals keyed by the first day of each month. The tuple holds, in
        /// order: bill count, billed amount, paid amount and tax. It covers non-cancelled invoices
        /// under parentTenantId and can be narrowed to one tenant (a non-empty tenantId) and a date
        /// range.
        /// </summary>
        public Dictionary<DateTime, Tuple<int, double, double, double>> GetRevenues(string parentTenantId, string tenantId, DateTime? fromDate, DateTime? toDate)
        {
            var revenues = new Dictionary<DateTime, Tuple<int, double, double, double>>();

            using (var ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                DbCommand cmd = ((EntityConnection)ctx.Connection).StoreConnection.CreateCommand();

                var query = new StringBuilder();
                query.Append("SELECT i.Id AS Id, CAST(i.InvoiceDate AS DATE) AS Date")
                    .Append(",(SELECT SUM(a.Amount) FROM InvoiceLineItems AS a WHERE a.InvoiceId=i.Id) AS TotalAmount")
                    .Append(",(SELECT SUM(PaidAmount) FROM InvoicePayments WHERE InvoiceId=i.Id) AS TotalPaid")
                    .Append(",(SELECT SUM(b.Amount) FROM InvoiceLineItems AS b WHERE b.InvoiceId=i.Id AND Type='Tax') AS TaxAmount")
                    .Append(" FROM Invoices AS i WHERE i.ParentTenantId = @parentTenantId AND i.InvoiceStatus != @invStatus");

                var param = cmd.CreateParameter();
                param.ParameterName = "parentTenantId";
                param.Value = parentTenantId;
                cmd.Parameters.Add(param);

                param = cmd.CreateParameter();
                param.ParameterName = "invStatus";
                param.Value = (int)InvoiceStatus.Cancelled;
                cmd.Parameters.Add(param);

                // The date filter applies only when both bounds are given, and BETWEEN includes
                // both ends; a single bound is not applied.
                if (fromDate.HasValue && toDate.HasValue)
                {
                    query.Append(" AND i.InvoiceDate between @fromDate and @toDate");
                    param = cmd.CreateParameter();
                    param.ParameterName = "fromDate";
                    param.Value = fromDate;
                    cmd.Parameters.Add(param);

                    param = cmd.CreateParameter();
                    param.ParameterName = "toDate";
                    param.Value = toDate;
                    cmd.Parameters.Add(param);
                }

                if (!string.IsNullOrEmpty(tenantId))
                {
                    query.Append(" AND i.TenantId=@tenantId");
                    param = cmd.CreateParameter();
                    param.ParameterName = "tenantId";
                    param.Value = tenantId;
                    cmd.Parameters.Add(param);
                }

                // The inner query yields one row per invoice with its day, and this outer query
                // sums those rows by day. A month therefore arrives as several day rows, which the
                // reader loop folds together.
                var queryStr = string.Format(CultureInfo.InvariantCulture, "SELECT [Date], COUNT(Id) AS TotalBills, SUM(TotalAmount) AS TotalAmount, SUM(TotalPaid) AS TotalPaid, SUM(TaxAmount) AS TotalTax FROM ({0}) AS outerQuery GROUP BY [Date] ORDER BY [Date]", query.ToString());
                // With neither bound, the outer query has no GROUP BY and returns one grand-total
                // row. With exactly one bound it still groups by day, but without any date filter.
                if (!fromDate.HasValue && !toDate.HasValue)
                {
                    queryStr = string.Format(CultureInfo.InvariantCulture, "SELECT COUNT(Id) AS TotalBills, SUM(TotalAmount) AS TotalAmount, SUM(TotalPaid) AS TotalPaid, SUM(TaxAmount) AS TotalTax FROM ({0}) AS outerQuery", query.ToString());
                }

                cmd.CommandText = queryStr;
                cmd.Connection.Open();

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The grand-total row has no Date column, so DateTime.MaxValue is used.
                        // The next step maps it to the first of December of the last representable
                        // year, and the single total is keyed there.
                        var invDate = !fromDate.HasValue && !toDate.HasValue ? DateTime.MaxValue : reader.ToDateTime("Date");
                        int totalBills = reader.ToInt("TotalBills");
                        double totalAmount = reader.ToDouble("TotalAmount");
                        double totalPaid = reader.ToDouble("TotalPaid");
                        double totalTax = reader.ToDouble("TotalTax");

                        // Every day is reduced to the first of its month by formatting and parsing
                        // an invariant M/dd/yyyy string. For example, any day of month 3 of year Y
                        // becomes "3/01/Y".
                        invDate = DateTime.ParseExact(string.Format(CultureInfo.InvariantCulture, "{0}/01/{1}", invDate.Month, invDate.Year), "M/dd/yyyy", CultureInfo.InvariantCulture);
                        // Day rows of the same month add into the existing tuple. For example,
                        // days with 2 and 3 bills give the month a count of 5, and the amounts add
                        // the same way.
                        if (revenues.ContainsKey(invDate))
                        {
                            var existing = revenues[invDate];

                            revenues[invDate] = Tuple.Create(
                                totalBills + existing.Item1,
                                totalAmount + existing.Item2,
                                totalPaid + existing.Item3,
                                totalTax + existing.Item4);
                        }
                        else
                        {
                            revenues.Add(invDate, Tuple.Create(totalBills, totalAmount, totalPaid, totalTax));
                        }
                    }
                }
                cmd.Connection.Close();
            }

            return revenues;
        }

        /// <summary>
        /// Sums tax line items per tenant, year, month and tax name for non-cancelled invoices
        /// under parentTenantId. The rows are then folded into one TaxReport per tenant, whose
        /// Taxes dictionary adds up each tax name across all the months returned.
        /// </summary>
        public Dictionary<Guid, TaxReport> GetTaxReports(string parentTenantId, DateTime? fromDate, DateTime? toDate)
        {
            var taxReports = new Dictionary<Guid, TaxReport>();

            using (var ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                DbCommand cmd = ((EntityConnection)ctx.Connection).StoreConnection.CreateCommand();

                var query = new StringBuilder();
                query.Append("SELECT i.TenantId AS TenantId, DATEPART(YEAR, i.InvoiceDate) AS Year, DATEPART(MONTH, i.InvoiceDate) AS Month")
                    .Append(" , li.Name, SUM(li.Amount) AS TaxAmount")
                    .Append(" FROM Invoices AS i")
                    .Append(" INNER JOIN InvoiceLineItems AS li ON li.InvoiceId = i.Id AND Type='Tax'")
                    .Append(" WHERE i.ParentTenantId = @parentTenantId AND i.InvoiceStatus != @invStatus");

                var param = cmd.CreateParameter();
                param.ParameterName = "parentTenantId";
                param.Value = parentTenantId;
                cmd.Parameters.Add(param);

                param = cmd.CreateParameter();
                param.ParameterName = "invStatus";
                param.Value = (int)InvoiceStatus.Cancelled;
                cmd.Parameters.Add(param);

                // As in GetRevenues, the date range applies only when both bounds are present, and
                // both ends are inclusive.
                if (fromDate.HasValue && toDate.HasValue)
                {
                    query.Append(" AND i.InvoiceDate BETWEEN @fromDate AND @toDate");
                    param = cmd.CreateParameter();
                    param.ParameterName = "fromDate";
                    param.Value = fromDate;
                    cmd.Parameters.Add(param);

                    param = cmd.CreateParameter();
                    param.ParameterName = "toDate";
                    param.Value = toDate;
                    cmd.Parameters.Add(param);

                }

                query.Append(" GROUP BY i.TenantId, DATEPART(YEAR, i.InvoiceDate), DATEPART(MONTH, i.InvoiceDate), li.Name")
                    .Append(" ORDER BY Year DESC, Month ASC");

                cmd.CommandText = query.ToString();
                cmd.Connection.Open();

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The ordinal reads depend on the SELECT column order: tenant, year,
                        // month, tax name, amount.
                        Guid tenantId = reader.GetGuid(0);
                        int year = reader.GetInt32(1);
                        int month = reader.GetInt32(2);

                        string taxName = reader.GetString(3);
                        double taxAmount = reader.GetDouble(4);

                        var monthStart = DateTime.ParseExact(month + "/01/" + year, "M/dd/yyyy", CultureInfo.InvariantCulture);
                        // The first row seen for a tenant creates its report, and InvoiceDate is
                        // set to that row's month. Later rows of the tenant only add to Taxes.
                        // Given ORDER BY Year DESC, Month ASC, InvoiceDate ends up as the earliest
                        // month of the tenant's latest year in the result.
                        if (!taxReports.ContainsKey(tenantId))
                        {
                            taxReports.Add(tenantId, new TaxReport()
                            {
                                TenantId = tenantId,
                                InvoiceDate = monthStart,
                                Taxes = new Dictionary<string, double>() { { taxName, taxAmount } }
                            });
                        }
                        else if (!taxReports[tenantId].Taxes.ContainsKey(taxName))
                        {
                            taxReports[tenantId].Taxes.Add(taxName, taxAmount);
                        }
                        else
                        {
                            // The same tax name in another month is added to the running amount,
                            // so 10 in one month and 15 in another give 25.
                            taxReports[tenantId].Taxes[taxName] += taxAmount;
                        }
                    }
                }
                cmd.Connection.Close();
            }

            return taxReports;
        }

        #endregion IInvoiceDAL Members

        #region static methods

        /// <summary>
        /// Opens the store connection only when it is closed and leaves it open afterwards.
        /// Converts the single scalar result to int using the invariant culture.
        /// </summary>
        private static int ExecuteScalarCommand(System.Data.Entity.Core.Objects.ObjectContext context, string command)
        {
            var storeConnection = ((EntityConnection)(context.Connection)).StoreConnection;

            if (storeConnection.State == ConnectionState.Closed)
            {
                storeConnection.Open();
            }

            var cmd = storeConnection.CreateCommand();

            cmd.CommandText = command;
            cmd.CommandType = CommandType.Text;

            return Convert.ToInt32(cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Appends HAVING filters on the per-tenant aggregates of GetBillStatistics and binds their
        /// parameters; a null condition adds nothing. HAVING 1=1 is written once when any filter is
        /// set, so that each filter can begin with AND. Overdue is billed minus paid rounded to two
        /// decimals, so OnlyOverdue drops a tenant whose difference is 0.004, because it rounds to
        /// 0.
        /// </summary>
        private static void FormHavingConditionQuery(BillStatisticsSearchCondition condition, DbCommand cmd, StringBuilder query)
        {
            if (condition == null)
            {
                return;
            }

            if (condition.OnlyOverdue ||
                condition.MinOverdueAmount.HasValue || condition.MaxOverdueAmount.HasValue ||
                condition.MinTotalAmount.HasValue || condition.MaxTotalAmount.HasValue)
            {
                query.Append(" HAVING 1=1");
            }

            if (condition.OnlyOverdue)
            {
                query.Append(" AND ROUND(SUM(TotalAmount)-COALESCE(SUM(TotalPaid),0),2) > 0");
            }

            var param = cmd.CreateParameter();

            // The overdue bounds can each be given alone. Set together they form an inclusive
            // range: min 100 and max 500 keep overdues of exactly 100 and 500.
            if (condition.MinOverdueAmount.HasValue && condition.MaxOverdueAmount.HasValue)
            {
                query.Append(" AND (ROUND(SUM(TotalAmount)-COALESCE(SUM(TotalPaid),0),2) >= @minAmount");
                query.Append(" AND ROUND(SUM(TotalAmount)-COALESCE(SUM(TotalPaid),0),2) <= @maxAmount)");

                param = cmd.CreateParameter();
                param.ParameterName = "minAmount";
                param.Value = condition.MinOverdueAmount.Value;
                cmd.Parameters.Add(param);

                param = cmd.CreateParameter();
                param.ParameterName = "maxAmount";
                param.Value = condition.MaxOverdueAmount.Value;
                cmd.Parameters.Add(param);
            }
            else if (condition.MinOverdueAmount.HasValue)
            {
                query.Append(" AND ROUND(SUM(TotalAmount)-COALESCE(SUM(TotalPaid),0),2) >= @minAmount");

                param = cmd.CreateParameter();
                param.ParameterName = "minAmount";
                param.Value = condition.MinOverdueAmount.Value;
                cmd.Parameters.Add(param);
            }
            else if (condition.MaxOverdueAmount.HasValue)
            {
                query.Append(" AND ROUND(SUM(TotalAmount)-COALESCE(SUM(TotalPaid),0),2) <= @maxAmount");

                param = cmd.CreateParameter();
                param.ParameterName = "maxAmount";
                param.Value = condition.MaxOverdueAmount.Value;
                cmd.Parameters.Add(param);
            }

            // The billed total follows the same min, max or range pattern, but without rounding.
            if (condition.MinTotalAmount.HasValue && condition.MaxTotalAmount.HasValue)
            {
                query.Append(" AND (SUM(TotalAmount) >= @minTotalAmount AND SUM(TotalAmount) <= @maxTotalAmount)");

                param = cmd.CreateParameter();
                param.ParameterName = "minTotalAmount";
                param.Value = condition.MinTotalAmount.Value;
                cmd.Parameters.Add(param);

                param = cmd.CreateParameter();
                param.ParameterName = "maxTotalAmount";
                param.Value = condition.MaxTotalAmount.Value;
                cmd.Parameters.Add(param);
            }
            else if (condition.MinTotalAmount.HasValue)
            {
                query.Append(" AND SUM(TotalAmount) >= @minTotalAmount");

                param = cmd.CreateParameter();
                param.ParameterName = "minTotalAmount";
                param.Value = condition.MinTotalAmount.Value;
                cmd.Parameters.Add(param);
            }
            else if (condition.MaxTotalAmount.HasValue)
            {
                query.Append(" AND SUM(TotalAmount) <= @maxTotalAmount");

                param = cmd.CreateParameter();
                param.ParameterName = "maxTotalAmount";
                param.Value = condition.MaxTotalAmount.Value;
                cmd.Parameters.Add(param);
            }
        }

        /// <summary>
        /// Adds invoice-date bounds to the inner WHERE of GetBillStatistics, so whole invoices are
        /// filtered before the tenant grouping. Either bound may be given alone and both are
        /// inclusive; a null condition adds nothing.
        /// </summary>
        private static void FormSearchConditionQuery(BillStatisticsSearchCondition condition, DbCommand cmd, StringBuilder query)
        {
            if (condition == null)
            {
                return;
            }

            var param = cmd.CreateParameter();

            if (condition.FromDate.HasValue && condition.ToDate.HasValue)
            {
                query.Append(" AND (i.InvoiceDate >= @fromDate AND i.InvoiceDate <= @toDate)");

                param = cmd.CreateParameter();
                param.ParameterName = "fromDate";
                param.Value = condition.FromDate.Value;
                cmd.Parameters.Add(param);

                param = cmd.CreateParameter();
                param.ParameterName = "toDate";
                param.Value = condition.ToDate.Value;
                cmd.Parameters.Add(param);
            }
            else if (condition.FromDate.HasValue)
            {
                query.Append(" AND i.InvoiceDate >= @fromDate");

                param = cmd.CreateParameter();
                param.ParameterName = "fromDate";
                param.Value = condition.FromDate.Value;
                cmd.Parameters.Add(param);
            }
            else if (condition.ToDate.HasValue)
            {
                query.Append(" AND i.InvoiceDate <= @toDate");

                param = cmd.CreateParameter();
                param.ParameterName = "toDate";
                param.Value = condition.ToDate.Value;
                cmd.Parameters.Add(param);
            }
        }

        /// <summary>
        /// Composes LINQ filters that run in the database when the query is enumerated. The tenant
        /// filter is always applied, so an empty TenantIds matches no invoice.
        /// </summary>
        private static IQueryable<Invoice> ApplySearchCondition(InvoiceSearchCondition condition, IQueryable<Invoice> query)
        {
            var paramInvStatus = (int)InvoiceStatus.Cancelled;

            // Tenant
            query = query.Where(x => condition.TenantIds.Contains(x.TenantId) && x.InvoiceStatusValue != paramInvStatus);
            if (condition.InvoiceIds != null && condition.InvoiceIds.Length != 0)
            {
                query = query.Where(x => condition.InvoiceIds.Contains(x.Id));
            }

            // An explicit status narrows the results further. Asking for Cancelled returns
            // nothing, because cancelled invoices are already excluded above.
            if (condition.InvoiceStatus.HasValue)
            {
                var paramInvStatus1 = (int)condition.InvoiceStatus.Value;
                query = query.Where(x => paramInvStatus1 == x.InvoiceStatusValue);
            }

            // StartDate takes precedence. EndDate is used only when StartDate is absent, and it
            // too is compared with the StartDate column as an exact match, time included.
            if (condition.StartDate.HasValue)
            {
                query = query.Where(x => x.StartDate == condition.StartDate.Value);
            }
            else if (condition.EndDate.HasValue)
            {
                query = query.Where(x => x.StartDate == condition.EndDate.Value);
            }

            query = ApplyDateCondition(condition, query);

            return query;
        }

        /// <summary>
        /// DueDate must match exactly. Both invoice-date bounds give an inclusive range,
        /// FromInvoiceDate alone gives a lower bound, and ToInvoiceDate alone is not applied.
        /// </summary>
        private static IQueryable<Invoice> ApplyDateCondition(InvoiceSearchCondition condition, IQueryable<Invoice> query)
        {
            // Invoice Dates
            if (condition.DueDate.HasValue)
            {
                query = query.Where(x => x.DueDate == condition.DueDate.Value);
            }

            if (condition.FromInvoiceDate.HasValue && condition.ToInvoiceDate.HasValue)
            {
                query = query.Where(x => x.InvoiceDate >= condition.FromInvoiceDate.Value
                                        && x.InvoiceDate <= condition.ToInvoiceDate.Value);
            }
            else if (condition.FromInvoiceDate.HasValue)
            {
                query = query.Where(x => x.InvoiceDate >= condition.FromInvoiceDate.Value);
            }

            return query;
        }

        /// <summary>
        /// Reconciles stored and incoming payments by Id. Stored payments missing from the incoming
        /// collection are deleted, then UpdatePayment updates or adds each incoming one. A null or
        /// empty incoming collection deletes all stored payments. Example: stored {A, B} and
        /// incoming {B, C} delete A, update B and add C.
        /// </summary>
        private static void UpdatePayments(ICollection<InvoicePayment> payments,
            BillingModelObjectContext ctx, Invoice orginal)
        {
            if (payments != null && payments.Count > 0)
            {
                if (orginal.Payments != null && orginal.Payments.Count > 0)
                {
                    // The stored collection is copied first because deleting an entity removes it
                    // from the navigation collection being walked.
                    foreach (var lineItem in orginal.Payments.ToList())
                    {
                        if (!payments.Any(x => x.Id == lineItem.Id))
                        {
                            ctx.InvoicePayments.Attach(lineItem);
                            ctx.InvoicePayments.DeleteObject(lineItem);
                        }
                    }
                }
                foreach (var lineItem in payments)
                {
                    UpdatePayment(orginal, ctx, lineItem);
                }
            }
            else if (orginal.Payments != null && orginal.Payments.Count > 0)
            {
                orginal.Payments.ToList().ForEach(lineItem =>
                {
                    ctx.InvoicePayments.Attach(lineItem);
                    ctx.InvoicePayments.DeleteObject(lineItem);
                });
            }
        }

        /// <summary>
        /// Line items follow the same rule as payments. Stored items without a matching incoming Id
        /// are deleted, incoming items are updated or added, and a null or empty incoming
        /// collection deletes every stored line item.
        /// </summary>
        private static void UpdateLineItems(ICollection<InvoiceLineItem> lineItems,
            BillingModelObjectContext ctx, Invoice orginal)
        {
            if (lineItems != null && lineItems.Count > 0)
            {
                if (orginal.LineItems != null && orginal.LineItems.Count > 0)
                {
                    foreach (var lineItem in orginal.LineItems.ToList())
                    {
                        if (!lineItems.Any(x => x.Id == lineItem.Id))
                        {
                            ctx.InvoiceLineItems.Attach(lineItem);
                            ctx.InvoiceLineItems.DeleteObject(lineItem);
                        }
                    }
                }
                foreach (var lineItem in lineItems)
                {
                    UpdateLineItem(orginal, ctx, lineItem);
                }
            }
            else if (orginal.LineItems != null && orginal.LineItems.Count > 0)
            {
                orginal.LineItems.ToList().ForEach(lineItem =>
                {
                    ctx.InvoiceLineItems.Attach(lineItem);
                    ctx.InvoiceLineItems.DeleteObject(lineItem);
                });
            }
        }

        /// <summary>
        /// ApplyCurrentValues locates the tracked row by the incoming item's key. The match
        /// therefore depends on Update having loaded the stored line items into this same context.
        /// </summary>
        private static void UpdateLineItem(Invoice orginal, BillingModelObjectContext ctx, InvoiceLineItem lineItem)
        {
            InvoiceLineItem originalItem = null;

            // A matching Id copies the incoming item's values onto the stored row. An Id not
            // stored on this invoice is inserted as new.
            if (orginal.LineItems != null && orginal.LineItems.Any(x => x.Id == lineItem.Id))
            {
                originalItem = orginal.LineItems.Single(x => x.Id == lineItem.Id);
            }

            if (originalItem != null)
            {
                ctx.InvoiceLineItems.ApplyCurrentValues(lineItem);
            }
            else
            {
                ctx.InvoiceLineItems.AddObject(lineItem);
            }
        }

        /// <summary>
        /// Works like UpdateLineItem for payments. A payment whose Id exists on the stored invoice
        /// has its values copied onto the tracked row; any other payment is added as new.
        /// </summary>
        private static void UpdatePayment(Invoice orginal, BillingModelObjectContext ctx, InvoicePayment payment)
        {
            InvoicePayment originalPayment = null;

            if (orginal.Payments != null && orginal.Payments.Any(x => x.Id == payment.Id))
            {
                originalPayment = orginal.Payments.Single(x => x.Id == payment.Id);
            }

            if (originalPayment != null)
            {
                ctx.InvoicePayments.ApplyCurrentValues(payment);
            }
            else
            {
                ctx.InvoicePayments.AddObject(payment);
            }
        }

        #endregion static methods
    }
}
