/*
 * Declares the storage contract for billing settings, which are added, updated, deleted and
 * fetched per tenant. Settings can also be looked up by bill frequency, by id, or as the list
 * returned by GetGlobalBillingSettings.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

using NorbeVex.Library;
using NorbeVex.Billing.Model;

namespace NorbeVex.Billing.DAL
{
    public interface IBillingSettingDAL
    {
        Guid AddBillingSetting(BillingSetting entity);
        void UpdateBillingSetting(BillingSetting entity);
        void DeleteBillingSetting(Guid id, Guid tenantId);
        /// <summary>
        /// Both lookups take a nullable tenant id, while DeleteBillingSetting requires a non-null
        /// one.
        /// </summary>
        BillingSetting GetBillingSetting(BillFrequency frequency, Guid? tenantId);
        BillingSetting GetBillingSettingById(Guid id, Guid? tenantId);
        List<BillingSetting> GetGlobalBillingSettings();
    }
}
