// Stand-in for the maker's generated entity RT2_5.Models.QBD_Config (table QBD_Config): the QuickBooks
// link settings of one company, with only the columns the program reads or writes.
using System;
using EntityServices.Services;
using IdeaBlade.Persistence;

namespace RT2_5.Models
{
    public class QBD_Config : Entity
    {
        public long Id { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long CompanyCode { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public DateTime CreateDate { get => GetColumnValue<DateTime>(); set => SetColumnValue(value); }
        public DateTime ModifyDate { get => GetColumnValue<DateTime>(); set => SetColumnValue(value); }
        public string Path { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Year { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Version { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string ItemId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string ReceivingItemId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string DiscountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string TaxId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string TaxVendorId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string DepositId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string ARAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CogsAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string InventoryAssetAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string SubTotalAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string TaxCollectedAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string MerchandiseSalesAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string TendersAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string TendersCounterAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CashCreditAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CashDebitAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string EpsCreditAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string EpsDebitAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CheckCreditAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CheckDebitAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string StoreCreditCreditAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string StoreCreditDebitAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string GiftCardCreditAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string GiftCardDebitAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string ArChargeCreditAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string ArChargeDebitAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomTenderCreditAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string CustomTenderDebitAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string BillPaymentApAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string BillPaymentBankAccountId { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public bool SyncPayments { get => GetColumnValue<bool>(); set => SetColumnValue(value); }
        public bool SyncFinanceCharges { get => GetColumnValue<bool>(); set => SetColumnValue(value); }
        public bool BillSyncInvoiceNumAsRefNum { get => GetColumnValue<bool>(); set => SetColumnValue(value); }
        public DateTime? LastSyncArTime { get => GetColumnValue<DateTime?>(); set => SetColumnValue(value); }
        public DateTime? LastSyncBillTime { get => GetColumnValue<DateTime?>(); set => SetColumnValue(value); }
        public DateTime? LastSyncInvoiceTime { get => GetColumnValue<DateTime?>(); set => SetColumnValue(value); }
        public DateTime? LastPaymentTime { get => GetColumnValue<DateTime?>(); set => SetColumnValue(value); }
        public DateTime? LastBillPaymentTime { get => GetColumnValue<DateTime?>(); set => SetColumnValue(value); }
        public DateTime? LastUnpaidInvoiceTime { get => GetColumnValue<DateTime?>(); set => SetColumnValue(value); }

        public static QBD_Config Create(PersistenceManager pm, long companyCode, LoggingService logger, string level)
            => EntityFactory.Add(pm, new QBD_Config { CompanyCode = companyCode, CreateDate = DateTime.Now, ModifyDate = DateTime.Now }, logger, level);
    }

    /// <summary>The RT2_5 factories' common step: attach the new row to the manager (Added, new key) and trace it.</summary>
    internal static class EntityFactory
    {
        internal static T Add<T>(PersistenceManager pm, T entity, LoggingService logger, string level) where T : Entity
        {
            pm.AddEntity(entity);
            logger?.LogTrace(typeof(T).Name + ".Create", "new row added to the persistence manager", level);
            return entity;
        }
    }
}
