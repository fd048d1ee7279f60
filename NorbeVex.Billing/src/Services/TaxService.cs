/*
 * Reads and saves a tenant's tax rate and its ordered list of tenant tax rate entries through the
 * ITaxServiceDAL resolved from DALImplementationFactory. AddTaxRate validates every entry first.
 * It then updates or creates the tax rate, deletes the entries stored under its TaxRateId and
 * inserts the new list, so saving replaces the entries rather than merging them. Database errors
 * surface as BillingException.
 */
namespace NorbeVex.Billing.Services
{
    using System;
    using System.Data.Common;
    using System.Globalization;
    using NorbeVex.Billing.DAL;
    using NorbeVex.Billing.Model;
    using NorbeVex.Billing.ServiceContracts;
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Library.Exceptions;
    using System.Linq;

    /// <summary>
    /// Tax Service implementation
    /// </summary>
    [System.ServiceModel.Activation.AspNetCompatibilityRequirements(RequirementsMode =
              System.ServiceModel.Activation.AspNetCompatibilityRequirementsMode.Allowed)]
    public class TaxService : ITaxService
    {

        public TaxRate GetTaxRateByTenantId(Guid? tenantId)
        {
            try
            {
                var taxServiceDAL = DALImplementationFactory.Resolve<ITaxServiceDAL>();
                return taxServiceDAL.GetTaxRateById(tenantId);
            }
            catch (DbException dbException)
            {
                // Only DbException is wrapped; other exceptions from the data layer pass through
                // unchanged.
                throw new BillingException("Error while fetching tax rate", dbException);
            }
        }

        public Guid AddTaxRate(TaxRate taxRate)
        {
            Guard.Null("taxRate", taxRate, false);
            Guard.NullGuid("taxRate.TaxRateId", taxRate.TaxRateId, false);

            if (taxRate.TenantTaxRates != null && taxRate.TenantTaxRates.Count > 0)
            {
                // With three entries the valid orders are 0, 1 and 2, and an order of 3 or -1
                // fails.
                int taxCount = taxRate.TenantTaxRates.Count;
                foreach (TenantTaxRate tenantTaxRateModel in taxRate.TenantTaxRates)
                {
                    // An entry is rejected only when both Name and Description are empty. The
                    // checks run in order, so each entry reports the first rule it breaks.
                    if (string.IsNullOrEmpty(tenantTaxRateModel.Name)
                        && string.IsNullOrEmpty(tenantTaxRateModel.Description))
                    {
                        throw new ArgumentException("Name, Description should not be empty.");
                    }
                    else if (tenantTaxRateModel.TaxOrder < 0 || tenantTaxRateModel.TaxOrder >= taxCount)
                    {
                        throw new BillingException(string.Format(CultureInfo.InvariantCulture
                            , "\"{0}\" order is not valid.", tenantTaxRateModel.Name));
                    }
                    else if (tenantTaxRateModel.Percentage <= 0)
                    {
                        throw new ArgumentException("Percentage should be greater than zero.");
                    }
                }
            }

            try
            {
                var taxServiceDAL = DALImplementationFactory.Resolve<ITaxServiceDAL>();
                // The existing row is looked up by TenantId, and the result decides between update
                // and create.
                if (taxServiceDAL.GetTaxRateById(taxRate.TenantId) != null)
                {
                    taxServiceDAL.UpdateTaxRate(taxRate);
                }
                else
                {
                    taxServiceDAL.CreateTaxRate(taxRate);
                }

                // Because the delete comes first, a null or empty list leaves the tax rate with no
                // entries at all.
                taxServiceDAL.DeleteTenantTaxRateById(taxRate.TaxRateId);

                if (taxRate.TenantTaxRates != null && taxRate.TenantTaxRates.Count > 0)
                {
                    taxServiceDAL.CreateTenantTaxRate(taxRate.TenantTaxRates.ToList());
                }

                return taxRate.TaxRateId;
            }
            catch (DbException dbException)
            {
                throw new BillingException("Error while adding tax rates", dbException);
            }
        }
    }
}
