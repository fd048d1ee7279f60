/*
 * Stores and searches billing audit records through the billing object context, opening a fresh
 * context for each call and disposing it before returning. Create and update both overwrite the
 * entity's TimeStamp with the local clock before saving. Search builds one query ordered newest
 * first, adds only the filters that are set, then pages it, and the database is queried only at
 * ToList, while the context is still open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Billing.Model;
using System.Data.SqlClient;
using System.Data;

namespace NorbeVex.Billing.SqlDAL
{
    public class BillingAuditDAL : DAL.IBillingAuditDAL
    {
        public Guid CreateAudit(BillingAudit entity)
        {
            using (BillingModelObjectContext context = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                // The caller's TimeStamp is always replaced, with local time rather than UTC.
                entity.TimeStamp = DateTime.Now;
                context.BillingAudits.AddObject(entity);
                context.SaveChanges();
                // Id is read from the same object after SaveChanges, so the caller gets the key of
                // the row that was just stored.
                return entity.Id;
            }
        }

        public void UpdateAudit(BillingAudit entity)
        {
            using (BillingModelObjectContext context = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                entity.TimeStamp = DateTime.Now;
                // Attach alone marks the entity Unchanged and SaveChanges would write nothing, so
                // the state is forced to Modified, which writes every scalar column; the entity
                // must not already be attached to another live context.
                context.BillingAudits.Attach(entity);
                context.ObjectStateManager.ChangeObjectState(entity, System.Data.Entity.EntityState.Modified);
                context.SaveChanges();
            }
        }

        public System.Collections.Generic.ICollection<BillingAudit> SearchBillAudits(BillingAuditSearchCondition searchCondition)
        {
            using (BillingModelObjectContext context = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                // LINQ to Entities needs an ordering before Skip, so the order comes first and the
                // Where clauses added later keep it.
                var query = context.BillingAudits.OrderByDescending(x => x.TimeStamp).AsQueryable();
                query = ApplySearchCondition(searchCondition, query);
                // Paging applies only when both values are positive; otherwise every match is
                // returned. Example: PageNo 3 and PageSize 20 skip 40 rows and take rows 41 to 60.
                if (searchCondition.PageNo > 0 && searchCondition.PageSize > 0)
                {
                    query = query.Skip((searchCondition.PageNo - 1) * searchCondition.PageSize).Take(searchCondition.PageSize);
                }
                return query.ToList();
            }
        }

        private static IQueryable<BillingAudit> ApplySearchCondition(BillingAuditSearchCondition searchCondition, IQueryable<BillingAudit> query)
        {
            // Filters combine with AND; a null value or an empty InvoiceNo leaves that filter out,
            // and a null searchCondition throws.
            if (searchCondition.TenantId.HasValue)
            {
                query = query.Where(x => x.ParentTenantId == searchCondition.TenantId.Value);
            }
            if (searchCondition.InvoiceId.HasValue)
            {
                query = query.Where(x => x.InvoiceId == searchCondition.InvoiceId.Value);
            }
            if (!string.IsNullOrEmpty(searchCondition.InvoiceNo))
            {
                query = query.Where(x => x.InvoiceNo == searchCondition.InvoiceNo);
            }
            if (searchCondition.InvoiceDate.HasValue)
            {
                query = query.Where(x => x.InvoiceDate == searchCondition.InvoiceDate.Value);
            }
            if (searchCondition.BillingAuditStatus.HasValue)
            {
                // The enum is copied into a local int so the query compares the stored integer
                // column against a plain integer value.
                int value = (int)searchCondition.BillingAuditStatus.Value;
                query = query.Where(x => x.BillingAuditStatusValue == value);
            }
            if (searchCondition.BillFrequency.HasValue)
            {
                int value = (int)searchCondition.BillFrequency.Value;
                query = query.Where(x => x.BillingFrequencyValue == value);
            }
            return query;
        }
    }
}
