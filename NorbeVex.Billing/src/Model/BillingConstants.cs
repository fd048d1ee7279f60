/*
 * Central billing settings: fixed notification identifiers, calculation-type and usage-code names,
 * rounding and invoice-note values read from configuration, and factories for Entity Framework
 * connections to the billing and payment models. Both factories look up the same named connection
 * string through DbMetaData and differ only in the embedded model metadata they point at.
 */
namespace NorbeVex.Billing.Model
{
    using NorbeVex.Library;
    using System;
    using System.Configuration;
    using System.Globalization;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.Model.TenantManagement;

    public static class BillingConstants
    {
        /// <summary>
        /// The identifiers are held as strings, so code that needs a Guid has to parse them.
        /// </summary>
        public const string BillGeneratedNotificationId = "f04bae41-eaa7-46d8-81d0-9c3a1919e774";
        public const string PaymentSuccessNotificationId = "818cedbb-80ba-4154-a045-d40d16ec98ce";
        public const string PaymentFailureNotificationId = "105f2585-12e9-4b2e-ad9a-7d6b084bd69b";
        public const string ConnectionString = "BillingConnectionString";

        /// <summary>
        /// Read once, when the class is first used. A missing key falls back to "2", while a
        /// non-numeric value makes Convert throw, which surfaces as a TypeInitializationException
        /// on any access to the class.
        /// </summary>
        private static int _roundDecimals = Convert.ToInt32(ConfigurationManager.AppSettings["RoundDecimals"] ?? "2", CultureInfo.InvariantCulture);
        public static int RoundDecimals
        {
            get
            {
                return _roundDecimals;
            }
        }

        /// <summary>
        /// Null when the DefaultInvoiceNote key is absent, because no default is supplied.
        /// </summary>
        private static string _defaultInvoiceNote = ConfigurationManager.AppSettings["DefaultInvoiceNote"];
        public static string DefaultInvoiceNote
        {
            get
            {
                return _defaultInvoiceNote;
            }
        }

        public static class CalculationTypeConstants
        {
            public const string ThresholdPricing = "ThresholdPricing";
            public const string StepPricing = "StepPricing";
        }

        public static class UsageCodes
        {
            public const string BillingInvoiceAmount = "BillingInvoiceAmount";
            public const string BillingInvoiceYTD = "BillingInvoiceYTD";
        }

        /// <summary>
        /// Returns a new, unopened EntityConnection built from the provider name and provider
        /// connection string of the BillingConnectionString entry; the caller owns it and is
        /// responsible for disposing it.
        /// </summary>
        internal static System.Data.Entity.Core.EntityClient.EntityConnection GetBillingModelConnectionObject()
        {
            var dbInfo = DbMetaData.GetConnectionString(ConnectionString);

            System.Data.Entity.Core.EntityClient.EntityConnectionStringBuilder builder = new System.Data.Entity.Core.EntityClient.EntityConnectionStringBuilder();
            // The resource names must match the embedded csdl, ssdl and msl of the BillingModel in
            // the NorbeVex.Billing assembly, or opening the connection fails.
            builder.Metadata = @"res://NorbeVex.Billing/Model.BillingModel.csdl|res://NorbeVex.Billing/Model.BillingModel.ssdl|res://NorbeVex.Billing/Model.BillingModel.msl";
            builder.Provider = dbInfo.ProviderName;
            builder.ProviderConnectionString = dbInfo.ConnectionString;

            return new System.Data.Entity.Core.EntityClient.EntityConnection(builder.ConnectionString);
        }

        internal static System.Data.Entity.Core.EntityClient.EntityConnection GetPaymentModelConnectionObject()
        {
            var dbInfo = DbMetaData.GetConnectionString(ConnectionString);

            System.Data.Entity.Core.EntityClient.EntityConnectionStringBuilder builder = new System.Data.Entity.Core.EntityClient.EntityConnectionStringBuilder();
            // Built the same way as the billing model connection, but points at the PaymentModel
            // resources in this assembly.
            builder.Metadata = @"res://NorbeVex.Billing/Model.PaymentModel.csdl|res://NorbeVex.Billing/Model.PaymentModel.ssdl|res://NorbeVex.Billing/Model.PaymentModel.msl";
            builder.Provider = dbInfo.ProviderName;
            builder.ProviderConnectionString = dbInfo.ConnectionString;

            return new System.Data.Entity.Core.EntityClient.EntityConnection(builder.ConnectionString);
        }
    }
}
