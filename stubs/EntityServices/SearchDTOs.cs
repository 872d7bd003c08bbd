// Stand-in for the maker's EntityServices tier: the search DTOs its services' SearchBy take.
// A property the caller leaves unset filters nothing; company code 0 means every company.
using System;

namespace EntityServices.DTO
{
    public abstract class SearchDTOBase
    {
        protected SearchDTOBase(long companyCode) { CompanyCode = companyCode; }

        public long CompanyCode { get; }

        internal bool IsCompany(long? companyCode) => CompanyCode == 0 || companyCode == CompanyCode;
    }

    public class QB_SyncHistorySearchDTO : SearchDTOBase
    {
        private decimal? _syncAmount;

        public QB_SyncHistorySearchDTO(long companyCode) : base(companyCode) { }

        public string Type { get; set; }
        public string PkId { get; set; }
        public DateTime? CreateDate_Start { get; set; }
        public DateTime? CreateDate_End { get; set; }

        /// <summary>Once assigned it filters, null included (null then matches rows with no amount).</summary>
        public decimal? SyncAmount { get => _syncAmount; set { _syncAmount = value; SyncAmountSet = true; } }

        internal bool SyncAmountSet { get; private set; }
    }

    public class QB_ErrorLogSearchDTO : SearchDTOBase
    {
        public QB_ErrorLogSearchDTO(long companyCode) : base(companyCode) { }
        public DateTime? Date_Start { get; set; }
        public DateTime? Date_End { get; set; }
    }

    public class QB_CustomerMasterSearchDTO : SearchDTOBase
    {
        public QB_CustomerMasterSearchDTO(long companyCode) : base(companyCode) { }
        public string CustomerDid { get; set; }
    }

    public class QB_VendorMasterSearchDTO : SearchDTOBase
    {
        public QB_VendorMasterSearchDTO(long companyCode) : base(companyCode) { }
        public bool ExcludeInactive { get; set; }
    }

    public class QB_ItemMasterSearchDTO : SearchDTOBase
    {
        public QB_ItemMasterSearchDTO(long companyCode) : base(companyCode) { }
        public string ItemType { get; set; }
    }

    public class QB_TaxCodeSearchDTO : SearchDTOBase { public QB_TaxCodeSearchDTO(long companyCode) : base(companyCode) { } }

    public class QB_AccountMasterSearchDTO : SearchDTOBase { public QB_AccountMasterSearchDTO(long companyCode) : base(companyCode) { } }

    public class QB_ClassMasterSearchDTO : SearchDTOBase { public QB_ClassMasterSearchDTO(long companyCode) : base(companyCode) { } }

    public class QBD_ConfigSearchDTO : SearchDTOBase { public QBD_ConfigSearchDTO(long companyCode) : base(companyCode) { } }

    public class QbCredentialSearchDTO : SearchDTOBase { public QbCredentialSearchDTO(long companyCode) : base(companyCode) { } }

    public class QB_UnPaidInvoiceSearchDTO : SearchDTOBase { public QB_UnPaidInvoiceSearchDTO(long companyCode) : base(companyCode) { } }

    public class QB_PaymentSearchDTO : SearchDTOBase
    {
        public QB_PaymentSearchDTO(long companyCode) : base(companyCode) { }
        public DateTime? CreateDate_start { get; set; }
    }

    public class viewQuickBooksReceivingSearchDTO : SearchDTOBase
    {
        public viewQuickBooksReceivingSearchDTO(long companyCode) : base(companyCode) { }
        public DateTime? DateRangeStart { get; set; }
        public DateTime? DateRangeEnd { get; set; }
        public DateTime? InvoiceNumModifyDate_Start { get; set; }
    }

    public class viewQuickBooksStoreDailySummarySearchDTO : SearchDTOBase
    {
        public viewQuickBooksStoreDailySummarySearchDTO(long companyCode) : base(companyCode) { }
        public DateTime? DateRangeStart { get; set; }
        public DateTime? DateRangeEnd { get; set; }
    }

    public class viewQuickBooksTenderSearchDTO : SearchDTOBase
    {
        public viewQuickBooksTenderSearchDTO(long companyCode) : base(companyCode) { }
        public DateTime? DateRangeStart { get; set; }
        public DateTime? DateRangeEnd { get; set; }
    }

    public class viewQuickBooksCustomerArSearchDTO : SearchDTOBase
    {
        public viewQuickBooksCustomerArSearchDTO(long companyCode) : base(companyCode) { }
        public DateTime? DateRangeStart { get; set; }
        public DateTime? DateRangeEnd { get; set; }
    }

    public class viewQuickBooksCustomerArVoidsSearchDTO : SearchDTOBase
    {
        public viewQuickBooksCustomerArVoidsSearchDTO(long companyCode) : base(companyCode) { }
        public DateTime? DateRangeStart { get; set; }
        public DateTime? DateRangeEnd { get; set; }
    }

    /// <summary>The bill-payment view search has no company code: it covers every company.</summary>
    public class viewQuickBooksReceivingPaymentSearchDTO : SearchDTOBase
    {
        public viewQuickBooksReceivingPaymentSearchDTO() : base(0) { }
        public DateTime? PaymentTimeStamp_start { get; set; }
        public DateTime? PaymentTimeStamp_end { get; set; }
    }
}
