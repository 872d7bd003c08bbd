/*
 * Wraps one QBD_Config record as a bindable view model. The constructor copies the record's path,
 * year, version, item, tax and deposit ids, account ids and last-sync times into properties. Each
 * property setter stores its value in a private field and then calls NotifyPropertyChanged from
 * BaseViewModel with the property's name. The display-name properties and the SyncPayments and
 * SyncFinanceCharges flags are not filled by the constructor, so they start null or false until
 * other code sets them. Nothing in this class writes values back to a QBD_Config.
 */
using EntityServices.ViewModels;
using RT2_5.Models;
using System;

namespace RT_QbDesktopLink.ViewModels
{
    /// <summary>
    /// Every public property routes its setter through the inherited NotifyPropertyChanged, so each
    /// assignment, including those made during construction, produces a call carrying that
    /// property's name.
    /// </summary>
    public class QBD_ConfigViewModel : BaseViewModel
    {
        /// <summary>
        /// Expects a non-null QBD_Config; a null item throws NullReferenceException on the first
        /// read. Assignments go through the public setters rather than the fields, so building the
        /// object issues one NotifyPropertyChanged call per copied property while the object is
        /// still being constructed.
        /// </summary>
        public QBD_ConfigViewModel(QBD_Config item)
        {
            // Values are copied with no checks, trimming or defaulting, so a null id string on the
            // record stays null here.
            ID = item.Id;
            CompanyCode = item.CompanyCode;
            CreateDate = item.CreateDate;
            ModifyDate = item.ModifyDate;
            Path = item.Path;
            Year = item.Year;
            Version = item.Version;
            ItemId = item.ItemId;
            DiscountId = item.DiscountId;
            TaxId = item.TaxId;
            DepositId = item.DepositId;
            // The source member is spelled ARAccountId while this property is ArAccountId; a text
            // search for one spelling will miss the other.
            ArAccountId = item.ARAccountId;
            ReceivingItemId = item.ReceivingItemId;
            CogsAccountId = item.CogsAccountId;
            InventoryAssetAccountId = item.InventoryAssetAccountId;
            SubTotalAccountId = item.SubTotalAccountId;
            TaxCollectedAccountId = item.TaxCollectedAccountId;
            MerchandiseSalesAccountId = item.MerchandiseSalesAccountId;
            TendersAccountId = item.TendersAccountId;
            TendersCounterAccountId = item.TendersCounterAccountId;
            // The tender accounts come in credit and debit pairs: cash, Eps, check, store credit,
            // gift card, AR charge and custom tender. Only the Id half of each pair is filled
            // here; the matching Name properties stay null.
            CashCreditAccountId = item.CashCreditAccountId;
            CashDebitAccountId = item.CashDebitAccountId;
            EpsCreditAccountId = item.EpsCreditAccountId;
            EpsDebitAccountId = item.EpsDebitAccountId;
            CheckCreditAccountId = item.CheckCreditAccountId;
            CheckDebitAccountId = item.CheckDebitAccountId;
            StoreCreditCreditAccountId = item.StoreCreditCreditAccountId;
            StoreCreditDebitAccountId = item.StoreCreditDebitAccountId;
            GiftCardCreditAccountId = item.GiftCardCreditAccountId;
            GiftCardDebitAccountId = item.GiftCardDebitAccountId;
            ArChargeCreditAccountId = item.ArChargeCreditAccountId;
            ArChargeDebitAccountId = item.ArChargeDebitAccountId;
            CustomTenderCreditAccountId = item.CustomTenderCreditAccountId;
            CustomTenderDebitAccountId = item.CustomTenderDebitAccountId;
            // Last-sync times are copied without substituting a default, so whatever the record
            // holds reaches the property, including null where the record's type allows it.
            LastSyncArTime = item.LastSyncArTime;
            LastSyncBillTime = item.LastSyncBillTime;
            LastSyncInvoiceTime = item.LastSyncInvoiceTime;
            BillPaymentApAccountId = item.BillPaymentApAccountId;
            BillPaymentBankAccountId = item.BillPaymentBankAccountId;
            // TaxVendorId is the last value copied. SyncPayments and SyncFinanceCharges are not
            // read from the record, so a new instance reports false for both until they are set.
            TaxVendorId = item.TaxVendorId;

        }

