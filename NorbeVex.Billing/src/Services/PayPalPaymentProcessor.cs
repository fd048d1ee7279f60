/*
 * Charges a tenant's invoice through PayPal Adaptive Payments using a stored preapproval, then
 * records the outcome. Pay builds the request with FormPayRequest, sends it and sorts the response
 * into three cases. A failure ack or a pay error list leaves the paid amount at zero, while a
 * clean response marks the invoice paid through UpdateBillPayment. GetError and GetPayError turn
 * the two PayPal error shapes into text for the audit. Whatever the outcome, Pay persists one
 * PaymentAudit and raises a bill payment event after the call, then returns the invoice amount on
 * success or zero otherwise.
 */
using NorbeVex.Billing.DAL;
using NorbeVex.Billing.Model;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Billing.ServiceContracts;

using PayPal;
using PayPal.AdaptivePayments;
using PayPal.AdaptivePayments.Model;

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Text;

namespace NorbeVex.Billing.Services
{
    /// <summary>
    /// This class handles automatic billing through PayPal
    /// </summary>
    public class PayPalPaymentProcessor : IPaymentProcessor
    {
        #region IPaymentProcessor Members

        /// <summary>
        /// Makes the payment using the PayPal services.
        /// </summary>
        /// <param name="invoiceDetails">The invoice details.</param>
        /// <param name="account">The account.</param>
        /// <param name="apiAccount">The API Account</param>
        /// <returns>
        /// The amount deducted from the users account
        /// </returns>
        public double Pay(Invoice invoiceDetails, PaymentAccountSetting account, PaymentApiAccount apiAccount)
        {
            double invoiceAmount = invoiceDetails.Amount;
            double paidAmount = 0.0;

            // The helper derives the attempt count for this invoice before the call, and the audit
            // row stores it.
            int auditAttempt = BillingSchedulerHelper.GetPaymentAuditAttempt(invoiceDetails);

            PayRequest payRequest = FormPayRequest(invoiceDetails, account, apiAccount);
            // The service is configured from the same API account whose email becomes the single
            // receiver in FormPayRequest.
            AdaptivePaymentsService adaptivePaymentsService = new AdaptivePaymentsService(BillingSchedulerHelper.GetPayPalConfig(apiAccount));
            PayResponse payResponse = null;

            // Amount here is the invoice Amount, while the request charges BalanceAmount. The
            // audit is filled in step by step below and written once at the end.
            PaymentAudit payAudit = new PaymentAudit
            {
                InvoiceId = invoiceDetails.Id,
                InvoiceNo = invoiceDetails.InvoiceNo,
                AccountType = PaymentAccountType.PayPal,
                TenantId = invoiceDetails.TenantId,
                Attempt = auditAttempt,
                Amount = invoiceAmount,
                TransactionDate = DateTime.Now
            };

            try
            {
                payResponse = adaptivePaymentsService.Pay(payRequest);

                // PayPal's execution status becomes the audit status. When the envelope reports
                // failure, it is replaced with FAILURE further down.
                payAudit.Status = payResponse.paymentExecStatus;

                // Any ack other than the two failure codes, such as a success with warning, counts
                // as accepted.
                if (payResponse.responseEnvelope.ack != AckCode.FAILURE && payResponse.responseEnvelope.ack != AckCode.FAILUREWITHWARNING)
                {
                    // An accepted envelope can still carry per-payment errors. In that case only
                    // the details are recorded and paidAmount stays zero, so the caller sees that
                    // nothing was paid.
                    if (payResponse.payErrorList != null && payResponse.payErrorList.payError != null && payResponse.payErrorList.payError.Count > 0)
                    {
                        payAudit.Details = GetPayError(payResponse.payErrorList.payError);
                    }
                    else
                    {
                        // Only this branch sets paidAmount. It is set before UpdateBillPayment, so
                        // the catch block can tell a failed invoice update apart from a failed
                        // charge. The pay key becomes the audit transaction id.
                        paidAmount = invoiceAmount;
                        payAudit.TransactionId = payResponse.payKey;
                        UpdateBillPayment(invoiceDetails, payResponse.payKey);
                    }
                }
                else
                {
                    payAudit.Status = "FAILURE";
                    // GetError accepts a null or empty error list and returns an empty string for
                    // it.
                    payAudit.Details = GetError(payResponse.error);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed so that the audit entry is always written and the event
                // is always raised for the attempt. A payment already taken keeps its status.
                if (paidAmount <= 0)
                {
                    payAudit.Status = "ERROR";
                }
                payAudit.Details = ex.Message;
                Logger.Debug(ex);
            }

            // The trace is written for every attempt, failed ones included, with the amount
            // formatted as invariant-culture currency.
            Logger.Trace("Auto payment made via PayPal for InvoiceNo: {0} ({1}), TenantId: {2}",
                    invoiceDetails.InvoiceNo,
                    invoiceAmount.ToString("C", CultureInfo.InvariantCulture),
                    invoiceDetails.TenantId);

            // The audit is persisted after the try block, so a success, a decline and an exception
            // all produce exactly one row with the final status and details.
            DALImplementationFactory.Resolve<IPaymentDAL>().CreatePaymentAudit(payAudit);

            // The event receives the same audit object that was just stored.
            BillingSchedulerHelper.RaiseBillPaymentEvent(invoiceDetails, payAudit);

            // Returns the full invoice Amount on success, and 0.0 for every decline, pay error or
            // exception.
            return paidAmount;
        }

        /// <summary>
        /// Gets the pay error.
        /// </summary>
        /// <param name="list">The list.</param>
        private static string GetPayError(List<PayError> list)
        {
            // Each pay error becomes one newline-terminated line with its id, category, exception
            // id, message and severity, read from the nested error object.
            StringBuilder stringBuilder = new StringBuilder();
            foreach (PayError error in list)
            {
                stringBuilder.AppendFormat(CultureInfo.InvariantCulture,
                        "ErrorId: {0}, Category: {1}, ExceptionId: {2}, Message: {3}, Severity: {4}\n",
                        error.error.errorId, error.error.category, error.error.exceptionId, error.error.message, error.error.severity);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Records the charge against the invoice. It adds a card payment for the current
        /// BalanceAmount with the pay key in its notes, marks the invoice Paid, and saves both
        /// changes in one UpdateInvoice call. CreatedBy comes from the current user identity.
        /// </summary>
        private static void UpdateBillPayment(Invoice invoiceDetails, string payKey)
        {
            var payment = new NorbeVex.Billing.Model.InvoicePayment()
            {
                TenantId = invoiceDetails.TenantId,
                InvoiceId = invoiceDetails.Id,
                ParentTenantId = invoiceDetails.ParentTenantId,
                PaymentMode = NorbeVex.Billing.Model.PaymentMode.Card,
                PaymentDate = DateTime.Now,
                PaidAmount = invoiceDetails.BalanceAmount,
                CreatedBy = UserIdentity.UserId,
                Notes = string.Format(CultureInfo.InvariantCulture, "Paid via Paypal. PayKey={0}", payKey)
            };

            invoiceDetails.Payments.Add(payment);
            invoiceDetails.InvoiceStatus = NorbeVex.Billing.Model.InvoiceStatus.Paid;
            ServiceLocator.Resolve<IBillingService>().UpdateInvoice(invoiceDetails);
        }

        /// <summary>
        /// Forms the pay request.
        /// </summary>
        /// <param name="invoiceDetails">The invoice details.</param>
        /// <param name="account">The account.</param>
        /// <param name="apiAccount">The API Account.</param>
        /// <returns>The pay request.</returns>
        private static PayRequest FormPayRequest(Invoice invoiceDetails, PaymentAccountSetting account, PaymentApiAccount apiAccount)
        {
            // The request has exactly one receiver, the API account email, who is paid the
            // invoice's BalanceAmount. With primary set to false, the payment is not chained.
            ReceiverList receiverList = new ReceiverList();
            receiverList.receiver = new List<Receiver>();

            // BalanceAmount is a double and is converted to the decimal amount the PayPal receiver
            // takes.
            Receiver receiver = new Receiver(Convert.ToDecimal(invoiceDetails.BalanceAmount));

            receiverList.receiver.Add(receiver);
            receiver.email = apiAccount.Email;
            receiver.primary = false;
            // The receiver's invoice id is the invoice Id; the InvoiceNo appears only in the memo.
            receiver.invoiceId = invoiceDetails.Id.ToString();
            receiver.paymentType = "SERVICE";

            // Cancel and return URLs are read from appSettings, and a missing key puts null into
            // the request.
            string CANCEL_URL = ConfigurationManager.AppSettings["Payment_CancelUrl"];
            string RETURN_URL = ConfigurationManager.AppSettings["Payment_ReturnUrl"];

            // The PAY action combined with the preapproval key below lets PayPal charge the sender
            // without a redirect, in the account's own currency code.
            PayRequest request = new PayRequest(new RequestEnvelope("en_US"), "PAY", CANCEL_URL, account.CurrencyCode, receiverList, RETURN_URL);
            request.preapprovalKey = account.StoreKey;
            request.reverseAllParallelPaymentsOnError = true;
            request.senderEmail = account.Email;

            // The memo shows the invoice number and the period dates, formatted with the invariant
            // culture's default date-time pattern.
            request.memo = string.Format(CultureInfo.InvariantCulture, "Invoice No: #{0}, Period: {1} to {2}", invoiceDetails.InvoiceNo, invoiceDetails.StartDate, invoiceDetails.EndDate);

            return request;
        }

        /// <summary>
        /// Gets the error.
        /// </summary>
        /// <param name="list">The list.</param>
        private static string GetError(System.Collections.Generic.List<ErrorData> list)
        {
            // Each ErrorData becomes one newline-terminated line. A null or empty list gives an
            // empty string, which then becomes the audit details.
            StringBuilder stringBuilder = new StringBuilder();
            if (list != null && list.Count > 0)
            {
                foreach (ErrorData errorData in list)
                {
                    stringBuilder.AppendFormat(CultureInfo.InvariantCulture,
                            "Error Id: {0}, Message: {1}, ExceptionId: {2}, Category: {3}\n",
                            errorData.errorId, errorData.message, errorData.exceptionId, errorData.category);
                }
            }

            return stringBuilder.ToString();
        }
        #endregion
    }
}
