/*
 * Declares the tax service contract over WCF for adding a tax rate and fetching one by optional
 * tenant id.
 */
using System;
using System.ServiceModel;
using System.Data.Common;

using NorbeVex.Library;
using NorbeVex.Library.Helpers;

using NorbeVex.Billing.Model;
using NorbeVex.Billing.DAL;

namespace NorbeVex.Billing.ServiceContracts
{
    #region Service Contract
    [ServiceContract]
    public interface ITaxService
    {
        [OperationContract]
        Guid AddTaxRate(TaxRate taxRate);
        [OperationContract]
        TaxRate GetTaxRateByTenantId(Guid? tenantId);
    }
    #endregion
}
