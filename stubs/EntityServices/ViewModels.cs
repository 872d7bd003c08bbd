// Stand-in for the maker's EntityServices tier: its view models. Each wraps the entity it is built
// from and reads through it; a member the callers assign is held by the view model itself (set
// from the entity at construction), so view-model edits never touch the stored row.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using RT2_5.Models;

namespace EntityServices.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>A lookup row: Display is the text shown (and matched), IdString a value carried with it.</summary>
    public class GeneralLookupViewModel
    {
        public GeneralLookupViewModel(int id, string display, bool selected) { Id = id; Display = display; }

        public int Id { get; }
        public string Display { get; }
        public string IdString { get; set; }
    }

    /// <summary>One tender type's total for a store day, with the accounts its journal lines post to.</summary>
    public class TenderTotalsViewModel
    {
        public TenderTotalsViewModel(string tenderType, decimal amount) { TenderType = tenderType; Amount = amount; }

        public string TenderType { get; }
        public decimal Amount { get; }
        public string CreditAccountId { get; set; }
        public string CreditAccountName { get; set; }
        public string DebitAccountId { get; set; }
        public string DebitAccountName { get; set; }
    }

    /// <summary>One AR transaction of the sales, sales-order or voids AR view (the latter two are AR rows too).</summary>
    public class viewQuickBooksCustomerArViewModel
    {
        private readonly viewQuickBooksCustomerAr _e;

        public viewQuickBooksCustomerArViewModel(viewQuickBooksCustomerAr e) { _e = e; }

        public string TransactionNumber => _e.TransactionNumber;
        public string TransactionType => _e.TransactionType;
        public string StoreName => _e.StoreName;
        public DateTime? EndDate => _e.EndDate;
        public decimal? ArPayments => _e.ArPayments;
        public decimal? ArCharges => _e.ArCharges;
        public string ArInvoiceBlob => _e.ArInvoiceBlob;
        public long? CustomerCode => _e.CustomerCode;
        public string CustomerId => _e.CustomerId;
        public string CustomerFirstName => _e.CustomerFirstName;
        public string CustomerLastName => _e.CustomerLastName;
        public string CustomerFullName => _e.CustomerFullName;
        public string CustomerCompany => _e.CustomerCompany;
        public string CustomerPhone => _e.CustomerPhone;
        public string CustomerMobile => _e.CustomerMobile;
        public string CustomerEmail => _e.CustomerEmail;
        public string CustomerAddress1 => _e.CustomerAddress1;
        public string CustomerAddress2 => _e.CustomerAddress2;
        public string CustomerCity => _e.CustomerCity;
        public string CustomerState => _e.CustomerState;
        public string CustomerZip => _e.CustomerZip;
        public decimal? CustomerBalance => _e.CustomerBalance;

        /// <summary>Set by the sync once the record is in QuickBooks (the view model's own flag).</summary>
        public bool IsSynced { get; set; }
    }

    public class viewQuickBooksReceivingViewModel
    {
        private readonly viewQuickBooksReceiving _e;

        public viewQuickBooksReceivingViewModel(viewQuickBooksReceiving e) { _e = e; }

        public long Id => _e.Id;
        public string Vendor => _e.Vendor;
        public string StoreName => _e.StoreName;
        public string ReceivingNum => _e.ReceivingNum;
        public string InvoiceNum => _e.InvoiceNum;
        public decimal? TotalCost => _e.TotalCost;
        public decimal? TotalFreight => _e.TotalFreight;
        public decimal TotalDiscountAmount => _e.TotalDiscountAmount.GetValueOrDefault();
        public DateTime? ReceiveDateTime => _e.ReceiveDateTime;
    }

    public class viewQuickBooksReceivingPaymentViewModel
    {
        private readonly viewQuickBooksReceivingPayment _e;

        public viewQuickBooksReceivingPaymentViewModel(viewQuickBooksReceivingPayment e) { _e = e; }

        public long Id => _e.Id;
        public int PaymentType => _e.PaymentType;
        public string ReceivingNum => _e.ReceivingNum;
        public string Vendor => _e.Vendor;
        public string StoreName => _e.StoreName;
        public string InvoiceNum => _e.InvoiceNum;
        public decimal PaymentAmount => _e.PaymentAmount;
        public DateTime? PaymentTimeStamp => _e.PaymentTimeStamp;
        public decimal? TotalCost => _e.TotalCost;
        public DateTime? ReceiveDateTime => _e.ReceiveDateTime;
    }

    /// <summary>
    /// One store day of the journal sync. Built from a summary row, or (second constructor) for a
    /// day that has tenders but no summary row. The tender totals are the view model's own.
    /// </summary>
    public class viewQuickBooksStoreDailySummaryViewModel
    {
        public viewQuickBooksStoreDailySummaryViewModel(viewQuickBooksStoreDailySummary e)
        {
            PkId = e.PkId; CompanyCode = e.CompanyCode; StoreName = e.StoreName; EndDate = ParseDate(e.EndDate) ?? DateTime.MinValue;
            TransactionType = e.TransactionType; WorkstationName = e.WorkstationName; TransactionTotal = e.TransactionTotal;
            CostOfGoodsSold = e.CostOfGoodsSold; TransactionSubTotal = e.TransactionSubTotal; Tax = e.Tax;
        }

        public viewQuickBooksStoreDailySummaryViewModel(long id, string storeName, DateTime endDate, decimal tendersCollected)
        {
            PkId = id; StoreName = storeName; EndDate = endDate; TendersCollected = tendersCollected;
        }

        public long PkId { get; }
        public long CompanyCode { get; set; }
        public string StoreName { get; }
        public DateTime EndDate { get; }
        public string TransactionType { get; set; }
        public string WorkstationName { get; set; }
        public decimal? TransactionTotal { get; }
        public decimal? CostOfGoodsSold { get; }
        public decimal? TransactionSubTotal { get; }
        public decimal? Tax { get; }
        public decimal TendersCollected { get; set; }
        public List<TenderTotalsViewModel> TendersBreakdown { get; set; } = new List<TenderTotalsViewModel>();

        /// <summary>The view keeps the day as text; null when it is not a date.</summary>
        internal static DateTime? ParseDate(string text) => DateTime.TryParse(text, out var date) ? date : (DateTime?)null;
    }

    public class QB_SyncHistoryViewModel
    {
        private readonly QB_SyncHistory _e;

        public QB_SyncHistoryViewModel(QB_SyncHistory e) { _e = e; }

        public DateTime CreateDate => _e.CreateDate;
        public string PkId => _e.PkId;
        public string TxnID => _e.TxnID;
        public string Type => _e.Type;
        public decimal? SyncAmount => _e.SyncAmount;
        public string StoreName => _e.StoreName;
        public string CustomerName => _e.CustomerName;
        public string VendorName => _e.VendorName;
        public string DocNumber => _e.DocNumber;
        public DateTime? SyncDate => _e.SyncDate;
    }

    public class QB_ErrorLogViewModel
    {
        private readonly QB_ErrorLog _e;

        public QB_ErrorLogViewModel(QB_ErrorLog e) { _e = e; }

        public DateTime Date => _e.Date;
        public string Operation => _e.Operation;
        public string PkId => _e.PkId;
        public string StoreName => _e.StoreName;
        public string CustomerName => _e.CustomerName;
        public string VendorName => _e.VendorName;
        public string DocNumber => _e.DocNumber;
        public string Error => _e.Error;
    }

    /// <summary>
    /// A QuickBooks customer of the local list. Its fields are the view model's own copies (the
    /// sync blanks or fills some of them on the cached copy only); CustomerEntity is the row itself.
    /// </summary>
    public class QB_CustomerMasterViewModel
    {
        public QB_CustomerMasterViewModel(QB_CustomerMaster e) { UpdateFields(e); }

        public QB_CustomerMaster CustomerEntity { get; private set; }
        public long Id { get; private set; }
        public string CustomerDId { get; private set; }
        public long? RtCustomerCode { get; set; }
        public string GivenName { get; private set; }
        public string FamilyName { get; private set; }
        public string CompanyName { get; private set; }
        public string DisplayName { get; private set; }
        public string PrimaryPhone { get; set; }
        public string PrimaryEmailAddr { get; set; }
        public string PostalCode { get; private set; }
        public string Other { get; private set; }
        public string QbTerms { get; private set; }

        /// <summary>Copies the row's current values (and takes the row as CustomerEntity).</summary>
        public void UpdateFields(QB_CustomerMaster e)
        {
            CustomerEntity = e; Id = e.CustomerId; CustomerDId = e.CustomerDId; RtCustomerCode = e.RtCustomerCode;
            GivenName = e.GivenName; FamilyName = e.FamilyName; CompanyName = e.CompanyName; DisplayName = e.DisplayName;
            PrimaryPhone = e.PrimaryPhone; PrimaryEmailAddr = e.PrimaryEmailAddr; PostalCode = e.PostalCode; Other = e.Other; QbTerms = e.QbTerms;
        }
    }

    /// <summary>A vendor; the *Compare names are never null, for matching.</summary>
    public class QB_VendorMasterViewModel
    {
        private readonly QB_VendorMaster _e;

        public QB_VendorMasterViewModel(QB_VendorMaster e) { _e = e; }

        public string CustomerDId => _e.CustomerDId;
        public string DisplayName => _e.DisplayName;
        public string CompanyName => _e.CompanyName;
        public string DisplayNameCompare => _e.DisplayName ?? string.Empty;
        public string CompanyNameCompare => _e.CompanyName ?? string.Empty;
        public string GivenNameCompare => _e.GivenName ?? string.Empty;
    }

    public class QB_ItemMasterViewModel
    {
        private readonly QB_ItemMaster _e;

        public QB_ItemMasterViewModel(QB_ItemMaster e) { _e = e; }

        public string CustomerDId => _e.CustomerDId;
        public string Name => _e.Name;
    }

    /// <summary>An account; the parameterless form is the blank "no account" row of a lookup.</summary>
    public class QB_AccountMasterViewModel
    {
        public QB_AccountMasterViewModel() { }

        public QB_AccountMasterViewModel(QB_AccountMaster e) { Id = e.Id; QuickBookDId = e.QuickBookDId; Name = e.Name; }

        public long Id { get; set; }
        public string QuickBookDId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>A tax code, or a sales-tax item offered as one (its ListID is the QuickBooks id).</summary>
    public class QB_TaxCodeViewModel
    {
        public QB_TaxCodeViewModel(QB_TaxCode e) { QuickBookId = e.QuickBookId; Name = e.Name; }

        public QB_TaxCodeViewModel(QB_ItemMaster e) { QuickBookId = e.CustomerDId; Name = e.Name; }

        public string QuickBookId { get; }
        public string Name { get; }
    }

    public class QB_ClassMasterViewModel
    {
        private readonly QB_ClassMaster _e;

        public QB_ClassMasterViewModel(QB_ClassMaster e) { _e = e; }

        public string QuickBookId => _e.QuickBookId;
        public string Name => _e.Name;
    }

    public class QB_PaymentViewModel
    {
        private readonly QB_Payment _e;

        public QB_PaymentViewModel(QB_Payment e) { _e = e; }

        public string QuickBooksDId => _e.QuickBooksDId;
    }

    public class QB_UnPaidInvoiceViewModel
    {
        private readonly QB_UnPaidInvoice _e;

        public QB_UnPaidInvoiceViewModel(QB_UnPaidInvoice e) { _e = e; }

        public string QuickBookDId => _e.QuickBookDId;
    }

    public class QBCredentialViewModel
    {
        private readonly QBCredential _e;

        public QBCredentialViewModel(QBCredential e) { _e = e; }
    }
}
