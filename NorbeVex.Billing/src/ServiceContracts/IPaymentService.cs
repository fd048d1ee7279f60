/*
 * Declares the payment service contract over WCF. It covers per-tenant account settings and
 * details, paying an invoice, searching payment audits, API account management and preapproval
 * requests. It also covers card accounts and a set of Authorize.Net customer, hosted-form and
 * payment-profile operations keyed by tenant.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using NorbeVex.Billing.Model;

namespace NorbeVex.Billing.ServiceContracts
{
    #region Service Contracts

    [ServiceContract]
    public interface IPaymentService
    {
        //account
        [OperationContract]
        PaymentAccountSetting GetAccountSetting(Guid tenantId);

        [OperationContract]
        PaymentAccount GetAccountDetails(Guid tenantId);

        [OperationContract]
        void CreateAccount(PaymentAccount account);

        [OperationContract]
        void UpdateAccount(PaymentAccount account);

        [OperationContract]
        void DeleteAccount(Guid tenantId);

        /// <summary>
        /// Takes only the invoice, while IPaymentProcessor.Pay also needs the account setting and
        /// API account, so those must be resolved for the invoice first.
        /// </summary>
        [OperationContract]
        double Pay(Invoice invoiceDetails);

        [OperationContract]
        PaymentAuditSearchResult SearchPaymentAudits(PaymentAuditSearchCondition condition);

        //api
        [OperationContract]
        Dictionary<Guid, PaymentAccountSetting> GetChildAccountSettings(Guid[] tenantIds);

        [OperationContract]
        PaymentApiAccount GetApiAccount(Guid tenantId, PaymentAccountType type);

        [OperationContract]
        Dictionary<Guid, PaymentApiAccount> GetApiAccounts(Guid tenantId);

        [OperationContract]
        Guid CreateApiAccount(PaymentApiAccount account);

        [OperationContract]
        void UpdateApiAccount(PaymentApiAccount account);

        /// <summary>
        /// As in IPaymentDAL, an API account is deleted and fetched by tenant and type, not by the
        /// Guid returned on create.
        /// </summary>
        [OperationContract]
        void DeleteApiAccount(Guid tenantId, PaymentAccountType type);

        [OperationContract]
        PreapprovalResponse CreatePreapprovalRequest(PreapprovalRequest request);

        [OperationContract]
        void CreateCreditCardAccount(CreditCardAccount account);

        [OperationContract]
        string CreateAuthorizeNetCustomerProfile(Guid tenantId);

        /// <summary>
        /// Takes the return URL and its link text to build a hosted form for the tenant, and
        /// returns the token as a string.
        /// </summary>
        [OperationContract]
        string GetAuthorizeNetHostedFormToken(Guid tenantId, string returnUrl, string returnUrlText);

        [OperationContract]
        void SaveAuthorizeNetPaymentProfile(Guid tenantId);
    }

    #endregion
}
