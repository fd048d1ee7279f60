/*
 * Defines the Entity Framework object context for the billing store and the serializable classes
 * it materializes. It also defines bill statistics and the condition used to filter them. A price
 * plan holds line items, each pointing at a price table, and each table holds slabs with start and
 * end values and a factor. The context exposes one ObjectSet per entity set; each is created on
 * first read and cached for the life of the context. The constructor reads most of them so their
 * merge option is fixed before any query runs. Lazy loading and proxies are off, so queried
 * entities are plain instances of these classes and their collections stay null unless loaded with
 * the query. Each enum property here is a cast over an int property that holds the number.
 */
namespace NorbeVex.Billing.Model
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Core.EntityClient;
    using System.Data.Entity.Core.Objects;
    using System.Runtime.Serialization;
    
    internal class BillingModelObjectContext : ObjectContext
    {
        /// <summary>
        /// Passed to the base constructor as the default container, so it must name a container in
        /// the connection's metadata; the unqualified set names given to CreateObjectSet below are
        /// resolved against it.
        /// </summary>
        private const string defaultContainerName = "BillingModelContainer";
        private ObjectSet<PricePlan> _pricePlans;
        public BillingModelObjectContext(EntityConnection connection)
            : base(connection, defaultContainerName)
        {
            // With lazy loading off, navigation properties such as PricePlan.LineItems,
            // PricePlanLineItem.PriceTable and PriceTable.PriceSlabs are not fetched on access;
            // they stay null unless the query loads them, for example with Include.
            ContextOptions.LazyLoadingEnabled = false;
            // Proxy creation off makes materialized entities instances of the declared classes
            // rather than runtime-generated subclasses, which is what the DataContract and binary
            // serialization attributes below describe; changes are then found by snapshot
            // comparison.
            ContextOptions.ProxyCreationEnabled = false;
            // Reading each set property here creates and caches its ObjectSet. OverwriteChanges
            // makes a later query that returns an already tracked entity replace its in-memory
            // values with the database values, so unsaved edits to it are lost. TaxRates and
            // TenantTaxRates are not set here and keep the ObjectSet default, AppendOnly, under
            // which a re-query leaves tracked entities as they are.
            this.PricePlans.MergeOption = MergeOption.OverwriteChanges;
            this.PricePlanLineItems.MergeOption = MergeOption.OverwriteChanges;
            this.PriceTables.MergeOption = MergeOption.OverwriteChanges;
            this.PriceSlabs.MergeOption = MergeOption.OverwriteChanges;
            this.BillingSettings.MergeOption = MergeOption.OverwriteChanges;
            this.Invoices.MergeOption = MergeOption.OverwriteChanges;
            this.InvoiceLineItems.MergeOption = MergeOption.OverwriteChanges;
            this.InvoicePayments.MergeOption = MergeOption.OverwriteChanges;
            this.BillingAudits.MergeOption = MergeOption.OverwriteChanges;
        }

        /// <summary>
        /// Price Plans
        /// </summary>
        public ObjectSet<PricePlan> PricePlans
        {
            get
            {
                // The ?? creates the set only when the field is still null and returns the cached
                // instance afterwards; every set property below follows the same pattern with its
                // own field and set name.
                return _pricePlans ?? (_pricePlans = CreateObjectSet<PricePlan>("PricePlans"));
            }
        }

        private ObjectSet<PricePlanLineItem> _pricePlanLineItems;
        public ObjectSet<PricePlanLineItem> PricePlanLineItems
        {
            get
            {
                return _pricePlanLineItems ?? (_pricePlanLineItems = CreateObjectSet<PricePlanLineItem>("PricePlanLineItems"));
            }
        }

        private ObjectSet<PriceTable> _priceTables;
        public ObjectSet<PriceTable> PriceTables
        {
            get
            {
                return _priceTables ?? (_priceTables = CreateObjectSet<PriceTable>("PriceTables"));
            }
        }

        private ObjectSet<PriceSlab> _priceSlabs;
        public ObjectSet<PriceSlab> PriceSlabs
        {
            get
            {
                return _priceSlabs ?? (_priceSlabs = CreateObjectSet<PriceSlab>("PriceSlabs"));
            }
        }

        private ObjectSet<BillingSetting> _billingSettings;
        /// <summary>
        /// Gets set of billing settings
        /// </summary>
        public ObjectSet<BillingSetting> BillingSettings
        {
            get
            {
                return _billingSettings ?? (_billingSettings = CreateObjectSet<BillingSetting>("BillingSettings"));
            }
        }

        private ObjectSet<Invoice> _invoices;
        public ObjectSet<Invoice> Invoices
        {
            get
            {
                return _invoices ?? (_invoices = CreateObjectSet<Invoice>("Invoices"));                
            }
        }

        private ObjectSet<InvoiceLineItem> _invoiceLineItems;
        public ObjectSet<InvoiceLineItem> InvoiceLineItems
        {
            get
            {
                return _invoiceLineItems ?? (_invoiceLineItems = CreateObjectSet<InvoiceLineItem>("InvoiceLineItems"));                
            }
        }

        private ObjectSet<InvoicePayment> _invoicePayments;
        public ObjectSet<InvoicePayment> InvoicePayments
        {
            get
            {
                return _invoicePayments ?? (_invoicePayments = CreateObjectSet<InvoicePayment>("InvoicePayments"));
            }

        }


        private ObjectSet<BillingAudit> _billingAudits;
        public ObjectSet<BillingAudit> BillingAudits
        {
            get
            {
                return _billingAudits ?? (_billingAudits = CreateObjectSet<BillingAudit>("BillingAudits"));
            }
        }

        /// <summary>
        /// Created lazily like the others, but only on first read, since the constructor does not
        /// touch it.
        /// </summary>
        private ObjectSet<TaxRate> _taxRates;
        public ObjectSet<TaxRate> TaxRates
        {
            get
            {
                return _taxRates ?? (_taxRates = CreateObjectSet<TaxRate>("TaxRates"));                
            }
        }

        private ObjectSet<TenantTaxRate> _tenantTaxRates;
        public ObjectSet<TenantTaxRate> TenantTaxRates
        {
            get
            {
                return _tenantTaxRates ?? (_tenantTaxRates = CreateObjectSet<TenantTaxRate>("TenantTaxRates"));
            }
        }
    }

    [Serializable]
    [DataContract]
    public class BillingSetting
    {
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Nullable, unlike the tenant ids on the other entities in this file, so a setting can be
        /// stored with no tenant.
        /// </summary>
        [DataMember]
        public Guid? TenantId { get; set; }

        /// <summary>
        /// StartDay and ChargeDay are plain ints with no range check here.
        /// </summary>
        [DataMember]
        public int StartDay { get; set; }

        [DataMember]
        public int ChargeDay { get; set; }

        /// <summary>
        /// Holds the number behind BillFrequency; the enum property reads and writes only this int,
        /// so the two never disagree.
        /// </summary>
        [DataMember]
        public int BillFrequencyValue { get; set; }

        /// <summary>
        /// Also a data member, so the value is serialized twice; both members write the same int on
        /// deserialization. The cast has no range check: an int with no named BillFrequency member
        /// reads back as that bare number.
        /// </summary>
        [DataMember]
        public BillFrequency BillFrequency
        {
            get
            {
                return (BillFrequency)BillFrequencyValue;
            }
            set
            {
                BillFrequencyValue = (int)value;
            }
        }

        /// <summary>
        /// Same int-and-enum pairing as BillFrequencyValue, here for BillCycleMode.
        /// </summary>
        [DataMember]
        public int ModeValue { get; set; }

        [DataMember]
        public BillCycleMode Mode
        {
            get
            {
                return (BillCycleMode)ModeValue;
            }
            set
            {
                ModeValue = (int)value;
            }
        }
    }

    /// <summary>
    /// Represents a pricing plan
    /// </summary>
    [Serializable]
    [DataContract]
    public class PricePlan
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public Guid PackageId { get; set; }

        [DataMember]
        public Guid TenantId { get; set; }

        [DataMember]
        public bool SkipCalculation { get; set; }

        [DataMember]
        public double Price { get; set; }

        /// <summary>
        /// Int-and-enum pairing as in BillingSetting, with the same unchecked cast.
        /// </summary>
        [DataMember]
        public int BillFrequencyValue { get; set; }

        [DataMember]
        public BillFrequency BillFrequency
        {
            get
            {
                return (BillFrequency)this.BillFrequencyValue;
            }
            set
            {
                this.BillFrequencyValue = (int)value;
            }
        }
        
        /// <summary>
        /// Gets or sets the line items.
        /// </summary>
        /// <value>The line items.</value>
        [DataMember]
        public ICollection<PricePlanLineItem> LineItems { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        [DataMember]
        public DateTime CreatedOn { get; set; }

        [DataMember]
        public string UpdatedBy { get; set; }

        [DataMember]
        public DateTime? UpdatedOn { get; set; }

                /// <summary>
        /// Active - Inactive Flag
        /// </summary>
        [DataMember]
        public bool Status { get; set; }
    }



    /// <summary>
    /// Mapping table for PricePlan and PriceTable
    /// </summary>
    [Serializable]
    [DataContract]
    public class PricePlanLineItem
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the price plan id.
        /// </summary>
        /// <value>The price plan id.</value>
        [DataMember]
        public Guid PricePlanId { get; set; }

        /// <summary>
        /// With lazy loading off, the PriceTable navigation below stays null unless loaded together
        /// with the item, even when PriceTableId is set.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the price table id.
        /// </summary>
        /// <value>The price table id.</value>
        [DataMember]
        public Guid PriceTableId { get; set; }

        /// <summary>
        /// Gets or sets the price table.
        /// </summary>
        /// <value>The price table.</value>
        [DataMember]
        public PriceTable PriceTable { get; set; }
    }

    /// <summary>
    /// Pricing Table
    /// </summary>
    [Serializable]
    [DataContract]
    public class PriceTable
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public string SlabMeterVariable { get; set; }

        [DataMember]
        public string ActedOnMeterVariable { get; set; }

        [DataMember]
        public string CalculationType { get; set; }

        /// <summary>
        /// Holds the number behind FactorType; the enum property below is an unchecked cast over
        /// it.
        /// </summary>
        [DataMember]
        public int FactorTypeValue { get; set; }

        [DataMember]
        public FactorType FactorType
        {
            get
            {
                return (FactorType)this.FactorTypeValue;
            }
            set
            {
                this.FactorTypeValue = (int)value;
            }
        }

        /// <summary>
        /// The price slabs of this table
        /// </summary>
        [DataMember]
        public ICollection<PriceSlab> PriceSlabs { get; set; }
    }

    /// <summary>
    /// Pricing slab entity
    /// </summary>
    [Serializable]
    [DataContract]
    public class PriceSlab
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid PriceTableId { get; set; }

        [DataMember]
        public double StartValue { get; set; }

        /// <summary>
        /// Nullable, unlike StartValue, so a slab can be stored with no end value.
        /// </summary>
        [DataMember]
        public double? EndValue { get; set; }

        [DataMember]
        public double Factor { get; set; }
    }


    [Serializable]
    [DataContract]
    public class BillStatistics
    {
        [DataMember]
        public Guid TenantId { get; set; }

        [DataMember]
        public int TotalBills { get; set; }

        [DataMember]
        public double TotalAmount { get; set; }

        [DataMember]
        public double TotalPaid { get; set; }

        [DataMember]
        public double TotalTax { get; set; }

        /// <summary>
        /// Not a data member, so it is not serialized; a receiver using this class recomputes it
        /// from TotalAmount and TotalPaid. Rounded to two places: a total of 150.0 with 99.999 paid
        /// gives 50.001, returned as 50.0. It is negative when more has been paid than billed.
        /// </summary>
        public double Overdue { get { return Math.Round(this.TotalAmount - this.TotalPaid, 2); } }
    }

    [Serializable]
    [DataContract]
    public class BillStatisticsSearchCondition
    {
        [DataMember]
        public Guid[] TenantIds { get; set; }

        [DataMember]
        public bool OnlyOverdue { get; set; }

        /// <summary>
        /// The nullable bounds and dates carry no value unless set; TopTenants below is a plain int
        /// and so reads 0 when unset.
        /// </summary>
        [DataMember]
        public double? MinOverdueAmount { get; set; }

        [DataMember]
        public double? MaxOverdueAmount { get; set; }

        [DataMember]
        public double? MinTotalAmount { get; set; }

        [DataMember]
        public double? MaxTotalAmount { get; set; }

        [DataMember]
        public DateTime? FromDate { get; set; }

        [DataMember]
        public DateTime? ToDate { get; set; }

        [DataMember]
        public int TopTenants { get; set; }
    }
}
