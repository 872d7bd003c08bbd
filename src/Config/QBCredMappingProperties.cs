/*
 * Turns a stored QBD_Config into an editable object for a property grid and holds the edits. The
 * constructor is the only place data comes in. It resolves the three item ids and the tax id to
 * choice objects from the process-wide MapItemService and MapTaxCodeService lists, copies each
 * account id string unchanged, and last derives the two tender mode flags from the copied tender
 * accounts. The Category attributes group the properties into Items, AR, Daily Summary and
 * Tenders, and the item and tax properties go through converters that show a choice by Name. Those
 * lists must already be loaded when the object is built or the lookups come back null, and no
 * member here writes to the config.
 */
using EntityServices.Models;
using RT2_5.Models;
using System.ComponentModel;
using System.Linq;

namespace RT_QbDesktopLink.Config
{
    /// <summary>
    /// Editable view of the QuickBooks mappings for the mapping form's property grid. Items and the
    /// tax code are drop-downs of the loaded lists; every string property is an account id picked
    /// from the account list (the grid's default string editor). Each setter raises
    /// NotifyPropertyChanged with its own property name.
    /// </summary>
    public class QBCredMappingProperties : BaseFilterProperties
    {
        /// <summary>
        /// Picked choices, not raw ids: code that stores the mappings back takes the QuickBooks id
        /// from the choice's Id. Each is null when the stored id had no match in its list at
        /// construction, or when a name entered in the grid matches no choice, since the converter
        /// then returns null.
        /// </summary>
        private QbFilterType _qbSalesItemId, _qbReceiveItemId, _qbDiscountItemId, _qbTaxId;
        /// <summary>
        /// Account ids held as the raw strings from the config. A null, empty or whitespace-only
        /// value counts as unset where the constructor derives the tender flags; nothing here
        /// checks that an id exists in the account list.
        /// </summary>
        private string _arDepositAccount, _arAccount, _costOfGoodsAccount, _inventoryAssetAccount, _subTotalAccount,
            _taxCollectedAccount, _totalSalesDebit, _tendersAccount, _tendersDebitAccount,
            _cashCreditAccount, _cashDebitAccount, _epsCreditAccount, _epsDebitAccount, _checkCreditAccount, _checkDebitAccount,
            _storeCreditCreditAccount, _storeCreditDebitAccount, _giftCardCreditAccount, _giftCardDebitAccount,
            _arChargeCreditAccount, _arChargeDebitAccount, _customTenderCreditAccount, _customTenderDebitAccount;
        /// <summary>
        /// Tender posting mode. At construction at most one of the two is true, because the
        /// breakdown flag can only be true when the lump sum flag is false; both are false when
        /// neither the tender total pair nor the cash pair is fully set.
        /// </summary>
        private bool _tendersSendLumpSum, _tendersSendBreakdown;

        /// <summary>
        /// Copies the stored mappings. Items and the tax code are matched by Id against the loaded
        /// lists (no match leaves them null). The tender mode is the one the daily summary journal
        /// takes: lump sum when both tender total accounts are set, else breakdown when the cash
        /// pair is set.
        /// </summary>
        public QBCredMappingProperties(QBD_Config config)
        {
            // Each lookup calls GetTypeList again and takes the first choice whose Id equals the
            // stored id. With an empty list, for example before the items have been fetched, the
            // result is null and the converter shows it as an empty string.
            QbSalesItemId = MapItemService.GetTypeList().FirstOrDefault(f => f.Id == config.ItemId);
            QbReceiveItemId = MapItemService.GetTypeList().FirstOrDefault(f => f.Id == config.ReceivingItemId);
            QbDiscountItemId = MapItemService.GetTypeList().FirstOrDefault(f => f.Id == config.DiscountId);
            // The tax code comes from its own list, so loading only the items still leaves this
            // null.
            QbTaxId = MapTaxCodeService.GetTypeList().FirstOrDefault(f => f.Id == config.TaxId);
            // From here the account ids are copied one to one, but several property names differ
            // from their config fields. Code that writes edits back must follow these pairs:
            // ArDepositAccount with DepositId, TotalSalesDebit with MerchandiseSalesAccountId, and
            // TendersDebitAccount with TendersCounterAccountId.
            ArDepositAccount = config.DepositId;
            ArAccount = config.ARAccountId;
            CostOfGoodsAccount = config.CogsAccountId;
            InventoryAssetAccount = config.InventoryAssetAccountId;
            SubTotalAccount = config.SubTotalAccountId;
            TaxCollectedAccount = config.TaxCollectedAccountId;
            TotalSalesDebit = config.MerchandiseSalesAccountId;
            TendersAccount = config.TendersAccountId;
            TendersDebitAccount = config.TendersCounterAccountId;
            CashCreditAccount = config.CashCreditAccountId;
            CashDebitAccount = config.CashDebitAccountId;
            EpsCreditAccount = config.EpsCreditAccountId;
            EpsDebitAccount = config.EpsDebitAccountId;
            CheckCreditAccount = config.CheckCreditAccountId;
            CheckDebitAccount = config.CheckDebitAccountId;
            StoreCreditCreditAccount = config.StoreCreditCreditAccountId;
            StoreCreditDebitAccount = config.StoreCreditDebitAccountId;
            GiftCardCreditAccount = config.GiftCardCreditAccountId;
            GiftCardDebitAccount = config.GiftCardDebitAccountId;
            ArChargeCreditAccount = config.ArChargeCreditAccountId;
            ArChargeDebitAccount = config.ArChargeDebitAccountId;
            CustomTenderCreditAccount = config.CustomTenderCreditAccountId;
            CustomTenderDebitAccount = config.CustomTenderDebitAccountId;
            // Reads the properties just assigned above, so it must stay after them. Both must hold
            // non-whitespace text: TendersAccount "A" with TendersDebitAccount "  " gives false.
            TendersSendLumpSum = !string.IsNullOrWhiteSpace(TendersAccount) && !string.IsNullOrWhiteSpace(TendersDebitAccount);
            // Only the cash pair is tested, so the other tender pairs do not affect the flag. If
            // the tender pair and the cash pair are both set, lump sum is true and breakdown
            // false. If only the cash pair is set, the result is false and true, and if neither is
            // set, false and false.
            TendersSendBreakdown = !TendersSendLumpSum && !string.IsNullOrWhiteSpace(CashCreditAccount) && !string.IsNullOrWhiteSpace(CashDebitAccount);
        }