        #region Private fields

        /// <summary>
        /// Backing fields for the properties below. Class code that writes a field directly skips
        /// the change notification that the setter would raise.
        /// </summary>
        private long _id;
        private long _companyCode;
        private DateTime _createDate;
        private DateTime _modifyDate;
        /// <summary>
        /// Path, Year and Version are plain strings with no parsing or validation here, so a year
        /// such as 2021 is held as the text "2021".
        /// </summary>
        private string _path;
        private string _year;
        private string _version;
        private string _itemId;
        private string _discountId;
        private string _taxId;
        private string _depositId;
        private string _arAccountId;
        private string _receivingItemId;
        private string _cogsAccountId;
        private string _inventoryAssetAccountId;
        private string _subTotalAccountId;
        private string _taxCollectedAccountId;
        private string _merchandiseSalesAccountId;
        private string _tendersAccountId;
        private string _tendersCounterAccountId;
        /// <summary>
        /// Nullable, so an absent sync time can be represented. The three times are independent,
        /// and nothing here keeps them in any order relative to one another.
        /// </summary>
        private DateTime? _lastSyncArTime;
        private DateTime? _lastSyncBillTime;
        private DateTime? _lastSyncInvoiceTime;
        /// <summary>
        /// Display names start null because the constructor never assigns them. Each is set
        /// separately from its matching Id, so an Id and its Name can disagree until both are
        /// updated.
        /// </summary>
        private string _itemName;
        private string _depositName;
        /// <summary>
        /// DepositType has no Id counterpart and, like the names, is left null by the constructor.
        /// </summary>
        private string _depositType;
        private string _discountName;
        private string _cogsAccountName;
        private string _inventoryAssetAccountName;
        private string _subTotalAccountName;
        private string _taxCollectedAccountName;
        private string _merchandiseSalesAccountName;
        private string _tendersAccountName;
        private string _tendersCounterAccountName;
        private string _cashCreditAccountId;
        private string _cashDebitAccountId;
        private string _epsCreditAccountId;
        private string _epsDebitAccountId;
        private string _checkCreditAccountId;
        private string _checkDebitAccountId;
        private string _storeCreditCreditAccountId;
        private string _storeCreditDebitAccountId;
        private string _giftCardCreditAccountId;
        private string _giftCardDebitAccountId;
        private string _arChargeCreditAccountId;
        private string _arChargeDebitAccountId;
        private string _customTenderCreditAccountId;
        private string _customTenderDebitAccountId;
        /// <summary>
        /// Name counterparts of the tender Ids above. None is set by the constructor, and each must
        /// be assigned on its own.
        /// </summary>
        private string _cashCreditAccountName;
        private string _cashDebitAccountName;
        private string _epsCreditAccountName;
        private string _epsDebitAccountName;
        private string _checkCreditAccountName;
        private string _checkDebitAccountName;
        private string _storeCreditCreditAccountName;
        private string _storeCreditDebitAccountName;
        private string _giftCardCreditAccountName;
        private string _giftCardDebitAccountName;
        private string _arChargeCreditAccountName;
        private string _arChargeDebitAccountName;
        private string _customTenderCreditAccountName;
        private string _customTenderDebitAccountName;
        private string _billPaymentApAccountId;
        private string _billPaymentBankAccountId;
        /// <summary>
        /// Defaults to false, and no member of this class reads it, so its effect depends on code
        /// that inspects the property.
        /// </summary>
        private bool _syncPayments;
        private bool _syncFinanceCharges;
        private string _taxVendorId;

        #endregion Private fields

        #region Public properties

