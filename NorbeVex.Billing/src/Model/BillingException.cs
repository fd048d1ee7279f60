/*
 * Four sealed exception types for billing errors. Each derives from BaseException and offers the
 * same constructors: none, a message, a message with an inner exception, and a private
 * serialization constructor. Because every type is marked Serializable, the runtime calls that
 * private constructor to rebuild the exception when it is deserialized, for example after it
 * crosses a service boundary.
 */
namespace NorbeVex.Billing.Model
{
    using System;
    using System.Runtime.Serialization;
    using NorbeVex.Library.Exceptions;

    [Serializable]
    public sealed class BillingException : BaseException
    {
        public BillingException()
        {
        }

        public BillingException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The inner exception keeps the original failure; TaxService uses this form to wrap
        /// database errors.
        /// </summary>
        public BillingException(string message, Exception ex)
            : base(message, ex)
        {
        }

        /// <summary>
        /// Private is enough because the class is sealed and only the serialization machinery needs
        /// this constructor.
        /// </summary>
        private BillingException(SerializationInfo serilizationInfo, StreamingContext context)
            : base(serilizationInfo, context)
        {
        }
    }

    /// <summary>
    /// Has the same constructor set as BillingException but is a separate type, so callers can
    /// catch a duplicate price plan on its own.
    /// </summary>
    [Serializable]
    public sealed class DuplicatePricePlanException : BaseException
    {
        public DuplicatePricePlanException()
        {
        }

        public DuplicatePricePlanException(string message)
            : base(message)
        {
        }

        public DuplicatePricePlanException(string message, Exception ex)
            : base(message, ex)
        {
        }

        private DuplicatePricePlanException(SerializationInfo serilizationInfo, StreamingContext context)
            : base(serilizationInfo, context)
        {
        }
    }

    [Serializable]
    public sealed class InvalidPaymentAPIAccountException : BaseException
    {
        public InvalidPaymentAPIAccountException()
        {
        }

        public InvalidPaymentAPIAccountException(string message)
            : base(message)
        {
        }

        public InvalidPaymentAPIAccountException(string message, Exception ex)
            : base(message, ex)
        {
        }

        private InvalidPaymentAPIAccountException(SerializationInfo serilizationInfo, StreamingContext context)
            : base(serilizationInfo, context)
        {
        }
    }

    [Serializable]
    public sealed class InvalidCreditCardException : BaseException
    {
        public InvalidCreditCardException()
        {
        }

        public InvalidCreditCardException(string message)
            : base(message)
        {
        }

        public InvalidCreditCardException(string message, Exception ex)
            : base(message, ex)
        {
        }

        private InvalidCreditCardException(SerializationInfo serilizationInfo, StreamingContext context)
            : base(serilizationInfo, context)
        {
        }
    }
}