        /// <summary>
        /// The drop-down lists MapItemService's choices and is exclusive, so only a listed item can
        /// be picked. A picked name maps back to the first choice with that Name, so two items
        /// sharing a name resolve to the same one.
        /// </summary>
        [DisplayName("Sales Item")]
        [Category("Items")]
        [Description("The QuickBooks item on the line of AR invoices and credit memos.\r\n\r\nUse Get Items to load the items.")]
        [TypeConverter(typeof(MapItemConverter))]
        public QbFilterType QbSalesItemId { get => _qbSalesItemId; set { _qbSalesItemId = value; NotifyPropertyChanged("QbSalesItemId"); } }

        /// <summary>
        /// Shares the item list with the sales and discount items, so all three offer the same
        /// choices and may hold the same item.
        /// </summary>
        [DisplayName("Receiving Item")]
        [Category("Items")]
        [Description("The QuickBooks item on the line of the bills and vendor credits made from receivings.")]
        [TypeConverter(typeof(MapItemConverter))]
        public QbFilterType QbReceiveItemId { get => _qbReceiveItemId; set { _qbReceiveItemId = value; NotifyPropertyChanged("QbReceiveItemId"); } }

        [DisplayName("Discount Item")]
        [Category("Items")]
        [Description("The QuickBooks item for discounts.")]
        [TypeConverter(typeof(MapItemConverter))]
        public QbFilterType QbDiscountItemId { get => _qbDiscountItemId; set { _qbDiscountItemId = value; NotifyPropertyChanged("QbDiscountItemId"); } }

        /// <summary>
        /// MapTaxCodeConverter reads MapTaxCodeService's list instead of the item list, so these
        /// choices come only from the tax codes.
        /// </summary>
        [DisplayName("Sales Tax Code")]
        [Category("Items")]
        [Description("The QuickBooks sales tax code.\r\n\r\nUse Get Tax Codes to load the tax codes.")]
        [TypeConverter(typeof(MapTaxCodeConverter))]
        public QbFilterType QbTaxId { get => _qbTaxId; set { _qbTaxId = value; NotifyPropertyChanged("QbTaxId"); } }

        /// <summary>
        /// Each setter passes its name as a literal string, so renaming a property means changing
        /// that string too, or listeners receive the old name.
        /// </summary>
        [DisplayName("AR Deposit Account")]
        [Category("AR")]
        [Description("The account AR payments are deposited to. It is sent only when it is a Bank or Other Current Asset account.")]
        public string ArDepositAccount { get => _arDepositAccount; set { _arDepositAccount = value; NotifyPropertyChanged("ArDepositAccount"); } }

        [DisplayName("AR Account")]
        [Category("AR")]
        [Description("The Accounts Receivable account of AR invoices, credit memos and payments.")]
        public string ArAccount { get => _arAccount; set { _arAccount = value; NotifyPropertyChanged("ArAccount"); } }

