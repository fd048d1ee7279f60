/*
 * Declares the storage contract for a tax rate and the tenant tax rates under it. UpdateTaxRate
 * returns a Guid, and tenant rates are created as a list and deleted by the parent TaxRateId.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

using NorbeVex.Library;
using NorbeVex.Billing.Model;

namespace NorbeVex.Billing.DAL
{
    public interface ITaxServiceDAL
    {
        TaxRate GetTaxRateById(Guid? TenantId);
        Guid CreateTaxRate(TaxRate entity);
        Guid UpdateTaxRate(TaxRate entity);
        void CreateTenantTaxRate(List<TenantTaxRate> entity);
        void DeleteTenantTaxRateById(Guid TaxRateId);
    }
}
