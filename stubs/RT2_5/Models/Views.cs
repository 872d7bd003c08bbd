// Stand-ins for the maker's generated entities of the POS views the sync reads (RT2_5.Models: the customer
// AR views, receivings, receiving payments, store daily summaries, tenders, customer details). In production
// they are SQL views over the store's tables; here their rows are given in the data file. Only the columns
// the program and the view models built from them read are kept.
using System;
using IdeaBlade.Persistence;

namespace RT2_5.Models
{
    /// <summary>Customer AR activity (payments and charges) with the customer's details.</summary>
    public class viewQuickBooksCustomerAr : Entity
    {
        public long Id { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long CompanyCode { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public string TransactionNumber { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string TransactionType { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string StoreName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public DateTime? EndDate { get => GetColumnValue<DateTime?>(); set => SetColumnValue(value); }
        public decimal? ArPayments { get => GetColumnValue<decimal?>(); set => SetColumnValue(value); }
        public decimal? ArCharges { get => GetColumnValue<decimal?>(); set => SetColumnValue(value); }
        /// <summary>XML of a QbArInvoice (RT2_5.Models.Unmapped.QbXml): the invoice's item lines.</summary>
        public string ArInvoiceBlob { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerFullName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerFirstName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerLastName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public long? CustomerCode { get => GetColumnValue<long?>(); set => SetColumnValue(value); }
        public string CustomerId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerCompany { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerPhone { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerMobile { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerEmail { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerAddress1 { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerAddress2 { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerCity { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerState { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerZip { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public decimal? CustomerBalance { get => GetColumnValue<decimal?>(); set => SetColumnValue(value); }
    }

    /// <summary>AR activity of sales orders: the same columns as viewQuickBooksCustomerAr.</summary>
    public class viewQuickBooksCustomerArSalesOrder : viewQuickBooksCustomerAr
    {
    }

    /// <summary>Voided AR activity: the same columns as viewQuickBooksCustomerAr.</summary>
    public class viewQuickBooksCustomerArVoids : viewQuickBooksCustomerAr
    {
    }

    public abstract class viewQuickBooksReceivingDataRow : Entity
    {
        public static readonly EntityColumn IdEntityColumn = new EntityColumn(typeof(viewQuickBooksReceiving), "Id");
    }

    public class viewQuickBooksReceiving : viewQuickBooksReceivingDataRow
    {
        public long Id { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long CompanyCode { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public string Vendor { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string StoreName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string ReceivingNum { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string InvoiceNum { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public decimal? TotalCost { get => GetColumnValue<decimal?>(); set => SetColumnValue(value); }
        public decimal? TotalFreight { get => GetColumnValue<decimal?>(); set => SetColumnValue(value); }
        public decimal? TotalDiscountAmount { get => GetColumnValue<decimal?>(); set => SetColumnValue(value); }
        public DateTime? ReceiveDateTime { get => GetColumnValue<DateTime?>(); set => SetColumnValue(value); }
        public DateTime? InvoiceNumModifyDate { get => GetColumnValue<DateTime?>(); set => SetColumnValue(value); }
    }

    /// <summary>Payments made on receivings (PaymentType 0 = check, 1 = credit).</summary>
    public class viewQuickBooksReceivingPayment : Entity
    {
        public long Id { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long CompanyCode { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public string ReceivingNum { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Vendor { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string StoreName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string InvoiceNum { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public decimal PaymentAmount { get => GetColumnValue<decimal>(); set => SetColumnValue(value); }
        public DateTime? PaymentTimeStamp { get => GetColumnValue<DateTime?>(); set => SetColumnValue(value); }
        public int PaymentType { get => GetColumnValue<int>(); set => SetColumnValue(value); }
        public decimal? TotalCost { get => GetColumnValue<decimal?>(); set => SetColumnValue(value); }
        public DateTime? ReceiveDateTime { get => GetColumnValue<DateTime?>(); set => SetColumnValue(value); }
        public DateTime? ModifyDate { get => GetColumnValue<DateTime?>(); set => SetColumnValue(value); }
    }

    public abstract class viewQuickBooksStoreDailySummaryDataRow : Entity
    {
        public static readonly EntityColumn PkIdEntityColumn = new EntityColumn(typeof(viewQuickBooksStoreDailySummary), "PkId");
    }

    /// <summary>One store's sales totals of a day; EndDate is the day as text.</summary>
    public class viewQuickBooksStoreDailySummary : viewQuickBooksStoreDailySummaryDataRow
    {
        protected internal override string KeyName => nameof(PkId);

        public long PkId { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long CompanyCode { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public string EndDate { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string StoreName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string WorkstationName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string TransactionType { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public decimal? TransactionTotal { get => GetColumnValue<decimal?>(); set => SetColumnValue(value); }
        public decimal? TransactionSubTotal { get => GetColumnValue<decimal?>(); set => SetColumnValue(value); }
        public decimal? CostOfGoodsSold { get => GetColumnValue<decimal?>(); set => SetColumnValue(value); }
        public decimal? Tax { get => GetColumnValue<decimal?>(); set => SetColumnValue(value); }
    }

    /// <summary>One tender taken at a store.</summary>
    public class viewQuickBooksTender : Entity
    {
        public long? Id { get => GetColumnValue<long?>(); set => SetColumnValue(value); }
        public long CompanyCode { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public DateTime? TenderTimeStamp { get => GetColumnValue<DateTime?>(); set => SetColumnValue(value); }
        public string StoreName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string WorkstationName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string TransactionType { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string TenderType { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public decimal? Amount { get => GetColumnValue<decimal?>(); set => SetColumnValue(value); }
    }

    public abstract class viewCustomerPrimaryDetailDataRow : Entity
    {
        public static readonly EntityColumn AREnabledEntityColumn = new EntityColumn(typeof(viewCustomerPrimaryDetail), "AREnabled");
    }

    /// <summary>A store customer's primary details, keyed by its customer code.</summary>
    public class viewCustomerPrimaryDetail : viewCustomerPrimaryDetailDataRow
    {
        protected internal override string KeyName => nameof(CustomerCode);

        public long CustomerCode { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public bool AREnabled { get => GetColumnValue<bool>(); set => SetColumnValue(value); }
        public string CustomerId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerFirstName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerLastName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerFullName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerCompany { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerPhone { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerMobile { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerEmail { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerAddress1 { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerAddress2 { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerCity { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerState { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerZip { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public decimal? CustomerBalance { get => GetColumnValue<decimal?>(); set => SetColumnValue(value); }
    }
}
