/*
 * Static facade over IPaymentService. It covers a tenant's payment account and its settings, API
 * accounts by type, card accounts, hosted payment profiles, charging an invoice and searching
 * payment audits. Every method resolves the service through ServiceLocator when called and passes
 * arguments and results straight through, so errors raised by the service reach the caller
 * unchanged.
 */
namespace NorbeVex.Billing.ServiceProxies
{
    using System;
    using System.Collections.Generic;
    using NorbeVex.Billing.Model;
    using NorbeVex.Billing.ServiceContracts;
    using NorbeVex.Library;

    public static class PaymentProxy
    {
        /// <summary>
        /// Account reads and DeleteAccount take only a tenant id, while create and update take the
        /// full account object.
        /// </summary>
        public static PaymentAccountSetting GetAccountSetting(Guid tenantId)
        {
            return ServiceLocator.Resolve<IPaymentService>().GetAccountSetting(tenantId);
        }

        public static PaymentAccount GetAccountDetails(Guid tenantId)
        {
            return ServiceLocator.Resolve<IPaymentService>().GetAccountDetails(tenantId);
        }

        public static void CreateAccount(PaymentAccount account)
        {
            ServiceLocator.Resolve<IPaymentService>().CreateAccount(account);
        }

        public static void UpdateAccount(PaymentAccount account)
        {
            ServiceLocator.Resolve<IPaymentService>().UpdateAccount(account);
        }

        public static void DeleteAccount(Guid tenantId)
        {
            ServiceLocator.Resolve<IPaymentService>().DeleteAccount(tenantId);
        }

        /// <summary>
        /// Pay hands the whole invoice to the service and returns its double result as it is; the
        /// proxy does not check the invoice first.
        /// </summary>
        public static double Pay(Invoice invoiceDetails)
        {
            return ServiceLocator.Resolve<IPaymentService>().Pay(invoiceDetails);
        }

        public static PaymentAuditSearchResult SearchPaymentAudits(PaymentAuditSearchCondition condition)
        {
            return ServiceLocator.Resolve<IPaymentService>().SearchPaymentAudits(condition);
        }

        /// <summary>
        /// Child settings come back keyed by Guid for the tenant ids passed in; an empty or null
        /// array is forwarded as given.
        /// </summary>
        public static Dictionary<Guid, PaymentAccountSetting> GetChildAccountSettings(Guid[] tenantIds)
        {
            return ServiceLocator.Resolve<IPaymentService>().GetChildAccountSettings(tenantIds);
        }

        /// <summary>
        /// Get and delete address an API account by tenant id plus PaymentAccountType, while
        /// GetApiAccounts returns all of a tenant's API accounts keyed by Guid.
        /// </summary>
        public static PaymentApiAccount GetApiAccount(Guid tenantId, PaymentAccountType type)
        {
            return ServiceLocator.Resolve<IPaymentService>().GetApiAccount(tenantId, type);
        }

        public static Dictionary<Guid, PaymentApiAccount> GetApiAccounts(Guid tenantId)
        {
            return ServiceLocator.Resolve<IPaymentService>().GetApiAccounts(tenantId);
        }

        public static Guid CreateApiAccount(PaymentApiAccount account)
        {
            return ServiceLocator.Resolve<IPaymentService>().CreateApiAccount(account);
        }

        public static void UpdateApiAccount(PaymentApiAccount account)
        {
            ServiceLocator.Resolve<IPaymentService>().UpdateApiAccount(account);
        }

        public static void DeleteApiAccount(Guid tenantId, PaymentAccountType type)
        {
            ServiceLocator.Resolve<IPaymentService>().DeleteApiAccount(tenantId, type);
        }

        /// <summary>
        /// The preapproval request and response objects pass through without change.
        /// </summary>
        public static PreapprovalResponse CreatePreapprovalRequest(PreapprovalRequest request)
        {
            return ServiceLocator.Resolve<IPaymentService>().CreatePreapprovalRequest(request);
        }

        public static void CreateCreditCardAccount(CreditCardAccount account)
        {
            ServiceLocator.Resolve<IPaymentService>().CreateCreditCardAccount(account);
        }

        /// <summary>
        /// All three profile calls take the tenant id, and the form-token call also forwards the
        /// return URL and its link text unchanged.
        /// </summary>
        public static string CreateAuthorizeNetCustomerProfile(Guid tenantId)
        {
            return ServiceLocator.Resolve<IPaymentService>().CreateAuthorizeNetCustomerProfile(tenantId);
        }

        public static string GetAuthorizeNetHostedFormToken(Guid tenantId, string returnUrl, string returnUrlText)
        {
            return ServiceLocator.Resolve<IPaymentService>().GetAuthorizeNetHostedFormToken(tenantId, returnUrl, returnUrlText);
        }

        public static void SaveAuthorizeNetPaymentProfile(Guid tenantId)
        {
            ServiceLocator.Resolve<IPaymentService>().SaveAuthorizeNetPaymentProfile(tenantId);
        }
    }
}
