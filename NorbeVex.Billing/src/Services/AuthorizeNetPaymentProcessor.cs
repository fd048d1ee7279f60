/*
 * Charges an invoice's full outstanding balance to a stored credit card through the Authorize.Net
 * customer gateway, and records the outcome. Pay builds a PaymentAudit first, splits the account's
 * store key into card number and security code, and submits one authorize-and-capture order. On
 * approval it appends an InvoicePayment, marks the invoice paid and saves it through the billing
 * service. Unless the store key is malformed, the method ends by persisting the audit and raising
 * the bill-payment event, and it returns the amount charged or 0.
 */
using System;
using System.Linq;

using NorbeVex.Billing.Model;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using System.Globalization;
using System.Web.Configuration;
using NorbeVex.Billing.ServiceContracts;
using System.ServiceModel;

namespace NorbeVex.Billing.Services
{
    public class AuthorizeNetPaymentProcessor : IPaymentProcessor
    {
        public double Pay(Invoice invoiceDetails, PaymentAccountSetting account, PaymentApiAccount apiAccount)
        {
            double balanceDue = invoiceDetails.BalanceAmount;
            double paidAmount = 0;
            int attempt = BillingSchedulerHelper.GetPaymentAuditAttempt(invoiceDetails);
            PaymentAudit pa = new PaymentAudit
            {
                InvoiceId = invoiceDetails.Id,
                InvoiceNo = invoiceDetails.InvoiceNo,
                AccountType = PaymentAccountType.CreditCard,
                TenantId = invoiceDetails.TenantId,
                Attempt = attempt,
                Amount = balanceDue,
                TransactionDate = DateTime.Now
            };

            // The store key must have exactly two slash-separated parts, card number then security
            // code. Any other count, for example a key with no slash or with three parts, returns
            // 0 before any audit is saved or event raised.
            string[] cardDetails = account.StoreKey.Split('/');
            if (cardDetails.Length != 2)
            {
                Logger.Trace("Invalid payment details {0}", account.TenantId);
                return 0;
            }

            string cardNumber = cardDetails[0];
            string cvv = cardDetails[1];

            try
            {
                // A Mode of true selects the live gateway and false selects the test gateway.
                AuthorizeNet.ServiceMode mode = apiAccount.Mode ? AuthorizeNet.ServiceMode.Live : AuthorizeNet.ServiceMode.Test;
                AuthorizeNet.CustomerGateway gw = new AuthorizeNet.CustomerGateway(apiAccount.UserName, apiAccount.Password, mode);
                //request the Customer gateway payment response for the order
                AuthorizeNet.Order order = new AuthorizeNet.Order(cardNumber, cvv, null);
                // The balance is held as a double and converted to decimal for the order. The
                // invariant culture keeps the description text the same whatever the server
                // locale.
                order.Amount = Convert.ToDecimal(balanceDue);
                order.InvoiceNumber = invoiceDetails.InvoiceNo;
                order.Description = string.Format(CultureInfo.InvariantCulture, "Invoice No: #{0}, Period: {1} to {2}", invoiceDetails.InvoiceNo, invoiceDetails.StartDate, invoiceDetails.EndDate);
                AuthorizeNet.IGatewayResponse response = gw.AuthorizeAndCapture(order);
                
                if (!response.Approved)
                {
                    pa.Status = "FAILURE";
                    pa.Details = response.Message;
                    Logger.Trace(response.Message);
                }
                else
                {
                    // paidAmount is set before the invoice update so the catch block can tell a
                    // captured charge from one that never went through.
                    paidAmount = balanceDue;
                    pa.Status = "COMPLETED";
                    pa.TransactionId = response.TransactionID;
                    pa.Details = string.Format(CultureInfo.InvariantCulture, "Authorization Code: {0}, Message: {1}, Response Code: {2}", response.AuthorizationCode, response.Message, response.ResponseCode);

                    InvoicePayment payment = new InvoicePayment
                    {
                        TenantId = invoiceDetails.TenantId,
                        InvoiceId = invoiceDetails.Id,
                        ParentTenantId = invoiceDetails.ParentTenantId,
                        PaymentMode = PaymentMode.Card,
                        PaymentDate = DateTime.Now,
                        PaidAmount = balanceDue,
                        CreatedBy = NorbeVex.Library.UserIdentity.UserId,
                        Notes = string.Format(CultureInfo.InvariantCulture, "Paid via Authorize.NET. TransactionId={0}", response.TransactionID)
                    };

                    invoiceDetails.Payments.Add(payment);
                    invoiceDetails.InvoiceStatus = InvoiceStatus.Paid;
                    // If this update throws, control jumps to the catch with paidAmount already
                    // positive, and Pay still returns the full balance.
                    ServiceLocator.Resolve<IBillingService>().UpdateInvoice(invoiceDetails);
                }
            }
            catch (Exception e)
            {
                if (paidAmount > 0)
                {
                    // The charge was captured; keep the audit as completed with its transaction id.
                    pa.Details = string.Format(CultureInfo.InvariantCulture, "{0}, Invoice update error: {1}", pa.Details, e.Message);
                }
                else
                {
                    // This branch is reached only when the exception came before approval was
                    // recorded, so the audit reports an error and 0 is returned.
                    pa.Status = "ERROR";
                    pa.Details = e.Message;
                }
                Logger.Debug(e);
            }

            Logger.Trace("Auto payment made via Credit Card (Authorize.NET) for InvoiceNo: {0} ({1}), TenantId: {2}", invoiceDetails.InvoiceNo, balanceDue.ToString("C", CultureInfo.InvariantCulture), invoiceDetails.TenantId);
            // The audit is persisted and the event raised for approved, declined and errored
            // attempts alike, each carrying the attempt number read at the start.
            DALImplementationFactory.Resolve<NorbeVex.Billing.DAL.IPaymentDAL>().CreatePaymentAudit(pa);
            BillingSchedulerHelper.RaiseBillPaymentEvent(invoiceDetails, pa);
            return paidAmount;
        }
    }
}
