using System;
using System.Collections.Generic;
using System.Linq;
using NorbeVex.Billing.DAL;
using NorbeVex.Billing.Model;

namespace NorbeVex.Billing.SqlDAL
{
    /// <summary>
    /// The tenant tax rates of a tax rate, which the tax service replaces as a whole: it deletes
    /// the stored list and inserts the new one.
    /// </summary>
    public partial class TaxServiceDAL : ITaxServiceDAL
    {
        public void CreateTenantTaxRate(List<TenantTaxRate> entity)
        {
            using (BillingModelObjectContext ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                foreach (TenantTaxRate tenantTaxRate in entity)
                {
                    ctx.TenantTaxRates.AddObject(tenantTaxRate);
                }

                ctx.SaveChanges();
            }
        }

        public void DeleteTenantTaxRateById(Guid TaxRateId)
        {
            using (BillingModelObjectContext ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                foreach (TenantTaxRate tenantTaxRate in ctx.TenantTaxRates.Where(x => x.TaxRateId == TaxRateId).ToList())
                {
                    ctx.TenantTaxRates.DeleteObject(tenantTaxRate);
                }

                ctx.SaveChanges();
            }
        }
    }
}
