/*
 * Declares the contract for paying an invoice with a tenant's account setting and API account,
 * returning a double.
 */
using NorbeVex.Billing.Model;

namespace NorbeVex.Billing.Services
{
    public interface IPaymentProcessor
    {
        double Pay(NorbeVex.Billing.Model.Invoice invoiceDetails, PaymentAccountSetting account, PaymentApiAccount apiAccount);
    }
}