        /// <summary>
        /// Every setter assigns and then notifies unconditionally, so setting a property to its
        /// current value still raises a change notification. The name passed is a string literal,
        /// so renaming a property without editing its literal sends the old name to listeners.
        /// </summary>
        public long ID { get => _id; set { _id = value; NotifyPropertyChanged("ID"); } }
        public long CompanyCode { get => _companyCode; set { _companyCode = value; NotifyPropertyChanged("CompanyCode"); } }
        public DateTime CreateDate { get => _createDate; set { _createDate = value; NotifyPropertyChanged("CreateDate"); } }
        public DateTime ModifyDate { get => _modifyDate; set { _modifyDate = value; NotifyPropertyChanged("ModifyDate"); } }
        public string Path { get => _path; set { _path = value; NotifyPropertyChanged("Path"); } }
        /// <summary>
        /// Year is set from the record as text and never compared or converted here; any format
        /// rules belong to the code that reads it.
        /// </summary>
        public string Year { get => _year; set { _year = value; NotifyPropertyChanged("Year"); } }
        public string Version { get => _version; set { _version = value; NotifyPropertyChanged("Version"); } }
        public string ItemId { get => _itemId; set { _itemId = value; NotifyPropertyChanged("ItemId"); } }
        public string DiscountId { get => _discountId; set { _discountId = value; NotifyPropertyChanged("DiscountId"); } }
        public string TaxId { get => _taxId; set { _taxId = value; NotifyPropertyChanged("TaxId"); } }
        public string DepositId { get => _depositId; set { _depositId = value; NotifyPropertyChanged("DepositId"); } }
        public string ArAccountId { get => _arAccountId; set { _arAccountId = value; NotifyPropertyChanged("ArAccountId"); } }
        public string ReceivingItemId { get => _receivingItemId; set { _receivingItemId = value; NotifyPropertyChanged("ReceivingItemId"); } }
        public string CogsAccountId { get => _cogsAccountId; set { _cogsAccountId = value; NotifyPropertyChanged("CogsAccountId"); } }
        public string InventoryAssetAccountId { get => _inventoryAssetAccountId; set { _inventoryAssetAccountId = value; NotifyPropertyChanged("InventoryAssetAccountId"); } }
        public string SubTotalAccountId { get => _subTotalAccountId; set { _subTotalAccountId = value; NotifyPropertyChanged("SubTotalAccountId"); } }
        public string TaxCollectedAccountId { get => _taxCollectedAccountId; set { _taxCollectedAccountId = value; NotifyPropertyChanged("TaxCollectedAccountId"); } }
        public string MerchandiseSalesAccountId { get => _merchandiseSalesAccountId; set { _merchandiseSalesAccountId = value; NotifyPropertyChanged("MerchandiseSalesAccountId"); } }
        public string TendersAccountId { get => _tendersAccountId; set { _tendersAccountId = value; NotifyPropertyChanged("TendersAccountId"); } }
        public string TendersCounterAccountId { get => _tendersCounterAccountId; set { _tendersCounterAccountId = value; NotifyPropertyChanged("TendersCounterAccountId"); } }
        /// <summary>
        /// Setting one of these to null raises a notification like any other value; the setter does
        /// no HasValue check.
        /// </summary>
        public DateTime? LastSyncArTime { get => _lastSyncArTime; set { _lastSyncArTime = value; NotifyPropertyChanged("LastSyncArTime"); } }
        public DateTime? LastSyncBillTime { get => _lastSyncBillTime; set { _lastSyncBillTime = value; NotifyPropertyChanged("LastSyncBillTime"); } }
        public DateTime? LastSyncInvoiceTime { get => _lastSyncInvoiceTime; set { _lastSyncInvoiceTime = value; NotifyPropertyChanged("LastSyncInvoiceTime"); } }
        public string ItemName { get => _itemName; set { _itemName = value; NotifyPropertyChanged("ItemName"); } }
        public string DepositName { get => _depositName; set { _depositName = value; NotifyPropertyChanged("DepositName"); } }
        public string DepositType { get => _depositType; set { _depositType = value; NotifyPropertyChanged("DepositType"); } }
        public string DiscountName { get => _discountName; set { _discountName = value; NotifyPropertyChanged("DiscountName"); } }
        /// <summary>
        /// Name and Id properties are not linked: setting CogsAccountId does not change
        /// CogsAccountName, and the reverse holds too.
        /// </summary>
        public string CogsAccountName { get => _cogsAccountName; set { _cogsAccountName = value; NotifyPropertyChanged("CogsAccountName"); } }
        public string InventoryAssetAccountName { get => _inventoryAssetAccountName; set { _inventoryAssetAccountName = value; NotifyPropertyChanged("InventoryAssetAccountName"); } }
        public string SubTotalAccountName { get => _subTotalAccountName; set { _subTotalAccountName = value; NotifyPropertyChanged("SubTotalAccountName"); } }
        public string TaxCollectedAccountName { get => _taxCollectedAccountName; set { _taxCollectedAccountName = value; NotifyPropertyChanged("TaxCollectedAccountName"); } }
        public string MerchandiseSalesAccountName { get => _merchandiseSalesAccountName; set { _merchandiseSalesAccountName = value; NotifyPropertyChanged("MerchandiseSalesAccountName"); } }
        public string TendersAccountName { get => _tendersAccountName; set { _tendersAccountName = value; NotifyPropertyChanged("TendersAccountName"); } }
        /// <summary>
        /// TendersCounterAccountName pairs with TendersCounterAccountId only by naming. The
        /// constructor fills the Id and leaves this property null.
        /// </summary>
        public string TendersCounterAccountName { get => _tendersCounterAccountName; set { _tendersCounterAccountName = value; NotifyPropertyChanged("TendersCounterAccountName"); } }

