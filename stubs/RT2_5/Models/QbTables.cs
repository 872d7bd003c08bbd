// Stand-ins for the maker's generated entities of the QuickBooks link tables (RT2_5.Models: QB_SyncHistory,
// QB_ErrorLog, QB_CustomerMaster, QB_VendorMaster, QB_AccountMaster, QB_ItemMaster, QB_ClassMaster,
// QB_TaxCode, QB_Payment, QB_UnPaidInvoice, QBCredential), with only the columns the program reads or writes,
// the EntityColumn statics it queries by, and the Create factories it calls.
using System;
using EntityServices.Services;
using IdeaBlade.Persistence;

namespace RT2_5.Models
{
    public abstract class QB_SyncHistoryDataRow : Entity
    {
        public static readonly EntityColumn TypeEntityColumn = new EntityColumn(typeof(QB_SyncHistory), "Type");
        public static readonly EntityColumn SyncDateEntityColumn = new EntityColumn(typeof(QB_SyncHistory), "SyncDate");
    }

    /// <summary>One row per document pushed to QuickBooks.</summary>
    public class QB_SyncHistory : QB_SyncHistoryDataRow
    {
        public long Id { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long CompanyCode { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public DateTime CreateDate { get => GetColumnValue<DateTime>(); set => SetColumnValue(value); }
        public string PkId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string TxnID { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string SyncToken { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Type { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public decimal? SyncAmount { get => GetColumnValue<decimal?>(); set => SetColumnValue(value); }
        public string StoreName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string VendorName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string DocNumber { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public DateTime? SyncDate { get => GetColumnValue<DateTime?>(); set => SetColumnValue(value); }

        public static QB_SyncHistory Create(PersistenceManager pm, long companyCode, LoggingService logger, string level)
            => EntityFactory.Add(pm, new QB_SyncHistory { CompanyCode = companyCode, CreateDate = DateTime.Now }, logger, level);
    }

    public class QB_ErrorLog : Entity
    {
        /// <summary>Length of the Error column.</summary>
        public const int ErrorLength = 400;

        public long Id { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long CompanyCode { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public string PkId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Operation { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Error { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public DateTime Date { get => GetColumnValue<DateTime>(); set => SetColumnValue(value); }
        public string StoreName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomerName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string VendorName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string DocNumber { get => GetColumnValue<string>(); set => SetColumnValue(value); }

        /// <summary>Keeps the message in Error, cut to the column's length.</summary>
        public void SetError(string message) => Error = message?.Length > ErrorLength ? message.Substring(0, ErrorLength) : message;

        public static QB_ErrorLog Create(PersistenceManager pm, long companyCode, LoggingService logger, string level)
            => EntityFactory.Add(pm, new QB_ErrorLog { CompanyCode = companyCode }, logger, level);
    }

    public abstract class QB_CustomerMasterDataRow : Entity
    {
        public static readonly EntityColumn CompanyCodeEntityColumn = new EntityColumn(typeof(QB_CustomerMaster), "CompanyCode");
        public static readonly EntityColumn ModifyDateEntityColumn = new EntityColumn(typeof(QB_CustomerMaster), "ModifyDate");
        public static readonly EntityColumn CustomerDIdEntityColumn = new EntityColumn(typeof(QB_CustomerMaster), "CustomerDId");
        public static readonly EntityColumn QuickBookIdEntityColumn = new EntityColumn(typeof(QB_CustomerMaster), "QuickBookId");
    }

    /// <summary>The store's copy of the QuickBooks customer list; CustomerDId holds the QuickBooks ListID.</summary>
    public class QB_CustomerMaster : QB_CustomerMasterDataRow
    {
        protected internal override string KeyName => nameof(CustomerId);

        public long CustomerId { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long CompanyCode { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long QuickBookId { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public string CustomerDId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Title { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string GivenName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string FamilyName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Suffix { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CompanyName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string DisplayName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Mobile { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string PrimaryPhone { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string PrimaryEmailAddr { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Line1 { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Line2 { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string City { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Country { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string PostalCode { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public decimal Balance { get => GetColumnValue<decimal>(); set => SetColumnValue(value); }
        public bool Active { get => GetColumnValue<bool>(); set => SetColumnValue(value); }
        public string Other { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public long? RtCustomerCode { get => GetColumnValue<long?>(); set => SetColumnValue(value); }
        public string QbTerms { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public DateTime? ModifyDate { get => GetColumnValue<DateTime?>(); set => SetColumnValue(value); }

        public static QB_CustomerMaster Create(PersistenceManager pm, long companyCode, long quickBookId, LoggingService logger, string level)
            => EntityFactory.Add(pm, new QB_CustomerMaster { CompanyCode = companyCode, QuickBookId = quickBookId }, logger, level);
    }

    public abstract class QB_VendorMasterDataRow : Entity
    {
        public static readonly EntityColumn ActiveEntityColumn = new EntityColumn(typeof(QB_VendorMaster), "Active");
    }

    /// <summary>The store's copy of the QuickBooks vendor list; CustomerDId holds the QuickBooks ListID.</summary>
    public class QB_VendorMaster : QB_VendorMasterDataRow
    {
        public long Id { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long CompanyCode { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long QuickBookId { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public string CustomerDId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string GivenName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string FamilyName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string DisplayName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CompanyName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string PrimaryPhone { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Line1 { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Line2 { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string City { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Country { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string PostalCode { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public bool Active { get => GetColumnValue<bool>(); set => SetColumnValue(value); }

        /// <summary>The short form sets no company code.</summary>
        public static QB_VendorMaster Create(PersistenceManager manager) => EntityFactory.Add(manager, new QB_VendorMaster(), null, null);

        public static QB_VendorMaster Create(PersistenceManager pm, long companyCode, long quickBookId, LoggingService logger, string level)
            => EntityFactory.Add(pm, new QB_VendorMaster { CompanyCode = companyCode, QuickBookId = quickBookId }, logger, level);
    }

    public class QB_AccountMaster : Entity
    {
        public long Id { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long CompanyCode { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public string QuickBookDId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Name { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string AccountType { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string AccountSubType { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public bool Active { get => GetColumnValue<bool>(); set => SetColumnValue(value); }

        public static QB_AccountMaster Create(PersistenceManager pm, long companyCode, LoggingService logger, string level)
            => EntityFactory.Add(pm, new QB_AccountMaster { CompanyCode = companyCode }, logger, level);
    }

    public class QB_ItemMaster : Entity
    {
        public long Id { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long CompanyCode { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public string CustomerDId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Name { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string ItemType { get => GetColumnValue<string>(); set => SetColumnValue(value); }
    }

    public class QB_ClassMaster : Entity
    {
        public long Id { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long CompanyCode { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public string QuickBookId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Name { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public bool Active { get => GetColumnValue<bool>(); set => SetColumnValue(value); }

        /// <summary>quickBookId is the class's QuickBooks ListID.</summary>
        public static QB_ClassMaster Create(PersistenceManager pm, long companyCode, string quickBookId, LoggingService logger, string level)
            => EntityFactory.Add(pm, new QB_ClassMaster { CompanyCode = companyCode, QuickBookId = quickBookId }, logger, level);
    }

    public class QB_TaxCode : Entity
    {
        public long Id { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long CompanyCode { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public string CustomerDId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string QuickBookId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Name { get => GetColumnValue<string>(); set => SetColumnValue(value); }
    }

    /// <summary>A receive-payment pulled from QuickBooks; QuickBooksDId holds its TxnID.</summary>
    public class QB_Payment : Entity
    {
        public long Id { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long CompanyCode { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public DateTime CreateDate { get => GetColumnValue<DateTime>(); set => SetColumnValue(value); }
        public string QuickBooksDId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string DocNumber { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string TxnDate { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string DueDate { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public DateTime CreateTime { get => GetColumnValue<DateTime>(); set => SetColumnValue(value); }
        public DateTime LastUpdatedTime { get => GetColumnValue<DateTime>(); set => SetColumnValue(value); }
        public string CustomerDId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Customer { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public decimal TotalAmt { get => GetColumnValue<decimal>(); set => SetColumnValue(value); }
        public decimal Balance { get => GetColumnValue<decimal>(); set => SetColumnValue(value); }
        public string Memo { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public bool? RtProcessed { get => GetColumnValue<bool?>(); set => SetColumnValue(value); }

        public static QB_Payment Create(PersistenceManager pm, long companyCode, LoggingService logger, string level)
            => EntityFactory.Add(pm, new QB_Payment { CompanyCode = companyCode, CreateDate = DateTime.Now }, logger, level);
    }

    /// <summary>An unpaid invoice pulled from QuickBooks; QuickBookDId holds its TxnID.</summary>
    public class QB_UnPaidInvoice : Entity
    {
        public long Id { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long CompanyCode { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public string QuickBookDId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string DocNumber { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string TxnDate { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string DueDate { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public DateTime CreateTime { get => GetColumnValue<DateTime>(); set => SetColumnValue(value); }
        public DateTime? LastUpdatedTime { get => GetColumnValue<DateTime?>(); set => SetColumnValue(value); }
        public string CustomerDID { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Customer { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public decimal? TotalAmt { get => GetColumnValue<decimal?>(); set => SetColumnValue(value); }
        public decimal? Balance { get => GetColumnValue<decimal?>(); set => SetColumnValue(value); }
        public string Memo { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public bool? RtProcessed { get => GetColumnValue<bool?>(); set => SetColumnValue(value); }

        public static QB_UnPaidInvoice Create(PersistenceManager pm, long companyCode, LoggingService logger, string level)
            => EntityFactory.Add(pm, new QB_UnPaidInvoice { CompanyCode = companyCode }, logger, level);
    }

    /// <summary>The online link's credential row (read only by the older GlobalQBO).</summary>
    public class QBCredential : Entity
    {
        public long Id { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long CompanyCode { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public DateTime? LastSyncArTime { get => GetColumnValue<DateTime?>(); set => SetColumnValue(value); }
        public DateTime? LastSyncBillTime { get => GetColumnValue<DateTime?>(); set => SetColumnValue(value); }
        public DateTime? LastSyncInvoiceTime { get => GetColumnValue<DateTime?>(); set => SetColumnValue(value); }
        public DateTime? LastPaymentTime { get => GetColumnValue<DateTime?>(); set => SetColumnValue(value); }
        public DateTime? LastBillPaymentTime { get => GetColumnValue<DateTime?>(); set => SetColumnValue(value); }

        public static QBCredential Create(PersistenceManager pm, long companyCode, LoggingService logger, string level)
            => EntityFactory.Add(pm, new QBCredential { CompanyCode = companyCode }, logger, level);
    }
}
