using System;
using NorbeVex.Billing.Model;

namespace NorbeVex.Billing.Services
{
    /// <summary>
    /// Used to create an instance of appropriate implementation of the <see cref="IPaymentProcessor"/>
    /// </summary>
    public static class PaymentProcessorFactory
    {
        #region Methods

        /// <summary>
        /// Gets the instance of appropriate implementation of the <see cref="IPaymentProcessor"/>
        /// depending upon the type parameter
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>An implementation of <see cref="IPaymentProcessor"/></returns>
        public static IPaymentProcessor GetPaymentProcessor(PaymentAccountType type)
        {
            // Each call returns a new processor instance, so callers never share processor state.
            switch (type)
            {
                case PaymentAccountType.PayPal:
                    return new PayPalPaymentProcessor();
                case PaymentAccountType.CreditCard:
                    return new AuthorizeNetPaymentProcessor();
                // Any account type other than a wallet or card account, including future enum
                // values, fails fast instead of defaulting to a processor.
                default:
                    throw new ArgumentException("Invalid payment account type");
            }
        }
        #endregion Methods
    }
}
