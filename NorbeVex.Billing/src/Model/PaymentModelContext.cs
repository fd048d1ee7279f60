/*
 * Entity Framework object context for the payment store, set up like the billing context. Lazy
 * loading and proxies are off, and each of its three ObjectSets is created once on first read and
 * cached.
 */
namespace NorbeVex.Billing.Model
{
    using System.Data.Entity.Core.EntityClient;
    using System.Data.Entity.Core.Objects;

    internal class PaymentModelContext : ObjectContext
    {
        /// <summary>
        /// Must name a container in the connection's metadata, since the set names below resolve
        /// against it.
        /// </summary>
        private const string defaultContainerName = "PaymentModelContainer";
        public PaymentModelContext(EntityConnection connection)
            : base(connection, defaultContainerName)
        {
            ContextOptions.LazyLoadingEnabled = false;
            ContextOptions.ProxyCreationEnabled = false;
            // Reading each set here creates it and sets OverwriteChanges, so a re-query replaces
            // the values of tracked entities with database values.
            this.PaymentApiAccounts.MergeOption = MergeOption.OverwriteChanges;
            this.PaymentAudits.MergeOption = MergeOption.OverwriteChanges;
            this.PaymentAccountSettings.MergeOption = MergeOption.OverwriteChanges;
        }

        private ObjectSet<PaymentApiAccount> _paymentApiAccounts;
        public ObjectSet<PaymentApiAccount> PaymentApiAccounts
        {
            get
            {
                return _paymentApiAccounts ?? (_paymentApiAccounts = CreateObjectSet<PaymentApiAccount>("PaymentApiAccounts"));
            }
        }


        private ObjectSet<PaymentAudit> _paymentAudits;
        public ObjectSet<PaymentAudit> PaymentAudits
        {
            get
            {
                return _paymentAudits ?? (_paymentAudits = CreateObjectSet<PaymentAudit>("PaymentAudits"));
            }
        }

        private ObjectSet<PaymentAccountSetting> _paymentAccountSettings;
        public ObjectSet<PaymentAccountSetting> PaymentAccountSettings
        {
            get
            {
                return _paymentAccountSettings ?? (_paymentAccountSettings = CreateObjectSet<PaymentAccountSetting>("PaymentAccountSettings"));
            }
        }
    }
}