        /// <summary>
        /// The Daily Summary accounts below are meant to balance in groups. This class stores each
        /// one on its own and does not check that a group is complete.
        /// </summary>
        [DisplayName("Cost Of Goods Account")]
        [Category("Daily Summary")]
        [Description("Debit: the cost of goods sold. Balanced by the Inventory Asset Account.")]
        public string CostOfGoodsAccount { get => _costOfGoodsAccount; set { _costOfGoodsAccount = value; NotifyPropertyChanged("CostOfGoodsAccount"); } }

        [DisplayName("Inventory Asset Account")]
        [Category("Daily Summary")]
        [Description("Credit: the cost of goods sold. Balances the Cost Of Goods Account.")]
        public string InventoryAssetAccount { get => _inventoryAssetAccount; set { _inventoryAssetAccount = value; NotifyPropertyChanged("InventoryAssetAccount"); } }

        [DisplayName("Merchandise Subtotal Account")]
        [Category("Daily Summary")]
        [Description("Credit: the merchandise subtotal. Balanced, with the Tax Collected Account, by the Total Sales Debit Account.")]
        public string SubTotalAccount { get => _subTotalAccount; set { _subTotalAccount = value; NotifyPropertyChanged("SubTotalAccount"); } }

        [DisplayName("Tax Collected Account")]
        [Category("Daily Summary")]
        [Description("Credit: the sales tax collected. Balanced, with the Merchandise Subtotal Account, by the Total Sales Debit Account.")]
        public string TaxCollectedAccount { get => _taxCollectedAccount; set { _taxCollectedAccount = value; NotifyPropertyChanged("TaxCollectedAccount"); } }

        [DisplayName("Total Sales Debit Account")]
        [Category("Daily Summary")]
        [Description("Debit: the subtotal plus tax. Balances the Merchandise Subtotal and Tax Collected Accounts.")]
        public string TotalSalesDebit { get => _totalSalesDebit; set { _totalSalesDebit = value; NotifyPropertyChanged("TotalSalesDebit"); } }

        /// <summary>
        /// This setter changes no other property; it stores the value and raises the notification.
        /// </summary>
        [DisplayName("Send Tenders As Lump Sum")]
        [Category("Tenders")]
        [Description("Post all tenders collected as one total to the Tenders Account pair. Turning it on clears the breakdown accounts.")]
        public bool TendersSendLumpSum { get => _tendersSendLumpSum; set { _tendersSendLumpSum = value; NotifyPropertyChanged("TendersSendLumpSum"); } }

        /// <summary>
        /// Read by the constructor's lump sum test together with TendersDebitAccount. A later edit
        /// here does not recompute either flag.
        /// </summary>
        [DisplayName("Tenders Account")]
        [Category("Tenders")]
        [Description("Lump sum, Debit: the tenders collected. Set together with the Tenders Counter Account.")]
        public string TendersAccount { get => _tendersAccount; set { _tendersAccount = value; NotifyPropertyChanged("TendersAccount"); } }

        [DisplayName("Tenders Counter Account")]
        [Category("Tenders")]
        [Description("Lump sum, Credit: the tenders collected. Set together with the Tenders Account.")]
        public string TendersDebitAccount { get => _tendersDebitAccount; set { _tendersDebitAccount = value; NotifyPropertyChanged("TendersDebitAccount"); } }

        /// <summary>
        /// Like the lump sum flag, this setter touches no other property, and nothing in this class
        /// re-derives it after construction.
        /// </summary>
        [DisplayName("Send Tenders As Breakdown")]
        [Category("Tenders")]
        [Description("Post each tender type to its own Credit and Debit account pair; the credits and debits must balance. Needs the Cash pair set. Turning it on clears the lump sum accounts.")]
        public bool TendersSendBreakdown { get => _tendersSendBreakdown; set { _tendersSendBreakdown = value; NotifyPropertyChanged("TendersSendBreakdown"); } }

        /// <summary>
        /// Together with CashDebitAccount this is the only pair the constructor tests for breakdown
        /// mode. The remaining pairs below are stored but never tested here.
        /// </summary>
        [DisplayName("Cash Credit Account")]
        [Category("Tenders")]
        [Description("Breakdown, Credit: cash tenders. Set together with the Cash Debit Account.")]
        public string CashCreditAccount { get => _cashCreditAccount; set { _cashCreditAccount = value; NotifyPropertyChanged("CashCreditAccount"); } }

        [DisplayName("Cash Debit Account")]
        [Category("Tenders")]
        [Description("Breakdown, Debit: cash tenders. Set together with the Cash Credit Account.")]
        public string CashDebitAccount { get => _cashDebitAccount; set { _cashDebitAccount = value; NotifyPropertyChanged("CashDebitAccount"); } }

