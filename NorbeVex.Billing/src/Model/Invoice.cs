/*
 * Defines the serializable invoice model: an invoice header with its line items and payments, plus
 * a search condition with page and sort fields and a result keyed by invoice id. Every money total
 * on Invoice is computed on read from LineItems and Payments rather than stored. Each total
 * returns zero when its collection is null, as it is when the billing context loads an invoice
 * without including them. The computed totals have empty setters because the DataContract
 * serializer needs a setter on each data member property; a value it writes there is dropped.
 */
namespace NorbeVex.Billing.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// Model for Invoice
    /// </summary>
    [Serializable]
    [DataContract]
    [NorbeVex.Model.EntityIdentifier(Name = "Invoice"),
    NorbeVex.Model.EntityDescriptor(SchemaTableName = "dbo.Invoices", PrimaryKeyName = "Id", DisplayColumnName = "InvoiceNo", TenantIdColumnName = "ParentTenantId", ExtnSchemaTableName = "", SchemaTableConnectionStringName = "BillingConnectionString", ExtnSchemaTableConnectionStringName = "", Features = "ManageInvoice", IsExtensible = false)]
    public class Invoice : NorbeVex.Model.BaseEntity
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid TenantId { get; set; }

        /// <summary>
        /// The EntityDescriptor above names this column, not TenantId, as the tenant id column.
        /// </summary>
        [DataMember]
        public Guid ParentTenantId { get; set; }

        [DataMember]
        public Guid PackageId { get; set; }

        [DataMember]
        public Guid PricePlanId { get; set; }

        /// <summary>
        /// Reads and writes InvoiceTypeValue through an unchecked cast; InvoiceStatus and
        /// BillFrequency below follow the same pattern over their own int properties.
        /// </summary>
        [DataMember]
        public InvoiceType InvoiceType
        {
            get
            {
                return (InvoiceType)this.InvoiceTypeValue;
            }
            set
            {
                this.InvoiceTypeValue = (int)value;
            }
        }
        [DataMember]
        public int InvoiceTypeValue { get; set; }

        [DataMember]
        public string InvoiceNo { get; set; }

        [DataMember]
        public DateTime InvoiceDate { get; set; }

        [DataMember]
        public DateTime StartDate { get; set; }

        [DataMember]
        public DateTime EndDate { get; set; }

        [DataMember]
        public DateTime NextInvoiceDate { get; set; }

        [DataMember]
        public DateTime DueDate { get; set; }

        [DataMember]
        public int InvoiceStatusValue { get; set; }

        [DataMember]
        public InvoiceStatus InvoiceStatus
        {
            get
            {
                return (InvoiceStatus)this.InvoiceStatusValue;
            }
            set
            {
                this.InvoiceStatusValue = (int)value;
            }
        }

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
        /// A stored amount that is added into NetAmount but not into Amount or BalanceAmount.
        /// </summary>
        [DataMember]
        public double PendingBalance { get; set; }

        [DataMember]
        public string Memo { get; set; }

        [DataMember]
        public ICollection<InvoiceLineItem> LineItems { get; set; }

        [DataMember]
        public ICollection<InvoicePayment> Payments { get; set; }

        [DataMember]
        public DateTime CreatedOn { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        [DataMember]
        public DateTime? UpdatedOn { get; set; }

        [DataMember]
        public string UpdatedBy { get; set; }

        /// <summary>
        /// The count of line items exposed as a double; zero when LineItems is null.
        /// </summary>
        [DataMember]
        public double TotalLineItem
        {
            get
            {
                return this.LineItems == null ? 0 : this.LineItems.Count;
            }
            set
            {
            }
        }

        [DataMember]
        public double AdjustmentAmount
        {
            get
            {
                if (this.LineItems == null)
                    return 0.0;

                // Sums only items whose Type is exactly "Adjustment"; the string comparison is
                // ordinal and case-sensitive, so an item typed "adjustment" counts toward Amount
                // but not here.
                return Math.Round(this.LineItems.Where(x => x.Type == "Adjustment").Sum(x => x.Amount), BillingConstants.RoundDecimals);
            }
            set
            {
            }
        }

        [DataMember]
        public double TaxAmount
        {
            get
            {
                if (this.LineItems == null)
                    return 0.0;

                // Same filter as AdjustmentAmount, matching Type exactly against "Tax".
                return Math.Round(this.LineItems.Where(x => x.Type == "Tax").Sum(x => x.Amount), BillingConstants.RoundDecimals);
            }
            set
            {
            }
        }

        [DataMember]
        public double Subtotal
        {
            get
            {
                // Not rounded again after the subtraction. Example: items of 100 with any other
                // type, 10 typed "Tax" and -5 typed "Adjustment" give Amount 105, TaxAmount 10,
                // AdjustmentAmount -5 and Subtotal 105 - 10 + 5 = 100. One read enumerates
                // LineItems three times.
                return this.Amount - this.TaxAmount - this.AdjustmentAmount;
            }
            set
            {
            }
        }

        [DataMember]
        public double Amount
        {
            get
            {
                if (this.LineItems == null)
                    return 0.0;

                // Sums every line item, tax and adjustment items included, rounded to
                // BillingConstants.RoundDecimals places.
                return Math.Round(this.LineItems.Sum(x => x.Amount), BillingConstants.RoundDecimals);
            }

            set
            {
            }
        }

        [DataMember]
        public double NetAmount
        {
            get
            {
                // With Amount 105 and PendingBalance 20 this returns 125.
                return Math.Round(this.Amount + this.PendingBalance, BillingConstants.RoundDecimals);
            }

            set
            {
            }
        }

        [DataMember]
        public double PaidAmount
        {
            get
            {
                if (this.Payments == null)
                    return 0.0;

                // Sums PaidAmount over all payments, rounded like Amount.
                return Math.Round(this.Payments.Sum(x => x.PaidAmount), BillingConstants.RoundDecimals);
            }
            set
            {
            }
        }

        [DataMember]
        public double BalanceAmount
        {
            get
            {
                // Uses Amount rather than NetAmount, so PendingBalance is left out, and the
                // difference is not rounded. With Amount 105 and payments of 50 it is 55; it goes
                // negative on overpayment.
                return this.Amount - this.PaidAmount;
            }
            set
            {
            }
        }
    }


    /// <summary>
    /// Invoice Line Item
    /// </summary>
    [Serializable]
    [DataContract]
    public class InvoiceLineItem
    {
        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid InvoiceId { get; set; }

        [DataMember]
        public Guid TenantId { get; set; }

        [DataMember]
        public Guid ParentTenantId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Invoice's totals compare this against the exact strings "Tax" and "Adjustment"; any
        /// other value counts only toward Amount.
        /// </summary>
        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string Usage { get; set; }

        [DataMember]
        public double Amount { get; set; }

        [DataMember]
        public bool IsUserAdded { get; set; }
    }

    /// <summary>
    /// Class to represent invoice payment entity
    /// </summary>
    [Serializable]
    [DataContract]
    public class InvoicePayment
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the invoice id.
        /// </summary>
        /// <value>The invoice id.</value>
        [DataMember]
        public Guid InvoiceId { get; set; }

        [DataMember]
        public Guid TenantId { get; set; }

        [DataMember]
        public Guid ParentTenantId { get; set; }

        /// <summary>
        /// Holds the number behind PaymentMode; the enum property below is an unchecked cast over
        /// it.
        /// </summary>
        [DataMember]
        public int PaymentModeValue { get; set; }

        [DataMember]
        public PaymentMode PaymentMode
        {
            get
            {
                return (PaymentMode)this.PaymentModeValue;
            }
            set
            {
                this.PaymentModeValue = (int)value;
            }
        }

        /// <summary>
        /// Gets or sets the paid amount.
        /// </summary>
        /// <value>The paid amount.</value>
        [DataMember]
        public double PaidAmount { get; set; }

        /// <summary>
        /// Gets or sets the payment date.
        /// </summary>
        /// <value>The payment date.</value>
        [DataMember]
        public DateTime PaymentDate { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        [DataMember]
        public string Notes { get; set; }
    }

    [Serializable]
    [DataContract]
    public class InvoiceSearchCondition
    {
        [DataMember]
        public Guid[] TenantIds { get; set; }

        [DataMember]
        public Guid[] InvoiceIds { get; set; }

        /// <summary>
        /// A nullable enum held directly, unlike the int-backed enum properties on Invoice.
        /// </summary>
        [DataMember]
        public InvoiceStatus? InvoiceStatus { get; set; }

        [DataMember]
        public DateTime? FromInvoiceDate { get; set; }

        [DataMember]
        public DateTime? ToInvoiceDate { get; set; }

        [DataMember]
        public DateTime? StartDate { get; set; }

        [DataMember]
        public DateTime? EndDate { get; set; }

        [DataMember]
        public DateTime? DueDate { get; set; }

        [DataMember]
        public int PageNo { get; set; }

        [DataMember]
        public int PageSize { get; set; }

        [DataMember]
        public string SortField { get; set; }

        [DataMember]
        public string SortDirection { get; set; }

        [DataMember]
        public BillFrequency? BillFrequency { get; set; }
    }

    [Serializable]
    [DataContract]
    public class InvoiceSearchResult
    {
        [DataMember]
        public int TotalCount { get; set; }

        /// <summary>
        /// Keyed by invoice id; TotalCount is set separately, and nothing here ties it to
        /// Items.Count.
        /// </summary>
        [DataMember]
        public Dictionary<Guid, Invoice> Items { get; set; }
    }
}
