/*
 * Builds the configuration screen for the desktop accounting link and ties almost every editor on
 * it to a single QBD_Config instance loaded at start-up. The constructor runs in a fixed order:
 * designer controls first, then the stored configuration, then the year list, the bindings and the
 * lookup lists, and finally the tender checkbox defaults. Item, tax code, deposit account and
 * vendor lists are created empty and filled by their Load calls before the lookups that show them
 * are bound. Editing a bound control changes fields of _qbConfig rather than a separate copy, so
 * other members that save the configuration work from that shared object.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Windows.Forms;
using RT_QbDesktopLink.QBDesktopClasses.BOL;
using RT_QbDesktopLink.QBDesktopClasses.BAL;
using System.Linq.Expressions;
using RT2_5.Models;
using RT_CoreUi.Utilities;
using EntityServices.ViewModels;

namespace RT_QbDesktopLink.QBDesktopClasses
{
    /// <summary>
    /// Configure the QB integration
    /// </summary>
    public partial class QBD_ConfigForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// The configuration object that every bound control reads from. LoadQBDConfig sets it, and
        /// the constructor may rewrite its Year before binding.
        /// </summary>
        private QBD_Config _qbConfig;
        /// <summary>
        /// Year choices for lookupYear, served through bsYears. Each entry pairs a year label with
        /// an IdString.
        /// </summary>
        private List<GeneralLookupViewModel> _years;
        //QB_ItemMaster
        private List<QB_ItemMasterViewModel> _salesItemList;
        /// <summary>
        /// Like _salesItemList above, this list and the discount list below are created empty in
        /// the constructor before LoadItemVMs runs.
        /// </summary>
        private List<QB_ItemMasterViewModel> _receivingItemList;
        private List<QB_ItemMasterViewModel> _discountItemList;
        //QB_AccountMaster
        private List<QB_AccountMasterViewModel> _depositAccountList;
        /// <summary>
        /// Created empty in the constructor together with _depositAccountList, before
        /// LoadDepositAccountVMs is called.
        /// </summary>
        private List<QB_AccountMasterViewModel> _accountListFull;
        private List<QB_TaxCodeViewModel> _taxCodeList;
        /// <summary>
        /// Created empty in the constructor and passed to LoadVendorVMs. The tax vendor lookup
        /// picks its value from this data.
        /// </summary>
        private List<QB_VendorMasterViewModel> _vendorList;

        private DevExpress.Utils.Layout.StackPanel stackPanel1;
        private RT_CoreUi.Controls.SimpleButton_Danger btnClose;
        private DevExpress.XtraEditors.GroupControl groupConnection;
        private DevExpress.XtraEditors.LookUpEdit lookupYear;
        /// <summary>
        /// Its DataSource is set to _years in the constructor, which is how lookupYear gets its
        /// entries.
        /// </summary>
        private System.Windows.Forms.BindingSource bsYears;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private RT_CoreUi.Controls.SimpleButton_Success btnSave;
        private DevExpress.XtraEditors.TextEdit txtVersion;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.TextEdit txtQBPath;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.LabelControl lblMessage;
        private DevExpress.XtraEditors.SimpleButton btnGetAccess;
        private DevExpress.XtraEditors.SimpleButton btnGetAccounts;
        private DevExpress.XtraEditors.SimpleButton btnGetCustomers;
        private DevExpress.XtraEditors.SimpleButton btnGetVendors;
        private DevExpress.XtraEditors.SimpleButton btnGetClasses;
        private DevExpress.XtraEditors.SimpleButton btnGetItems;
        private DevExpress.XtraEditors.SimpleButton btnGetTaxCodes;
        private DevExpress.XtraEditors.SimpleButton btnGetUnpaidInvoices;
        private DevExpress.XtraEditors.GroupControl groupControl1;
        private DevExpress.Utils.Layout.TablePanel tablePanel1;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraEditors.LabelControl labelControl5;
        private DevExpress.XtraEditors.LabelControl labelControl6;
        private DevExpress.XtraEditors.LabelControl labelControl7;
        private DevExpress.XtraEditors.LabelControl labelControl8;
        private DevExpress.XtraEditors.LabelControl labelControl9;
        private DevExpress.XtraEditors.LabelControl labelControl13;
        private DevExpress.XtraEditors.LabelControl labelControl12;
        private DevExpress.XtraEditors.LabelControl labelControl11;
        private DevExpress.XtraEditors.LabelControl labelControl10;
        private DevExpress.XtraEditors.LookUpEdit lookupSalesItem;
        private System.Windows.Forms.BindingSource bsSalesItemList;
        private System.Windows.Forms.BindingSource bsReceivingItemList;
        private System.Windows.Forms.BindingSource bsDiscountItemList;
        private System.Windows.Forms.BindingSource bsTaxCodeList;
        private DevExpress.XtraEditors.LookUpEdit lookupArDeposit;
        private System.Windows.Forms.BindingSource bsDepositAccountList;
        private DevExpress.XtraEditors.LookUpEdit lookupTaxCode;
        private DevExpress.XtraEditors.LookUpEdit lookupDiscountItem;
        private DevExpress.XtraEditors.LookUpEdit lookupReceivingItem;
        private System.Windows.Forms.BindingSource bsAccountList;
        private DevExpress.XtraEditors.LookUpEdit lookupMerchSales;
        private DevExpress.XtraEditors.LookUpEdit lookupTaxCollected;
        private DevExpress.XtraEditors.LookUpEdit lookupSubTotal;
        private DevExpress.XtraEditors.LookUpEdit lookupInvAsset;
        private DevExpress.XtraEditors.LookUpEdit lookupCOGSAccount;
        private DevExpress.XtraEditors.LabelControl labelControl14;
        private DevExpress.XtraEditors.LabelControl labelControl15;
        private DevExpress.XtraEditors.LookUpEdit lookupTenderCounterAccount;
        private DevExpress.XtraEditors.LookUpEdit lookupTenderAccount;
        private DevExpress.XtraEditors.GroupControl groupControl2;
        private DevExpress.Utils.Layout.TablePanel tablePanel2;
        private DevExpress.XtraEditors.LookUpEdit lookupCashDebitAccount;
        private DevExpress.XtraEditors.LookUpEdit lookupCashCreditAccount;
        private DevExpress.XtraEditors.LabelControl labelControl17;
        private DevExpress.XtraEditors.LabelControl labelControl16;
        private DevExpress.XtraEditors.CheckEdit chkTenderBreakdown;
        private DevExpress.XtraEditors.CheckEdit chkTenderTotal;
        private DevExpress.XtraEditors.LookUpEdit lookupEpsDebitAccount;
        private DevExpress.XtraEditors.LabelControl labelControl19;
        private DevExpress.XtraEditors.LookUpEdit lookupEpsCreditAccount;
        private DevExpress.XtraEditors.LabelControl labelControl18;
        private DevExpress.XtraEditors.LookUpEdit lookupCheckDebitAccount;
        private DevExpress.XtraEditors.LabelControl labelControl21;
        private DevExpress.XtraEditors.LookUpEdit lookupCheckCreditAccount;
        private DevExpress.XtraEditors.LabelControl labelControl20;
        private DevExpress.XtraEditors.LookUpEdit lookupStoreCreditDebitAccount;
        private DevExpress.XtraEditors.LookUpEdit lookupStoreCreditCreditAccount;
        private DevExpress.XtraEditors.LabelControl labelControl23;
        private DevExpress.XtraEditors.LabelControl labelControl22;
        private DevExpress.XtraEditors.LookUpEdit lookupGiftCardDebitAccount;
        private DevExpress.XtraEditors.LookUpEdit lookupGiftCardCreditAccount;
        private DevExpress.XtraEditors.LabelControl labelControl29;
        private DevExpress.XtraEditors.LabelControl labelControl28;
        private DevExpress.XtraEditors.LabelControl labelControl27;
        private DevExpress.XtraEditors.LabelControl labelControl26;
        private DevExpress.XtraEditors.LabelControl labelControl25;
        private DevExpress.XtraEditors.LabelControl labelControl24;
        private DevExpress.XtraEditors.LookUpEdit lookupCustomTenderDebitAccount;
        private DevExpress.XtraEditors.LookUpEdit lookupCustomTenderCreditAccount;
        private DevExpress.XtraEditors.LookUpEdit lookupArChargeDebitAccount;
        private DevExpress.XtraEditors.LookUpEdit lookupArChargeCreditAccount;
        private DevExpress.XtraEditors.GroupControl groupControl3;
        private DevExpress.XtraEditors.CheckEdit chkBillPushInvoiceAsRefNum;
        private DevExpress.XtraEditors.SimpleButton btnGetPayments;
        private DevExpress.XtraEditors.SimpleButton btnMatchCustomers;
        private DevExpress.XtraEditors.SimpleButton btnGetBillPayments;
        private DevExpress.XtraEditors.CheckEdit chkSyncFinanceCharges;
        private DevExpress.XtraEditors.CheckEdit chkSyncPayments;
        private DevExpress.XtraEditors.LookUpEdit lookupArAccountId;
        private DevExpress.XtraEditors.LabelControl labelControl30;
        private DevExpress.XtraTab.XtraTabControl xtraTabControl1;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage1;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage2;
        private DevExpress.XtraEditors.LookUpEdit lookupTaxVendorId;
        private DevExpress.XtraEditors.LabelControl labelControl31;
        private System.Windows.Forms.BindingSource bsVendorList;

        /// <summary>
        /// Business object and business-logic helper for the configuration, created once per form
        /// instance.
        /// </summary>
        BOLQBConfig objBOLConfig = new BOLQBConfig();
        BALQBConfig objBALConfig = new BALQBConfig();
        /// <summary>
        /// Two name/value collections that start empty. The constructor does not touch them.
        /// </summary>
        NameValueCollection retDates = new NameValueCollection();
        NameValueCollection retData = new NameValueCollection();

        /// <summary>
        /// Starts as an empty builder. Nothing in the constructor writes to it.
        /// </summary>
        StringBuilder ItemInfo = new StringBuilder();

        /// <summary>
        /// Starts false. The constructor does not change it.
        /// </summary>
        private bool _loadDone = false;
        private System.ComponentModel.IContainer components = null;

        public QBD_ConfigForm()
        {

            // InitializeComponent creates every control and binding source used below, so it must
            // run first. LoadQBDConfig, called next, must run before the year check, because that
            // check reads _qbConfig.Year and every later binding uses _qbConfig as its source.
            InitializeComponent();
            // load data variables
            LoadQBDConfig();


            // The list is built after the configuration is loaded but before the year lookup is
            // bound, so the lookup has its entries by the time its value is set. Several years
            // share the same IdString; for example, 2019, 2020 and 2021 all carry "13.0".
            _years = new List<GeneralLookupViewModel>();
            _years.Add(new GeneralLookupViewModel(0, "2019", false) { IdString = "13.0" });
            _years.Add(new GeneralLookupViewModel(1, "2020", false) { IdString = "13.0" });
            _years.Add(new GeneralLookupViewModel(2, "2021", false) { IdString = "13.0" });
            _years.Add(new GeneralLookupViewModel(3, "2022", false) { IdString = "15.0" });
            _years.Add(new GeneralLookupViewModel(4, "2023", false) { IdString = "15.0" });
            _years.Add(new GeneralLookupViewModel(4, "2024", false) { IdString = "16.0" });
            bsYears.DataSource = _years;

            // No entry in _years has the text "2022+". A stored value of "2022+" is therefore
            // rewritten to "2023" before the binding reads it. Any other stored value, such as
            // "2021", passes through unchanged.
            if(_qbConfig.Year.Equals("2022+"))
            {
                _qbConfig.Year = "2023";
            }

            // This binding comes after the remap above, so the editor shows the rewritten year and
            // not "2022+". The lambda picks which _qbConfig property the EditValue is tied to.
            lookupYear.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.Year));

            // The version text is bound to its own _qbConfig field. The constructor does not copy
            // the selected year's IdString into it.
            txtVersion.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("Text", _qbConfig, c => c.Version));

            // Clears any text selection the year editor may hold after binding has filled it.
            lookupYear.DeselectAll();

            // QBD path
            txtQBPath.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("Text", _qbConfig, c => c.Path));

            // QBD data properties
            _salesItemList = new List<QB_ItemMasterViewModel>();
            // All seven lists are created empty here, before the four Load calls that follow, so
            // those calls have instances to work with.
            _receivingItemList = new List<QB_ItemMasterViewModel>();
            _discountItemList = new List<QB_ItemMasterViewModel>();
            _taxCodeList = new List<QB_TaxCodeViewModel>();
            _depositAccountList = new List<QB_AccountMasterViewModel>();
            _accountListFull = new List<QB_AccountMasterViewModel>();
            _vendorList = new List<QB_VendorMasterViewModel>();
            // These four calls come after the lists exist and before the lookups are bound, so
            // each lookup has data when its bound value is applied. LoadItemVMs fills the three
            // item lists.
            LoadItemVMs();
            LoadTaxCodeVMs();
            LoadDepositAccountVMs();
            LoadVendorVMs();

            // Fractions of the screen passed to GetPopupFormScreenSize for every lookup below: .5
            // for the minimum popup width and .2 for the minimum height.
            decimal minWidthScreenPercent = .5M;
            decimal minHeightScreenPercent = .2M;
           


            //task # 67440522
            chkBillPushInvoiceAsRefNum.Checked = Properties.Settings.Default.Bill_PushInvoiceAsRefNum;

            // Unlike the pay-bills checkbox set just above, which takes a one-time value from
            // application settings, these two checkboxes are bound to bool fields of _qbConfig.
            chkSyncPayments.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, bool>("Checked", _qbConfig, c => c.SyncPayments));
            chkSyncFinanceCharges.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, bool>("Checked", _qbConfig, c => c.SyncFinanceCharges));



            // ARPro Config Binding
            lookupSalesItem.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.ItemId));
            // Each lookup binds its EditValue to one id field of _qbConfig and gets the same
            // minimum popup size. The helper is called again for every lookup with the same two
            // fractions, so all of them share one minimum size.
            lookupSalesItem.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            lookupReceivingItem.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.ReceivingItemId));
            lookupReceivingItem.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            lookupDiscountItem.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.DiscountId));
            lookupDiscountItem.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            // The tax code lookup stores its selection in _qbConfig.TaxId, paired with the list
            // that LoadTaxCodeVMs builds.
            lookupTaxCode.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.TaxId));
            lookupTaxCode.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            // The tax vendor selection goes to _qbConfig.TaxVendorId. Its choices come from the
            // vendor data loaded by LoadVendorVMs.
            lookupTaxVendorId.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.TaxVendorId));
            lookupTaxVendorId.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            // The deposit and receivables lookups that follow bind to DepositId and ARAccountId.
            // Their choices come from the account data loaded earlier.
            lookupArDeposit.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.DepositId));
            lookupArDeposit.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            lookupArAccountId.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.ARAccountId));
            lookupArAccountId.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            // The cost of goods, inventory asset, subtotal, tax collected and merchandise sales
            // lookups each bind to a separate account id field of _qbConfig.
            lookupCOGSAccount.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.CogsAccountId));
            lookupCOGSAccount.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            lookupInvAsset.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.InventoryAssetAccountId));
            lookupInvAsset.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            lookupSubTotal.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.SubTotalAccountId));
            lookupSubTotal.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            lookupTaxCollected.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.TaxCollectedAccountId));
            lookupTaxCollected.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            lookupMerchSales.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.MerchandiseSalesAccountId));
            lookupMerchSales.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            //task# 66812955 [Query Books] Add tender configuration
            lookupTenderAccount.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.TendersAccountId));
            lookupTenderAccount.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            lookupTenderCounterAccount.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.TendersCounterAccountId));
            lookupTenderCounterAccount.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            // From here on, the tender accounts come in credit/debit pairs for cash, EPS, check,
            // store credit, gift card, AR charge and custom tender. Each half of a pair binds to
            // its own field.
            lookupCashCreditAccount.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.CashCreditAccountId));
            lookupCashCreditAccount.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            lookupCashDebitAccount.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.CashDebitAccountId));
            lookupCashDebitAccount.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            lookupEpsCreditAccount.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.EpsCreditAccountId));
            lookupEpsCreditAccount.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            lookupEpsDebitAccount.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.EpsDebitAccountId));
            lookupEpsDebitAccount.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            lookupCheckCreditAccount.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.CheckCreditAccountId));
            lookupCheckCreditAccount.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            lookupCheckDebitAccount.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.CheckDebitAccountId));
            lookupCheckDebitAccount.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            lookupStoreCreditCreditAccount.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.StoreCreditCreditAccountId));
            lookupStoreCreditCreditAccount.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            lookupStoreCreditDebitAccount.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.StoreCreditDebitAccountId));
            lookupStoreCreditDebitAccount.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            lookupGiftCardCreditAccount.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.GiftCardCreditAccountId));
            lookupGiftCardCreditAccount.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            lookupGiftCardDebitAccount.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.GiftCardDebitAccountId));
            lookupGiftCardDebitAccount.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            lookupArChargeCreditAccount.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.ArChargeCreditAccountId));
            lookupArChargeCreditAccount.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            lookupArChargeDebitAccount.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.ArChargeDebitAccountId));
            lookupArChargeDebitAccount.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            lookupCustomTenderCreditAccount.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.CustomTenderCreditAccountId));
            lookupCustomTenderCreditAccount.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            lookupCustomTenderDebitAccount.DataBindings.Add(EntityTools.NewDataBinding<QBD_Config, string>("EditValue", _qbConfig, c => c.CustomTenderDebitAccountId));
            lookupCustomTenderDebitAccount.Properties.PopupFormMinSize = PopupFormUtilities.GetPopupFormScreenSize(minWidthScreenPercent, minHeightScreenPercent);

            //task# 66812955 [Query Books] Add tender configuration
            
            if (_qbConfig.TendersAccountId != null)
            {
                // The tender mode is chosen from the loaded ids, and TendersAccountId wins. For
                // example, with TendersAccountId set and CashCreditAccountId also set, the total
                // checkbox is checked.
                chkTenderTotal.Checked = true;
            }
            else if (_qbConfig.CashCreditAccountId != null)
            {
                // Reached only when TendersAccountId is null and CashCreditAccountId is not. For
                // example, with TendersAccountId null and CashCreditAccountId set to "A1", the
                // breakdown checkbox is checked.
                chkTenderBreakdown.Checked = true;
            }
            else
            {
                // With both ids null, the total checkbox is checked by default. None of the three
                // branches unchecks the other checkbox.
                chkTenderTotal.Checked = true;
            }

            // Set at the end of construction, so the button is shown whatever visibility the
            // designer gave it.
            btnGetBillPayments.Visible = true;
        }
    }
}
