/*
 * Reads and writes each tenant's single payment account setting through the billing DAL, and
 * reaches PayPal Adaptive Payments and Authorize.Net with the credentials of the parent tenant's
 * API account. The meaning of StoreKey depends on the account type: for PayPal it is the
 * preapproval key; for Authorize.Net it is the bare customer profile id while inactive, and
 * "customer profile id/payment profile id" once a payment method is saved. For Authorize.Net the
 * calls must run in order: first CreateAuthorizeNetCustomerProfile, then
 * GetAuthorizeNetHostedFormToken for the payer's page, then SaveAuthorizeNetPaymentProfile. Pay
 * accepts only an account whose Status is true and whose StoreKey is set.
 */
namespace NorbeVex.Billing.Services
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Globalization;
    using System.Linq;
    using NorbeVex.Billing.DAL;
    using NorbeVex.Billing.Model;
    using NorbeVex.Billing.ServiceContracts;
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Model.TenantManagement;
    using NorbeVex.ServiceContracts.TenantManagement;
    using PayPal.AdaptivePayments;
    using PayPalModel = PayPal.AdaptivePayments.Model;

    /// <summary>
    /// Tenants' payment accounts, the payment API accounts of their parent tenants and the payment
    /// audits; pays an invoice through the processor of the tenant's account type. A tenant's PayPal
    /// preapproval and Authorize.Net customer profile are set up at the gateway through the API
    /// account of its parent tenant; the account they are kept in stays inactive until the payer
    /// has approved (PayPal) or entered a payment method (Authorize.Net).
    /// </summary>
    [System.ServiceModel.Activation.AspNetCompatibilityRequirements(RequirementsMode =
              System.ServiceModel.Activation.AspNetCompatibilityRequirementsMode.Allowed)]
    public class PaymentService : IPaymentService
    {
        /// <summary>
        /// The factory is asked on every access, and the service caches nothing between calls.
        /// </summary>
        private static IPaymentDAL PaymentDAL
        {
            get { return DALImplementationFactory.Resolve<IPaymentDAL>(); }
        }

        /// <summary>
        /// This is the only method here that turns a DbException into a BillingException; the other
        /// DAL calls let their exceptions through. A null answer means the tenant has no account,
        /// which GetAccountDetails, Pay and SaveAccount each test for.
        /// </summary>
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
            // PayPal and credit card accounts each call their gateway live, so reading the details
            // needs the parent tenant's API account and can throw. Any other type gets a plain
            // PaymentAccount with no gateway call.
            switch (setting.AccountType)
            {
                case PaymentAccountType.PayPal:
                    account = new PayPalAccount { PreApprovalKey = setting.StoreKey, PreapprovalDetails = PreapprovalDetails(setting) };
                    break;
                case PaymentAccountType.CreditCard:
                    account = new CreditCardAccount { CreditCardInfo = CreditCardInfo(setting) };
                    break;
                default:
                    account = new PaymentAccount();
                    break;
            }

            // This runs after the type-specific object is built and fills the shared fields
            // (tenant, type, key, email, currency, audit fields, status) from the stored setting.
            CopyAccount(setting, account);
            return account;
        }

        public void CreateAccount(PaymentAccount account)
        {
            Guard.Null("account", account);
            Guard.NullGuid("account.TenantId", account.TenantId);
            // The setting is built fresh, so only the fields CopyAccount carries reach the DAL;
            // subtype fields such as PreApprovalKey or CreditCardInfo are not stored.
            var setting = new PaymentAccountSetting();
            CopyAccount(account, setting);
            // CopyAccount has already copied the caller's Created fields; these two lines
            // overwrite them with the current user and the local time from DateTime.Now.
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
            // Only the Updated fields are overwritten; CreatedBy and CreatedOn go to the DAL as
            // the caller's object had them.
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
            // All three conditions must hold. An account saved by CreatePreapprovalRequest or
            // CreateAuthorizeNetCustomerProfile has Status false, so it fails here until something
            // sets Status to true.
            if (account == null || !account.Status || string.IsNullOrEmpty(account.StoreKey))
            {
                throw new BillingException("The tenant has no active payment account.");
            }

            // The API account is looked up by the invoice's own ParentTenantId, not through the
            // tenant service as ParentApiAccount does. A missing one throws
            // InvalidPaymentAPIAccountException before any processor is chosen.
            PaymentApiAccount apiAccount = ApiAccount(invoiceDetails.ParentTenantId, account.AccountType);
            return PaymentProcessorFactory.GetPaymentProcessor(account.AccountType).Pay(invoiceDetails, account, apiAccount);
        }

        public PaymentAuditSearchResult SearchPaymentAudits(PaymentAuditSearchCondition condition)
        {
            Guard.Null("condition", condition);
            return PaymentDAL.SearchPaymentAudits(condition);
        }

        /// <summary>
        /// The ids go to the DAL unchecked; the answer is keyed by tenant id.
        /// </summary>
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
            // An empty Id is replaced before the insert, and the caller's object is changed, so it
            // holds the new id as well.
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
        /// Asks PayPal for a preapproval key and keeps it as the tenant's inactive PayPal account;
        /// answers the key and PayPal's page where the payer approves it.
        /// </summary>
        public PreapprovalResponse CreatePreapprovalRequest(PreapprovalRequest request)
        {
            Guard.Null("request", request);
            Guard.NullGuid("request.TenantId", request.TenantId);
            // Throws BillingException when the tenant or its parent is not found, and
            // InvalidPaymentAPIAccountException when the parent has no PayPal API account.
            PaymentApiAccount apiAccount = ParentApiAccount(request.TenantId, PaymentAccountType.PayPal);
            // An unset starting date becomes today. Dates are formatted as a four-digit year and
            // two-digit month and day, with the invariant culture, so the server's culture does
            // not change the text sent.
            var preapproval = new PayPalModel.PreapprovalRequest(new PayPalModel.RequestEnvelope("en_US"), request.CancelUrl, request.CurrencyCode, request.ReturnUrl,
                (request.StartingDate == default(DateTime) ? DateTime.Now : request.StartingDate).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture))
            {
                // An unset ending date is sent as null, so no ending date goes to PayPal.
                endingDate = request.EndingDate == default(DateTime) ? null : request.EndingDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                senderEmail = request.Email
            };
            PayPalModel.PreapprovalResponse answer = new AdaptivePaymentsService(BillingSchedulerHelper.GetPayPalConfig(apiAccount)).Preapproval(preapproval);
            // Both failure ack codes, or a success with no key, count as a refusal; any other ack
            // code with a key passes.
            if (answer.responseEnvelope.ack == PayPalModel.AckCode.FAILURE || answer.responseEnvelope.ack == PayPalModel.AckCode.FAILUREWITHWARNING || string.IsNullOrEmpty(answer.preapprovalKey))
            {
                throw new BillingException("PayPal refused the preapproval: " + string.Join(" ", answer.error.Select(e => e.message)));
            }

            // The new PayPalAccount has Status false, so the account is saved inactive. Through
            // SaveAccount it replaces any existing setting of the tenant, whatever its type.
            SaveAccount(new PayPalAccount { TenantId = request.TenantId, AccountType = PaymentAccountType.PayPal, StoreKey = answer.preapprovalKey, Email = request.Email, CurrencyCode = request.CurrencyCode });
            return new PreapprovalResponse
            {
                PreapprovalKey = answer.preapprovalKey,
                ReturnUrl = (apiAccount.Mode ? "https://www.paypal.com" : "https://www.sandbox.paypal.com") + "/cgi-bin/webscr?cmd=_ap-preapproval&preapprovalkey=" + Uri.EscapeDataString(answer.preapprovalKey)
            };
        }

        public void CreateCreditCardAccount(CreditCardAccount account)
        {
            Guard.Null("account", account);
            // The type is forced to CreditCard, whatever the caller set.
            account.AccountType = PaymentAccountType.CreditCard;
            if (account.CreditCardInfo != null && !string.IsNullOrEmpty(account.CreditCardInfo.CardNumber))
            {
                account.StoreKey = account.CreditCardInfo.CardNumber + "/" + account.CreditCardInfo.CCV;
            }

            // Saved with the Status and other shared fields exactly as the caller gave them.
            SaveAccount(account);
        }

        /// <summary>
        /// The tenant's Authorize.Net customer profile id: the one its credit card account keeps,
        /// else a profile created at the gateway and kept as the tenant's inactive account.
        /// </summary>
        public string CreateAuthorizeNetCustomerProfile(Guid tenantId)
        {
            Guard.NullGuid("tenantId", tenantId);
            // Only a credit card account with a bare key yields an id. A PayPal account or an
            // activated key such as "123/456" yields null, so a new profile is created and saved
            // over that account with Status false.
            string profileId = CustomerProfileId(tenantId);
            if (profileId == null)
            {
                // The returned ProfileID becomes the bare StoreKey of the new, inactive account.
                profileId = AuthorizeNetGateway(tenantId).CreateCustomer(tenantId.ToString()).ProfileID;
                SaveAccount(new CreditCardAccount { TenantId = tenantId, AccountType = PaymentAccountType.CreditCard, StoreKey = profileId });
            }

            return profileId;
        }

        public string GetAuthorizeNetHostedFormToken(Guid tenantId, string returnUrl, string returnUrlText)
        {
            // This needs a bare profile id, so it works only before
            // SaveAuthorizeNetPaymentProfile; afterwards it throws BillingException.
            return AuthorizeNetGateway(tenantId).GetHostedProfilePageToken(RequiredCustomerProfileId(tenantId), returnUrl, returnUrlText);
        }

        /// <summary>
        /// Activates the tenant's credit card account with the first payment method of its customer
        /// profile (the key customer profile id/payment profile id).
        /// </summary>
        public void SaveAuthorizeNetPaymentProfile(Guid tenantId)
        {
            // A second call after activation throws, because the key then contains "/".
            string profileId = RequiredCustomerProfileId(tenantId);
            AuthorizeNet.Customer customer = AuthorizeNetGateway(tenantId).GetCustomer(profileId);
            // The profile must already hold a payment method, which the payer enters on the hosted
            // page.
            if (customer.PaymentProfileIds.Count == 0)
            {
                throw new BillingException("The Authorize.Net customer profile holds no payment method.");
            }

            // This is never null here, because RequiredCustomerProfileId already found the
            // setting.
            PaymentAccountSetting account = GetAccountSetting(tenantId);
            // Profile "123" with first payment profile "456" gives key "123/456"; from then on
            // CustomerProfileId answers null for this tenant.
            account.StoreKey = profileId + "/" + customer.PaymentProfileIds[0];
            account.Status = true;
            UpdateAccount(account);
        }

        // The preapproval as PayPal answers it: approved once the payer has approved it.
        private static PreapprovalDetails PreapprovalDetails(PaymentAccountSetting account)
        {
            // Without a key, PayPal is not called.
            if (string.IsNullOrEmpty(account.StoreKey))
            {
                return null;
            }

            // The parent tenant's API account is looked up through the tenant service on every
            // call.
            PayPalModel.PreapprovalDetailsResponse answer = new AdaptivePaymentsService(BillingSchedulerHelper.GetPayPalConfig(ParentApiAccount(account.TenantId, PaymentAccountType.PayPal)))
                .PreapprovalDetails(new PayPalModel.PreapprovalDetailsRequest(new PayPalModel.RequestEnvelope("en_US"), account.StoreKey));
            // A refusal throws, so GetAccountDetails fails for any PayPal account whose stored key
            // PayPal rejects.
            if (answer.responseEnvelope.ack == PayPalModel.AckCode.FAILURE || answer.responseEnvelope.ack == PayPalModel.AckCode.FAILUREWITHWARNING)
            {
                throw new BillingException("PayPal refused the preapproval details: " + string.Join(" ", answer.error.Select(e => e.message)));
            }

            return new PreapprovalDetails
            {
                Approved = answer.approved, Status = answer.status, SenderEmail = answer.senderEmail, CurrencyCode = answer.currencyCode, StartingDate = answer.startingDate,
                EndingDate = answer.endingDate, ReturnUrl = answer.returnUrl, CancelUrl = answer.cancelUrl
            };
        }

        // The payment method of the account's customer profile (customer profile id/payment profile id), if the profile holds one.
        private static CreditCardInfo CreditCardInfo(PaymentAccountSetting account)
        {
            if (string.IsNullOrEmpty(account.StoreKey))
            {
                return null;
            }

            // "123/456" splits into ["123", "456"], and a bare "123" splits into ["123"].
            string[] key = account.StoreKey.Split('/');
            AuthorizeNet.Customer customer = AuthorizeNetGateway(account.TenantId).GetCustomer(key[0]);
            // With a one-part key the first payment profile of the customer is taken; with two
            // parts, only the one equal to key[1]. The result is null if none matches.
            string paymentProfileId = customer.PaymentProfileIds.FirstOrDefault(id => key.Length == 1 || id == key[1]);
            return paymentProfileId == null ? null : new CreditCardInfo { CustomerProfileId = customer.ProfileID, PaymentProfileId = paymentProfileId };
        }

        private void SaveAccount(PaymentAccount account)
        {
            // The existence check and the write are separate calls; only the check goes through
            // GetAccountSetting's DbException wrapping.
            if (GetAccountSetting(account.TenantId) == null)
            {
                CreateAccount(account);
            }
            else
            {
                UpdateAccount(account);
            }
        }

        // A credit card account's key before a payment method is saved is the customer profile id alone.
        private string CustomerProfileId(Guid tenantId)
        {
            PaymentAccountSetting account = GetAccountSetting(tenantId);
            // This is null for a missing account, another type, an empty key, or a key that
            // contains "/".
            return account != null && account.AccountType == PaymentAccountType.CreditCard && !string.IsNullOrEmpty(account.StoreKey) && !account.StoreKey.Contains("/")
                ? account.StoreKey : null;
        }

        private string RequiredCustomerProfileId(Guid tenantId)
        {
            Guard.NullGuid("tenantId", tenantId);
            string profileId = CustomerProfileId(tenantId);
            if (profileId == null)
            {
                throw new BillingException("The tenant has no Authorize.Net customer profile.");
            }

            return profileId;
        }

        private static AuthorizeNet.CustomerGateway AuthorizeNetGateway(Guid tenantId)
        {
            PaymentApiAccount apiAccount = ParentApiAccount(tenantId, PaymentAccountType.CreditCard);
            // Mode true selects Live, false selects Test; a new gateway is built on each call from
            // the parent's UserName and Password.
            return new AuthorizeNet.CustomerGateway(apiAccount.UserName, apiAccount.Password, apiAccount.Mode ? AuthorizeNet.ServiceMode.Live : AuthorizeNet.ServiceMode.Test);
        }

        private static PaymentApiAccount ParentApiAccount(Guid tenantId, PaymentAccountType type)
        {
            Tenant tenant = ServiceLocator.Resolve<ITenantService>().GetTenantDetailsByTenantId(tenantId.ToString());
            if (tenant == null || tenant.TenantDetails == null || string.IsNullOrEmpty(tenant.TenantDetails.ParentTenantId))
            {
                throw new BillingException("The tenant or its parent tenant is not found.");
            }

            // Guid.Parse throws FormatException if the stored parent tenant id is not a Guid.
            return ApiAccount(Guid.Parse(tenant.TenantDetails.ParentTenantId), type);
        }

        private static PaymentApiAccount ApiAccount(Guid parentTenantId, PaymentAccountType type)
        {
            PaymentApiAccount apiAccount = PaymentDAL.GetApiAccount(parentTenantId, type);
            if (apiAccount == null)
            {
                throw new InvalidPaymentAPIAccountException("No payment API account is set up for this account type.");
            }

            return apiAccount;
        }

        /// <summary>
        /// Copies the ten shared fields either way between a setting and an account; fields of
        /// subtypes are left untouched.
        /// </summary>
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
