/*
 * Adds, updates, deletes and reads billing settings, where a setting with a null TenantId serves
 * as a global row shared by every tenant. Each method opens and disposes its own object context.
 * Lookups by frequency or by id accept either the tenant's own row or a global row and sort
 * TenantId descending so that, with SQL Server placing nulls lowest, the tenant's row is chosen
 * ahead of the global one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Billing.Model;
using System.Transactions;

namespace NorbeVex.Billing.SqlDAL
{
    public class BillingSettingDAL : DAL.IBillingSettingDAL
    {
        public Guid AddBillingSetting(BillingSetting entity)
        {
            using (BillingModelObjectContext context = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                context.BillingSettings.AddObject(entity);
                context.SaveChanges();
            }
            return entity.Id;
        }

        public void UpdateBillingSetting(BillingSetting entity)
        {
            using (BillingModelObjectContext context = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                // Attach leaves the entity Unchanged, so it is forced to Modified and every scalar
                // column is written on save.
                context.BillingSettings.Attach(entity);
                context.ObjectStateManager.ChangeObjectState(entity, System.Data.Entity.EntityState.Modified);
                context.SaveChanges();
            }
        }

        public void DeleteBillingSetting(Guid id, Guid tenantId)
        {
            using (BillingModelObjectContext context = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                // Both id and tenant must match, and tenantId cannot be null here, so global rows
                // are never deleted through this method; a missing row is ignored without error.
                var item = context.BillingSettings.Where(x => x.Id == id && x.TenantId == tenantId).FirstOrDefault();
                if (item != null)
                {
                    context.DeleteObject(item);
                    context.SaveChanges();
                }
            }
        }

        public BillingSetting GetBillingSetting(BillFrequency frequency, Guid? tenantId)
        {
            // Suppress runs this read outside any ambient transaction the caller has open, so the
            // lookup does not take part in it.
            using (var transaction = new TransactionScope(TransactionScopeOption.Suppress))
            {
                using (BillingModelObjectContext context = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
                {
                    int feqValue = (int)frequency;
                    // Example: tenant T has a Monthly row and a global Monthly row also exists;
                    // both match, descending order puts T's row first, and FirstOrDefault returns
                    // it. With a null tenantId only global rows can match, and null is returned
                    // when none exist.
                    return context.BillingSettings.Where(x => x.BillFrequencyValue == feqValue && (x.TenantId == tenantId || x.TenantId == null)).OrderByDescending(x => x.TenantId).FirstOrDefault();
                }
            }
        }

        public BillingSetting GetBillingSettingById(Guid id, Guid? tenantId)
        {
            using (BillingModelObjectContext context = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                // The same tenant-first choice as above, keyed by Id; a row owned by a different
                // tenant is never returned.
                return context.BillingSettings.Where(x => x.Id == id && (x.TenantId == tenantId || x.TenantId == null)).OrderByDescending(x => x.TenantId).FirstOrDefault();
            }
        }

        public List<BillingSetting> GetGlobalBillingSettings()
        {
            using (BillingModelObjectContext context = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                // Returns every global row, whatever its frequency.
                return context.BillingSettings.Where(x => x.TenantId == null).ToList();

            }
        }
    }
}
