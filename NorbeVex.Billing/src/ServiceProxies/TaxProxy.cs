/*
 * Static pass-through to ITaxService, resolved from ServiceLocator on each call; a null tenant id
 * is forwarded to the tax-rate lookup as it is.
 */
namespace NorbeVex.Billing.ServiceProxies
{
    using System;
    using NorbeVex.Billing.Model;
    using NorbeVex.Billing.ServiceContracts;
    using NorbeVex.Library;

    /// <summary>
    /// Tax Proxy class
    /// </summary>
    public static class TaxProxy
    {
        public static TaxRate GetTaxRateByTenantId(Guid? tenantId)
        {
            return ServiceLocator.Resolve<ITaxService>().GetTaxRateByTenantId(tenantId);
        }

        public static Guid AddTaxRate(TaxRate taxRate)
        {
            return ServiceLocator.Resolve<ITaxService>().AddTaxRate(taxRate);
        }
    }
}
