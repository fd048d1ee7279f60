/*
 * Reads and writes tax rates through the billing ObjectContext, using one context per call. A
 * lookup by tenant also loads that rate's tenant-specific rates with a second query. Create and
 * update each save a single TaxRate and return its key.
 */
using System;
using System.Data;
using System.Linq;
using System.Data.Common;
using System.Data.Entity;
using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Billing.Model;
using NorbeVex.Billing.DAL;

namespace NorbeVex.Billing.SqlDAL
{
    public partial class TaxServiceDAL : ITaxServiceDAL
    {

        //Tax related SQLDAO changes
        public TaxRate GetTaxRateById(Guid? TenantId)
        {
            using (BillingModelObjectContext ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                // A null TenantId matches the rate whose TenantId is null, and any other value
                // matches that tenant's rate. With several matches, the first one the query
                // returns is used.
                TaxRate taxRate = (from x in ctx.TaxRates
                                   where TenantId != null ? x.TenantId == TenantId : x.TenantId == null
                                   select x).FirstOrDefault();
                if (taxRate != null)
                {
                    // TenantTaxRates is filled by a separate query on TaxRateId, not through the
                    // navigation property.
                    taxRate.TenantTaxRates = (from x in ctx.TenantTaxRates
                                              where x.TaxRateId == taxRate.TaxRateId
                                              select x).ToList();
                }
                return taxRate;
            }
        }

        public Guid CreateTaxRate(TaxRate entity)
        {
            using (BillingModelObjectContext ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                ctx.TaxRates.AddObject(entity);
                ctx.SaveChanges();
                return entity.TaxRateId;
            }
        }

        public Guid UpdateTaxRate(TaxRate entity)
        {
            using (BillingModelObjectContext ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                ctx.TaxRates.Attach(entity);
                // Marking the whole entity Modified writes every scalar column, so the caller must
                // pass the full record, not only the changed fields.
                ctx.ObjectStateManager.ChangeObjectState(entity, EntityState.Modified);
                ctx.SaveChanges();
                return entity.TaxRateId;
            }
        }

        //End of Tax related SQLDAO changes
    }
}
