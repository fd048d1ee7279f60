using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using NorbeVex.Billing.Model;
using NorbeVex.Billing.SqlDAL;
using Xunit;

namespace NorbeVex.Tests.SqlServer
{
    /// <summary>What the billing DAL's queries ask of the SQL Server stand-in.</summary>
    public class SqlServerStandInBillingQueryTests
    {
        [Fact]
        public void InvoiceFetchedWithItsLineItemsAndPaymentsReadsEveryColumnAsItsType()
        {
            Assert.NotNull(SqlServerStandIn.ConnectionString);
            Guid tenantId = Guid.NewGuid(), parentId = Guid.NewGuid();
            var day = new DateTime(2026, 5, 1);
            var invoice = new Invoice
            {
                TenantId = tenantId, ParentTenantId = parentId, PackageId = Guid.NewGuid(), PricePlanId = Guid.NewGuid(), InvoiceNo = "INV-1",
                InvoiceDate = day, StartDate = day, EndDate = day.AddMonths(1), NextInvoiceDate = day.AddMonths(1), DueDate = day.AddDays(10), PendingBalance = 0,
                LineItems = new List<InvoiceLineItem> { new InvoiceLineItem { Id = Guid.NewGuid(), TenantId = tenantId, ParentTenantId = parentId, Name = "Users", Amount = 12.5, IsUserAdded = true } },
                Payments = new List<InvoicePayment> { new InvoicePayment { Id = Guid.NewGuid(), TenantId = tenantId, ParentTenantId = parentId, PaidAmount = 7.25, PaymentDate = day.AddDays(2), Notes = "card" } },
            };
            var dal = new InvoiceDAL();
            // Create returns the new invoice id; Fetch needs both that id and the tenant.
            var id = dal.Create(invoice);

            var fetched = dal.Fetch(id, tenantId);
            Assert.Equal(12.5, fetched.LineItems.Single().Amount);
            Assert.True(fetched.LineItems.Single().IsUserAdded);
            Assert.Equal(7.25, fetched.Payments.Single().PaidAmount);
            Assert.Equal(day.AddDays(2), fetched.Payments.Single().PaymentDate);
        }

        [Fact]
        public void NewSequentialIdDefaultsIncreaseInTheOrderUniqueidentifiersSortIn()
        {
            using (var connection = new SqlConnection(SqlServerStandIn.ConnectionString))
            {
                connection.Open();
                // A temporary table lasts only as long as this connection, so every command here
                // uses the same one.
                new SqlCommand("CREATE TABLE #Slabs (Id UNIQUEIDENTIFIER NOT NULL PRIMARY KEY DEFAULT (NEWSEQUENTIALID()), Position INT NOT NULL)", connection).ExecuteNonQuery();
                for (int position = 1; position <= 20; position++)
                {
                    new SqlCommand("INSERT INTO #Slabs (Position) VALUES (" + position + ")", connection).ExecuteNonQuery();
                }

                var rows = new List<Tuple<int, Guid>>();
                using (var reader = new SqlCommand("SELECT Position, Id FROM #Slabs ORDER BY Id", connection).ExecuteReader())
                {
                    while (reader.Read()) rows.Add(Tuple.Create(reader.GetInt32(0), reader.GetGuid(1)));
                }

                // Ordered by Id on the server, the positions come back as 1 to 20, so each
                // generated id is larger than the one before.
                Assert.Equal(Enumerable.Range(1, 20), rows.Select(x => x.Item1));
                // SqlGuid compares in SQL Server's uniqueidentifier byte order, unlike Guid.
                // Sorting by it on the client gives the same 1 to 20, so the server's ORDER BY
                // follows that order.
                Assert.Equal(Enumerable.Range(1, 20), rows.OrderBy(x => new SqlGuid(x.Item2)).Select(x => x.Item1));
            }
        }
    }
}
