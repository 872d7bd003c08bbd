/*
 * Lets the user map QuickBooks Desktop accounts, items and tax codes onto the shared credential
 * config. The constructor reads four lookup lists from the local database, each starting with a
 * blank entry, and passes them to their Map*Service classes. It then wraps
 * GlobalQB.Instance.QbCredential in a QBCredMappingProperties object and shows it in the property
 * grid. Save copies the grid's selections back onto that config and commits through GlobalPM. The
 * Get buttons pull fresh data from QuickBooks and reload the matching list, and the cell-change
 * handler keeps the lump-sum and per-tender breakdown options exclusive.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraVerticalGrid.Events;
using EntityServices.DTO;
using EntityServices.Services;
using IdeaBlade.Persistence;
using QBDCls;
using QBDCls.QBClass;
using RT2_5.Models;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace RT_QbDesktopLink.Config
{
    public partial class QBMappingForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Object edited in the grid; btnSave_Click reads every mapping from it, so edits reach the
        /// config only through that method.
        /// </summary>
        private QBCredMappingProperties _properties;

        /// <summary>
        /// One shared instance is placed first in the vendor, item and tax code lists, so an empty
        /// Id and Name can be picked to mean no mapping.
        /// </summary>
        private QbFilterType _blankItem;
        private MapAccountItem _blankAccount;
        /// <summary>
        /// Replaced on each LoadAccounts call and also bound through bsAccounts as the data source
        /// of the repoAccounts lookup.
        /// </summary>
        private List<MapAccountItem> _accounts;
        public QBMappingForm()
        {
            // The blank entries must exist before the Load calls, since each list is seeded with
            // them, and all lists are loaded before the properties object is built and shown.
            InitializeComponent();
            _blankItem = new QbFilterType { Id = string.Empty, Name = string.Empty };
            _blankAccount = new MapAccountItem();
            LoadAccounts();
            LoadItems();
            LoadTaxCodes();
            LoadVendors();

            _properties = new QBCredMappingProperties(GlobalQB.Instance.QbCredential);

            propQbMappingConfig.SelectedObject = _properties;

            // Registers repoAccounts as the default editor for string-typed rows, so those rows
            // store the lookup's Id (ValueMember) while showing its Name. RetrieveFields then
            // rebuilds the rows so they pick up this editor.
            propQbMappingConfig.DefaultEditors.Add(typeof(string), repoAccounts);
            propQbMappingConfig.RetrieveFields();

            propertyDescriptionControl1.DefaultDescription = "Select a property in the grid above to see details about it. \r\n" +
                "Mappings are generaly grouped together as Credits and Debits. In order to sync to QuickBooks these Credits and Debits MUST balance out to zero." +
                "Each mapping should say if it is a Credit or Debit and let you know which other mapping needs to be " +
                "set for it to sync properly.";
        }

        /// <summary>
        /// Vendor Id comes from CustomerDId, becoming an empty string when null, and Name comes
        /// from DisplayName.
        /// </summary>
        private void LoadVendors()
        {
            using (var service = new QB_VendorMasterService())
            {
                var items = new List<QbFilterType>();
                items.Add(_blankItem);

                var request = new QB_VendorMasterSearchDTO(0);
                var response = service.SearchBy(GlobalPM.Instance.PersistenceManager, 
                    request, LoggingService.Instance, QueryStrategy.DataSourceThenCache, 
                    GlobalPM.Instance.ExCoreInfo.LoggingLevel);

                // False for both a null and an empty response, leaving only the blank entry in the
                // list.
                if (response?.Count > 0)
                {
                    foreach (var item in response)
                    {
                        items.Add(new QbFilterType
                        {
                            Id = item.CustomerDId?.ToString() ?? string.Empty,
                            Name = item.DisplayName,
                        });
                    }
                }
                MapVendorService.SetTypeList(items);
            }
        }

        /// <summary>
        /// Same pattern as LoadVendors, but Name comes from the tax code's Name.
        /// </summary>
        private void LoadTaxCodes()
        {
            using (var service = new QB_TaxCodeService())
            {
                var items = new List<QbFilterType>();
                items.Add(_blankItem);

                var request = new QB_TaxCodeSearchDTO(0);
                var response = service.SearchBy(GlobalPM.Instance.PersistenceManager, 
                    request, LoggingService.Instance, QueryStrategy.DataSourceThenCache, 
                    GlobalPM.Instance.ExCoreInfo.LoggingLevel);

                if (response?.Count > 0)
                {
                    foreach (var item in response)
                    {
                        items.Add(new QbFilterType
                        {
                            Id = item.CustomerDId?.ToString() ?? string.Empty,
                            Name = item.Name,
                        });
                    }
                }
                MapTaxCodeService.SetTypeList(items);
            }
        }

        /// <summary>
        /// Same pattern as LoadTaxCodes, using the item master.
        /// </summary>
        private void LoadItems()
        {
            using (var service = new QB_ItemMasterService())
            {
                var items = new List<QbFilterType>();
                items.Add(_blankItem);

                var request = new QB_ItemMasterSearchDTO(0);
                var response = service.SearchBy(GlobalPM.Instance.PersistenceManager, 
                    request, LoggingService.Instance, QueryStrategy.DataSourceThenCache, 
                    GlobalPM.Instance.ExCoreInfo.LoggingLevel);

                if (response?.Count > 0)
                {
                    foreach (var item in response)
                    {
                        items.Add(new QbFilterType
                        {
                            Id = item.CustomerDId?.ToString() ?? string.Empty,
                            Name = item.Name,
                        });
                    }
                }
                MapItemService.SetTypeList(items);
            }
        }

        /// <summary>
        /// Unlike the other loaders, Id comes from QuickBookDId, and the type and sub type fill the
        /// extra columns shown in the lookup popup.
        /// </summary>
        private void LoadAccounts()
        {
            using (var service = new QB_AccountMasterService())
            {
                _accounts = new List<MapAccountItem>();
                _accounts.Add(_blankAccount);

                var request = new QB_AccountMasterSearchDTO(0);
                var response = service.SearchBy(GlobalPM.Instance.PersistenceManager,
                    request, LoggingService.Instance, QueryStrategy.DataSourceThenCache, 
                    GlobalPM.Instance.ExCoreInfo.LoggingLevel);

                if (response?.Count > 0)
                {
                    foreach (var item in response)
                    {
                        _accounts.Add(new MapAccountItem
                        {
                            Id = item.QuickBookDId?.ToString() ?? string.Empty,
                            Name = item.Name,
                            AccountType = item.AccountType,
                            AccountSubType = item.AccountSubType
                        });
                    }
                }
                MapAccountService.SetTypeList(_accounts);
                // Rebinding to the new list lets a refresh after Get Accounts show up in the open
                // lookup editors.
                bsAccounts.DataSource = _accounts;
            }
        }

        /// <summary>
        /// Leaves the config untouched, since only btnSave_Click writes to it.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Each config field receives either the Id of a selected item object or the account Id
        /// string directly. Null becomes an empty string, so a cleared mapping such as "[Not Set]"
        /// is stored as empty rather than null.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                QBD_Config config = GlobalQB.Instance.QbCredential;
                config.ItemId = _properties.QbSalesItemId?.Id ?? string.Empty;
                config.ReceivingItemId = _properties.QbReceiveItemId?.Id ?? string.Empty;
                config.DiscountId = _properties.QbDiscountItemId?.Id ?? string.Empty;
                config.TaxId = _properties.QbTaxId?.Id ?? string.Empty;
                config.DepositId = _properties.ArDepositAccount ?? string.Empty;
                config.ARAccountId = _properties.ArAccount ?? string.Empty;
                config.CogsAccountId = _properties.CostOfGoodsAccount ?? string.Empty;
                config.InventoryAssetAccountId = _properties.InventoryAssetAccount ?? string.Empty;
                config.SubTotalAccountId = _properties.SubTotalAccount ?? string.Empty;
                config.TaxCollectedAccountId = _properties.TaxCollectedAccount ?? string.Empty;
                config.MerchandiseSalesAccountId = _properties.TotalSalesDebit ?? string.Empty;
                config.TendersAccountId = _properties.TendersAccount ?? string.Empty;
                config.TendersCounterAccountId = _properties.TendersDebitAccount ?? string.Empty;
                config.CashCreditAccountId = _properties.CashCreditAccount ?? string.Empty;
                config.CashDebitAccountId = _properties.CashDebitAccount ?? string.Empty;
                config.EpsCreditAccountId = _properties.EpsCreditAccount ?? string.Empty;
                config.EpsDebitAccountId = _properties.EpsDebitAccount ?? string.Empty;
                config.CheckCreditAccountId = _properties.CheckCreditAccount ?? string.Empty;
                config.CheckDebitAccountId = _properties.CheckDebitAccount ?? string.Empty;
                config.StoreCreditCreditAccountId = _properties.StoreCreditCreditAccount ?? string.Empty;
                config.StoreCreditDebitAccountId = _properties.StoreCreditDebitAccount ?? string.Empty;
                config.GiftCardCreditAccountId = _properties.GiftCardCreditAccount ?? string.Empty;
                config.GiftCardDebitAccountId = _properties.GiftCardDebitAccount ?? string.Empty;
                config.ArChargeCreditAccountId = _properties.ArChargeCreditAccount ?? string.Empty;
                config.ArChargeDebitAccountId = _properties.ArChargeDebitAccount ?? string.Empty;
                config.CustomTenderCreditAccountId = _properties.CustomTenderCreditAccount ?? string.Empty;
                config.CustomTenderDebitAccountId = _properties.CustomTenderDebitAccount ?? string.Empty;

                // The dialog closes with OK only when the response is non-null and Ok; otherwise
                // the form stays open so the user can retry.
                var response = GlobalPM.Instance.SaveChanges(3);
                if (response?.Ok ?? false)
                {
                    this.DialogResult = DialogResult.OK;
                }
                else
                {
                    DevExpress.XtraEditors.XtraMessageBox.Show("Error during save.", 
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error
                    );
                    return;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and shown with the same message as a failed save, and the
                // form stays open.
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                DevExpress.XtraEditors.XtraMessageBox.Show("Error during save.",
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error
                );
            }
        }

        /// <summary>
        /// Keeps the two tender modes exclusive, acting only when a flag is switched on; switching
        /// one off changes nothing.
        /// </summary>
        private void propQbMappingConfig_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            object newValue = e.Value;
            string propertyName = e.Row.Properties.FieldName;

            if (propertyName == "TendersSendLumpSum")
            {
                // Example: ticking TendersSendLumpSum clears all fourteen per-tender credit and
                // debit accounts (cash, EPS, check, store credit, gift card, AR charge, custom
                // tender) and turns breakdown off.
                if (newValue is bool isLumpSum && isLumpSum)
                {
                    _properties.CashCreditAccount = String.Empty;
                    _properties.CashDebitAccount = String.Empty;
                    _properties.EpsCreditAccount = String.Empty;
                    _properties.EpsDebitAccount = String.Empty;
                    _properties.CheckCreditAccount = String.Empty;
                    _properties.CheckDebitAccount = String.Empty;
                    _properties.StoreCreditCreditAccount = String.Empty;
                    _properties.StoreCreditDebitAccount = String.Empty;
                    _properties.GiftCardCreditAccount = String.Empty;
                    _properties.GiftCardDebitAccount = String.Empty;
                    _properties.ArChargeCreditAccount = String.Empty;
                    _properties.ArChargeDebitAccount = String.Empty;
                    _properties.CustomTenderCreditAccount = String.Empty;
                    _properties.CustomTenderDebitAccount = String.Empty;
                    _properties.TendersSendBreakdown = false;
                }
            }
            if (propertyName == "TendersSendBreakdown")
            {
                // The reverse case: ticking TendersSendBreakdown clears the two lump-sum tender
                // accounts and turns lump sum off.
                if (newValue is bool isBreakdown && isBreakdown)
                {
                    _properties.TendersAccount = String.Empty;
                    _properties.TendersDebitAccount = String.Empty;
                    _properties.TendersSendLumpSum = false;
                }
            }
        }

        /// <summary>
        /// Stores the QuickBooks call's return message in HelpClass.retMessage, then reloads
        /// accounts from the database. If the call throws, the reload is skipped and the error is
        /// only logged, with nothing shown to the user.
        /// </summary>
        private void btnGetAccounts_Click(object sender, EventArgs e)
        {
            try
            {
                HelpClass.retMessage = QBDAccount.Get_QBAccounts(new NameValueCollection());
                LoadAccounts();
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        private void btnGetItems_Click(object sender, EventArgs e)
        {
            try
            {
                // Same flow as btnGetAccounts_Click for items; the retrieval result is not kept.
                QBDAllItems_Retrieve.RetrieveAllItems(new NameValueCollection());
                LoadItems();
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        private void btnGetTaxCodes_Click(object sender, EventArgs e)
        {
            try
            {
                // Same flow for sales tax codes, followed by a reload of the tax code list.
                QBDSalesTaxCode.Get_QBSalesTaxCode(new NameValueCollection());
                LoadTaxCodes();
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        /// <summary>
        /// The lookup's Delete button, added in the designer, clears the value. The grid then shows
        /// the "[Not Set]" null text, and saving stores an empty string.
        /// </summary>
        private void repoAccounts_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            var editor = (LookUpEdit)sender;
            if (e.Button.Kind == ButtonPredefines.Delete)
            {
                editor.EditValue = null;
            }

        }
    }
}