        [DisplayName("EPS Credit Account")]
        [Category("Tenders")]
        [Description("Breakdown, Credit: electronic payment tenders. Set together with the EPS Debit Account.")]
        public string EpsCreditAccount { get => _epsCreditAccount; set { _epsCreditAccount = value; NotifyPropertyChanged("EpsCreditAccount"); } }

        [DisplayName("EPS Debit Account")]
        [Category("Tenders")]
        [Description("Breakdown, Debit: electronic payment tenders. Set together with the EPS Credit Account.")]
        public string EpsDebitAccount { get => _epsDebitAccount; set { _epsDebitAccount = value; NotifyPropertyChanged("EpsDebitAccount"); } }

        [DisplayName("Check Credit Account")]
        [Category("Tenders")]
        [Description("Breakdown, Credit: check tenders. Set together with the Check Debit Account.")]
        public string CheckCreditAccount { get => _checkCreditAccount; set { _checkCreditAccount = value; NotifyPropertyChanged("CheckCreditAccount"); } }

        [DisplayName("Check Debit Account")]
        [Category("Tenders")]
        [Description("Breakdown, Debit: check tenders. Set together with the Check Credit Account.")]
        public string CheckDebitAccount { get => _checkDebitAccount; set { _checkDebitAccount = value; NotifyPropertyChanged("CheckDebitAccount"); } }

        [DisplayName("Store Credit Credit Account")]
        [Category("Tenders")]
        [Description("Breakdown, Credit: store credit tenders. Set together with the Store Credit Debit Account.")]
        public string StoreCreditCreditAccount { get => _storeCreditCreditAccount; set { _storeCreditCreditAccount = value; NotifyPropertyChanged("StoreCreditCreditAccount"); } }

        [DisplayName("Store Credit Debit Account")]
        [Category("Tenders")]
        [Description("Breakdown, Debit: store credit tenders. Set together with the Store Credit Credit Account.")]
        public string StoreCreditDebitAccount { get => _storeCreditDebitAccount; set { _storeCreditDebitAccount = value; NotifyPropertyChanged("StoreCreditDebitAccount"); } }

        [DisplayName("Gift Card Credit Account")]
        [Category("Tenders")]
        [Description("Breakdown, Credit: gift card tenders. Set together with the Gift Card Debit Account.")]
        public string GiftCardCreditAccount { get => _giftCardCreditAccount; set { _giftCardCreditAccount = value; NotifyPropertyChanged("GiftCardCreditAccount"); } }

        [DisplayName("Gift Card Debit Account")]
        [Category("Tenders")]
        [Description("Breakdown, Debit: gift card tenders. Set together with the Gift Card Credit Account.")]
        public string GiftCardDebitAccount { get => _giftCardDebitAccount; set { _giftCardDebitAccount = value; NotifyPropertyChanged("GiftCardDebitAccount"); } }

        [DisplayName("AR Charge Credit Account")]
        [Category("Tenders")]
        [Description("Breakdown, Credit: AR charge tenders. Set together with the AR Charge Debit Account.")]
        public string ArChargeCreditAccount { get => _arChargeCreditAccount; set { _arChargeCreditAccount = value; NotifyPropertyChanged("ArChargeCreditAccount"); } }

        [DisplayName("AR Charge Debit Account")]
        [Category("Tenders")]
        [Description("Breakdown, Debit: AR charge tenders. Set together with the AR Charge Credit Account.")]
        public string ArChargeDebitAccount { get => _arChargeDebitAccount; set { _arChargeDebitAccount = value; NotifyPropertyChanged("ArChargeDebitAccount"); } }

        [DisplayName("Custom Tender Credit Account")]
        [Category("Tenders")]
        [Description("Breakdown, Credit: custom tenders. Set together with the Custom Tender Debit Account.")]
        public string CustomTenderCreditAccount { get => _customTenderCreditAccount; set { _customTenderCreditAccount = value; NotifyPropertyChanged("CustomTenderCreditAccount"); } }

        /// <summary>
        /// Last of the breakdown pairs. Like the others, it is copied from the config at
        /// construction and otherwise changes only through its setter.
        /// </summary>
        [DisplayName("Custom Tender Debit Account")]
        [Category("Tenders")]
        [Description("Breakdown, Debit: custom tenders. Set together with the Custom Tender Credit Account.")]
        public string CustomTenderDebitAccount { get => _customTenderDebitAccount; set { _customTenderDebitAccount = value; NotifyPropertyChanged("CustomTenderDebitAccount"); } }
    }
}