        // Payment Type Account ID Properties
        public string CashCreditAccountId { get => _cashCreditAccountId; set { _cashCreditAccountId = value; NotifyPropertyChanged("CashCreditAccountId"); } }
        /// <summary>
        /// Each debit Id is independent of its credit partner; nothing stops both sides of a pair
        /// from holding the same account Id.
        /// </summary>
        public string CashDebitAccountId { get => _cashDebitAccountId; set { _cashDebitAccountId = value; NotifyPropertyChanged("CashDebitAccountId"); } }
        public string EpsCreditAccountId { get => _epsCreditAccountId; set { _epsCreditAccountId = value; NotifyPropertyChanged("EpsCreditAccountId"); } }
        public string EpsDebitAccountId { get => _epsDebitAccountId; set { _epsDebitAccountId = value; NotifyPropertyChanged("EpsDebitAccountId"); } }
        public string CheckCreditAccountId { get => _checkCreditAccountId; set { _checkCreditAccountId = value; NotifyPropertyChanged("CheckCreditAccountId"); } }
        public string CheckDebitAccountId { get => _checkDebitAccountId; set { _checkDebitAccountId = value; NotifyPropertyChanged("CheckDebitAccountId"); } }
        public string StoreCreditCreditAccountId { get => _storeCreditCreditAccountId; set { _storeCreditCreditAccountId = value; NotifyPropertyChanged("StoreCreditCreditAccountId"); } }
        public string StoreCreditDebitAccountId { get => _storeCreditDebitAccountId; set { _storeCreditDebitAccountId = value; NotifyPropertyChanged("StoreCreditDebitAccountId"); } }
        public string GiftCardCreditAccountId { get => _giftCardCreditAccountId; set { _giftCardCreditAccountId = value; NotifyPropertyChanged("GiftCardCreditAccountId"); } }
        public string GiftCardDebitAccountId { get => _giftCardDebitAccountId; set { _giftCardDebitAccountId = value; NotifyPropertyChanged("GiftCardDebitAccountId"); } }
        public string ArChargeCreditAccountId { get => _arChargeCreditAccountId; set { _arChargeCreditAccountId = value; NotifyPropertyChanged("ArChargeCreditAccountId"); } }
        public string ArChargeDebitAccountId { get => _arChargeDebitAccountId; set { _arChargeDebitAccountId = value; NotifyPropertyChanged("ArChargeDebitAccountId"); } }
        public string CustomTenderCreditAccountId { get => _customTenderCreditAccountId; set { _customTenderCreditAccountId = value; NotifyPropertyChanged("CustomTenderCreditAccountId"); } }
        public string CustomTenderDebitAccountId { get => _customTenderDebitAccountId; set { _customTenderDebitAccountId = value; NotifyPropertyChanged("CustomTenderDebitAccountId"); } }

