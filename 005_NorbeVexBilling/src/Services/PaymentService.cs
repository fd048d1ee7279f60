namespace NorbeVex.Billing.Services
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using NorbeVex.Billing.DAL;
    using NorbeVex.Billing.Model;
    using NorbeVex.Billing.ServiceContracts;
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;

    /// <summary>
    /// Tenants' payment accounts, the payment API accounts of their parent tenants and the payment
    /// audits; pays an invoice through the processor of the tenant's account type.
    /// </summary>
    [System.ServiceModel.Activation.AspNetCompatibilityRequirements(RequirementsMode =
              System.ServiceModel.Activation.AspNetCompatibilityRequirementsMode.Allowed)]
    public class PaymentService : IPaymentService
    {
        private static IPaymentDAL PaymentDAL
        {
            get { return DALImplementationFactory.Resolve<IPaymentDAL>(); }
        }

        public PaymentAccountSetting GetAccountSetting(Guid tenantId)
        {
            Guard.NullGuid("tenantId", tenantId);
            try
            {
                return PaymentDAL.GetAccountSetting(tenantId);
            }
            catch (DbException dbException)
            {
                throw new BillingException("Error while fetching the payment account", dbException);
            }
        }

        public PaymentAccount GetAccountDetails(Guid tenantId)
        {
            PaymentAccountSetting setting = GetAccountSetting(tenantId);
            if (setting == null)
            {
                return null;
            }

            PaymentAccount account;
            switch (setting.AccountType)
            {
                case PaymentAccountType.PayPal:
                    account = new PayPalAccount { PreApprovalKey = setting.StoreKey };
                    break;
                case PaymentAccountType.CreditCard:
                    account = new CreditCardAccount();
                    break;
                default:
                    account = new PaymentAccount();
                    break;
            }

            CopyAccount(setting, account);
            return account;
        }

        public void CreateAccount(PaymentAccount account)
        {
            Guard.Null("account", account);
            Guard.NullGuid("account.TenantId", account.TenantId);
            var setting = new PaymentAccountSetting();
            CopyAccount(account, setting);
            setting.CreatedBy = UserIdentity.UserId;
            setting.CreatedOn = DateTime.Now;
            PaymentDAL.CreateAccountSetting(setting);
        }

        public void UpdateAccount(PaymentAccount account)
        {
            Guard.Null("account", account);
            Guard.NullGuid("account.TenantId", account.TenantId);
            var setting = new PaymentAccountSetting();
            CopyAccount(account, setting);
            setting.UpdatedBy = UserIdentity.UserId;
            setting.UpdatedOn = DateTime.Now;
            PaymentDAL.UpdateAccountSetting(setting);
        }

        public void DeleteAccount(Guid tenantId)
        {
            Guard.NullGuid("tenantId", tenantId);
            PaymentDAL.DeleteAccountSetting(tenantId);
        }

        /// <summary>
        /// Pays the invoice's balance from the tenant's active payment account, through the API
        /// account of the invoice's parent tenant; answers the amount paid.
        /// </summary>
        public double Pay(Invoice invoiceDetails)
        {
            Guard.Null("invoiceDetails", invoiceDetails);
            PaymentAccountSetting account = GetAccountSetting(invoiceDetails.TenantId);
            if (account == null || !account.Status || string.IsNullOrEmpty(account.StoreKey))
            {
                throw new BillingException("The tenant has no active payment account.");
            }

            PaymentApiAccount apiAccount = PaymentDAL.GetApiAccount(invoiceDetails.ParentTenantId, account.AccountType);
            if (apiAccount == null)
            {
                throw new InvalidPaymentAPIAccountException("No payment API account is set up for this account type.");
            }

            return PaymentProcessorFactory.GetPaymentProcessor(account.AccountType).Pay(invoiceDetails, account, apiAccount);
        }

        public PaymentAuditSearchResult SearchPaymentAudits(PaymentAuditSearchCondition condition)
        {
            Guard.Null("condition", condition);
            return PaymentDAL.SearchPaymentAudits(condition);
        }

        public Dictionary<Guid, PaymentAccountSetting> GetChildAccountSettings(Guid[] tenantIds)
        {
            return PaymentDAL.SearchAccountSettings(tenantIds);
        }

        public PaymentApiAccount GetApiAccount(Guid tenantId, PaymentAccountType type)
        {
            Guard.NullGuid("tenantId", tenantId);
            return PaymentDAL.GetApiAccount(tenantId, type);
        }

        public Dictionary<Guid, PaymentApiAccount> GetApiAccounts(Guid tenantId)
        {
            Guard.NullGuid("tenantId", tenantId);
            return PaymentDAL.GetApiAccounts(tenantId);
        }

        public Guid CreateApiAccount(PaymentApiAccount account)
        {
            Guard.Null("account", account);
            Guard.NullGuid("account.TenantId", account.TenantId);
            if (account.Id == Guid.Empty)
            {
                account.Id = Guid.NewGuid();
            }

            return PaymentDAL.CreateApiAccount(account);
        }

        public void UpdateApiAccount(PaymentApiAccount account)
        {
            Guard.Null("account", account);
            PaymentDAL.UpdateApiAccount(account);
        }

        public void DeleteApiAccount(Guid tenantId, PaymentAccountType type)
        {
            Guard.NullGuid("tenantId", tenantId);
            PaymentDAL.DeleteApiAccount(tenantId, type);
        }

        /// <summary>
        /// PayPal preapprovals are set up on PayPal's pages, which this build does not reach.
        /// </summary>
        public PreapprovalResponse CreatePreapprovalRequest(PreapprovalRequest request)
        {
            throw new BillingException("PayPal preapproval is not available: the PayPal service is not part of this build.");
        }

        public void CreateCreditCardAccount(CreditCardAccount account)
        {
            Guard.Null("account", account);
            account.AccountType = PaymentAccountType.CreditCard;
            if (account.CreditCardInfo != null && !string.IsNullOrEmpty(account.CreditCardInfo.CardNumber))
            {
                account.StoreKey = account.CreditCardInfo.CardNumber + "/" + account.CreditCardInfo.CCV;
            }

            if (GetAccountSetting(account.TenantId) == null)
            {
                CreateAccount(account);
            }
            else
            {
                UpdateAccount(account);
            }
        }

        /// <summary>
        /// Authorize.Net customer profiles and hosted forms live on Authorize.Net, which this build
        /// does not reach.
        /// </summary>
        public string CreateAuthorizeNetCustomerProfile(Guid tenantId)
        {
            throw new BillingException("Authorize.Net customer profiles are not available: the Authorize.Net service is not part of this build.");
        }

        public string GetAuthorizeNetHostedFormToken(Guid tenantId, string returnUrl, string returnUrlText)
        {
            throw new BillingException("Authorize.Net hosted forms are not available: the Authorize.Net service is not part of this build.");
        }

        public void SaveAuthorizeNetPaymentProfile(Guid tenantId)
        {
            throw new BillingException("Authorize.Net payment profiles are not available: the Authorize.Net service is not part of this build.");
        }

        private static void CopyAccount(PaymentAccount from, PaymentAccount to)
        {
            to.TenantId = from.TenantId;
            to.AccountTypeValue = from.AccountTypeValue;
            to.StoreKey = from.StoreKey;
            to.Email = from.Email;
            to.CurrencyCode = from.CurrencyCode;
            to.CreatedBy = from.CreatedBy;
            to.CreatedOn = from.CreatedOn;
            to.UpdatedBy = from.UpdatedBy;
            to.UpdatedOn = from.UpdatedOn;
            to.Status = from.Status;
        }
    }
}
