/*
 * Declares the storage contract for three payment record kinds, each addressed by tenant: API
 * accounts, one account setting per tenant, and payment audits.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

using NorbeVex.Library;
using NorbeVex.Billing.Model;

namespace NorbeVex.Billing.DAL
{
    public interface IPaymentDAL
    {
        //api
        Dictionary<Guid, PaymentApiAccount> GetApiAccounts(Guid tenantId);

        PaymentApiAccount GetApiAccount(Guid tenantId, PaymentAccountType type);

        Guid CreateApiAccount(PaymentApiAccount account);

        void UpdateApiAccount(PaymentApiAccount account);

        /// <summary>
        /// Delete and single lookup identify an API account by tenant and account type, not by the
        /// Guid that CreateApiAccount returns.
        /// </summary>
        void DeleteApiAccount(Guid tenantId, PaymentAccountType type);

        //setting
        PaymentAccountSetting GetAccountSetting(Guid tenantId);

        Dictionary<Guid, PaymentAccountSetting> SearchAccountSettings(Guid[] tenantIds);

        /// <summary>
        /// Unlike the other create methods, this returns no id, and the setting is read and deleted
        /// by tenant id alone.
        /// </summary>
        void CreateAccountSetting(PaymentAccountSetting entity);

        void UpdateAccountSetting(PaymentAccountSetting entity);

        void DeleteAccountSetting(Guid tenantId);

        //audit
        Guid CreatePaymentAudit(PaymentAudit entity);

        /// <summary>
        /// Audits are created one at a time, while SearchPaymentAudits returns a paged result
        /// object.
        /// </summary>
        void UpdatePaymentAudit(PaymentAudit entity);

        PaymentAuditSearchResult SearchPaymentAudits(PaymentAuditSearchCondition condition);
    }
}