        // Payment Type Account Name Properties
        public string CashCreditAccountName { get => _cashCreditAccountName; set { _cashCreditAccountName = value; NotifyPropertyChanged("CashCreditAccountName"); } }
        /// <summary>
        /// As with the Ids, each name setter notifies only for its own property. Changing
        /// CashDebitAccountId raises nothing for CashDebitAccountName.
        /// </summary>
        public string CashDebitAccountName { get => _cashDebitAccountName; set { _cashDebitAccountName = value; NotifyPropertyChanged("CashDebitAccountName"); } }
        public string EpsCreditAccountName { get => _epsCreditAccountName; set { _epsCreditAccountName = value; NotifyPropertyChanged("EpsCreditAccountName"); } }
        public string EpsDebitAccountName { get => _epsDebitAccountName; set { _epsDebitAccountName = value; NotifyPropertyChanged("EpsDebitAccountName"); } }
        public string CheckCreditAccountName { get => _checkCreditAccountName; set { _checkCreditAccountName = value; NotifyPropertyChanged("CheckCreditAccountName"); } }
        public string CheckDebitAccountName { get => _checkDebitAccountName; set { _checkDebitAccountName = value; NotifyPropertyChanged("CheckDebitAccountName"); } }
        public string StoreCreditCreditAccountName { get => _storeCreditCreditAccountName; set { _storeCreditCreditAccountName = value; NotifyPropertyChanged("StoreCreditCreditAccountName"); } }
        public string StoreCreditDebitAccountName { get => _storeCreditDebitAccountName; set { _storeCreditDebitAccountName = value; NotifyPropertyChanged("StoreCreditDebitAccountName"); } }
        public string GiftCardCreditAccountName { get => _giftCardCreditAccountName; set { _giftCardCreditAccountName = value; NotifyPropertyChanged("GiftCardCreditAccountName"); } }
        public string GiftCardDebitAccountName { get => _giftCardDebitAccountName; set { _giftCardDebitAccountName = value; NotifyPropertyChanged("GiftCardDebitAccountName"); } }
        public string ArChargeCreditAccountName { get => _arChargeCreditAccountName; set { _arChargeCreditAccountName = value; NotifyPropertyChanged("ArChargeCreditAccountName"); } }
        public string ArChargeDebitAccountName { get => _arChargeDebitAccountName; set { _arChargeDebitAccountName = value; NotifyPropertyChanged("ArChargeDebitAccountName"); } }
        public string CustomTenderCreditAccountName { get => _customTenderCreditAccountName; set { _customTenderCreditAccountName = value; NotifyPropertyChanged("CustomTenderCreditAccountName"); } }
        public string CustomTenderDebitAccountName { get => _customTenderDebitAccountName; set { _customTenderDebitAccountName = value; NotifyPropertyChanged("CustomTenderDebitAccountName"); } }

        /// <summary>
        /// Both bill payment account Ids come from the record in the constructor. Unlike the tender
        /// accounts, they have no Name properties.
        /// </summary>
        public string BillPaymentApAccountId { get => _billPaymentApAccountId; set { _billPaymentApAccountId = value; NotifyPropertyChanged("BillPaymentApAccountId"); } }
        public string BillPaymentBankAccountId { get => _billPaymentBankAccountId; set { _billPaymentBankAccountId = value; NotifyPropertyChanged("BillPaymentBankAccountId"); } }
        /// <summary>
        /// A plain flag, false for every new instance since the constructor does not set it; its
        /// effect depends on code that reads it.
        /// </summary>
        public bool SyncPayments { get => _syncPayments; set { _syncPayments = value; NotifyPropertyChanged("SyncPayments"); } }

        // Finance Charge tracking setting
        public bool SyncFinanceCharges { get => _syncFinanceCharges; set { _syncFinanceCharges = value; NotifyPropertyChanged("SyncFinanceCharges"); } }
        
        /// <summary>
        /// Filled by the constructor from the record. No vendor name property exists alongside it.
        /// </summary>
        public string TaxVendorId { get => _taxVendorId; set { _taxVendorId = value; NotifyPropertyChanged("TaxVendorId"); } }

        #endregion Public properties

    }
}
