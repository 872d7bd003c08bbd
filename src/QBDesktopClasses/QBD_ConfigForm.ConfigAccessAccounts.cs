/*
 * Backs the QuickBooks Desktop configuration form: loading its single config record, filling its
 * lookup lists and handling its buttons. LoadQBDConfig finds or creates the company's QBD_Config
 * in _qbConfig, which holds the company file path, version and year. The Get Access button fills
 * those values from a live QuickBooks session, saves the record, then reloads it and rebuilds the
 * item, tax code and account lists. Each Load...VMs method clears a field list, fills it with view
 * models from a search scoped by company code, binds it to a binding source, and logs any
 * exception instead of rethrowing it. The Get Accounts button pulls the chart of accounts from
 * QuickBooks, inserts new accounts and updates existing ones matched by QuickBooks id, then
 * rebuilds the account lists. Both QuickBooks handlers close the QuickBooks connection on every
 * exit path, including errors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using RT_QbDesktopLink.QBDesktopClasses.BAL;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using IdeaBlade.Persistence;
using IdeaBlade.Util;
using EntityServices.DTO;
using EntityServices.Services;
using EntityServices.ViewModels;
using RT2_5.Models;

namespace RT_QbDesktopLink.QBDesktopClasses
{
    public partial class QBD_ConfigForm : XtraForm
    {
        /// <summary>
        /// Puts the company's stored config in _qbConfig, or makes a new one when none is found.
        /// When the search returns nothing, _qbConfig keeps its earlier value; a new entity is
        /// created only if that value is null or a null entity.
        /// </summary>
        private void LoadQBDConfig()
        {
            using (QBD_ConfigService theService = new QBD_ConfigService())
            {
                GlobalPM.Instance.CheckIsConnected();

                QBD_ConfigSearchDTO theDto = new QBD_ConfigSearchDTO(GlobalPM.Instance.CompanyCode);

                var theList = theService.SearchBy(GlobalPM.Instance.PersistenceManager, theDto, EntityServices.Services.LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), Properties.Settings.Default.LoggingLevel);
                // If several configs match the company code, only the first one returned is used.
                if (theList != null && theList.Count > 0)
                {
                    _qbConfig = theList.FirstOrDefault();
                }
            }

            if (_qbConfig == null || _qbConfig.IsNullEntity)
            {
                // The new config is created through the persistence manager but is not saved here;
                // it is saved by btnSave_Click or btnGetAccess_Click.
                _qbConfig = QBD_Config.Create(GlobalPM.Instance.PersistenceManager, GlobalPM.Instance.CompanyCode, EntityServices.Services.LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
                // A new record starts with all five of its sync and payment times set to the
                // current moment.
                _qbConfig.LastSyncArTime = DateTime.Now;
                _qbConfig.LastSyncBillTime = DateTime.Now;
                _qbConfig.LastSyncInvoiceTime = DateTime.Now;
                _qbConfig.LastPaymentTime = DateTime.Now;
                _qbConfig.LastBillPaymentTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Rebuilds the sales, receiving and discount item lists from the company's item master.
        /// Each kept item gets its own view model in each of the three lists, so the three binding
        /// sources never share an instance.
        /// </summary>
        private void LoadItemVMs()
        {
            try
            {
                _salesItemList.Clear();
                _receivingItemList.Clear();
                _discountItemList.Clear();

                using (QB_ItemMasterService theService = new QB_ItemMasterService())
                {
                    GlobalPM.Instance.CheckIsConnected();

                    QB_ItemMasterSearchDTO theDto = new QB_ItemMasterSearchDTO(GlobalPM.Instance.CompanyCode);

                    var theList = theService.SearchBy(GlobalPM.Instance.PersistenceManager, theDto, EntityServices.Services.LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), Properties.Settings.Default.LoggingLevel);
                    foreach (QB_ItemMaster theEnt in theList)
                    {
                        // Sales tax items are left out here and go to the tax code list in
                        // LoadTaxCodeVMs instead, so each item appears in only one kind of lookup.
                        if(!theEnt.ItemType.Equals("SalesTaxItem"))
                        {
                            _salesItemList.Add(new QB_ItemMasterViewModel(theEnt));
                            _receivingItemList.Add(new QB_ItemMasterViewModel(theEnt));
                            _discountItemList.Add(new QB_ItemMasterViewModel(theEnt));
                        }
                        
                    }
                }

                // The binding sources are reassigned only after the loop finishes. If an exception
                // occurs first, the lists stay cleared or partly filled and the assignment is
                // skipped.
                bsSalesItemList.DataSource = _salesItemList;
                bsReceivingItemList.DataSource = _receivingItemList;
                bsDiscountItemList.DataSource = _discountItemList;

           
            }
            catch (Exception ex)
            {
                EntityServices.Services.LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }
        /// <summary>
        /// Rebuilds the vendor lookup list from the company's vendor master, using the same clear,
        /// fill and bind steps as the other loaders.
        /// </summary>
        private void LoadVendorVMs()
        {
            try
            {
                _vendorList.Clear();
               

                using (QB_VendorMasterService theService = new QB_VendorMasterService())
                {
                    QB_VendorMasterSearchDTO theDto = new QB_VendorMasterSearchDTO(GlobalPM.Instance.CompanyCode);
                    // Inactive vendors are excluded by the search, so they cannot be chosen in the
                    // vendor lookup.
                    theDto.ExcludeInactive = true;

                    var theList = theService.SearchBy(GlobalPM.Instance.PersistenceManager, theDto, EntityServices.Services.LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), Properties.Settings.Default.LoggingLevel);
                    foreach (QB_VendorMaster theEnt in theList)
                    {
                        
                            _vendorList.Add(new QB_VendorMasterViewModel(theEnt));

                       

                    }
                }

                bsVendorList.DataSource = _vendorList;



            }
            catch (Exception ex)
            {
                EntityServices.Services.LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }
        /// <summary>
        /// Builds a single tax code list from two searches: the company's QuickBooks tax codes,
        /// followed by its items of type SalesTaxItem. Both kinds are wrapped as
        /// QB_TaxCodeViewModel, so the lookup offers them together, with tax codes first.
        /// </summary>
        private void LoadTaxCodeVMs()
        {
            try
            {
                _taxCodeList.Clear();

                using (QB_TaxCodeService theService = new QB_TaxCodeService())
                {
                    GlobalPM.Instance.CheckIsConnected();

                    QB_TaxCodeSearchDTO theDto = new QB_TaxCodeSearchDTO(GlobalPM.Instance.CompanyCode);

                    var theList = theService.SearchBy(GlobalPM.Instance.PersistenceManager, theDto, EntityServices.Services.LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), Properties.Settings.Default.LoggingLevel);
                    foreach (QB_TaxCode theEnt in theList)
                    {
                        _taxCodeList.Add(new QB_TaxCodeViewModel(theEnt));
                    }
                }

                using (QB_ItemMasterService theService = new QB_ItemMasterService())
                {
                    GlobalPM.Instance.CheckIsConnected();

                    QB_ItemMasterSearchDTO theDto = new QB_ItemMasterSearchDTO(GlobalPM.Instance.CompanyCode);

                    // Only sales tax items are returned here, the same items that LoadItemVMs
                    // leaves out of its lists.
                    theDto.ItemType = "SalesTaxItem";

                    var theList = theService.SearchBy(GlobalPM.Instance.PersistenceManager, theDto, EntityServices.Services.LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), Properties.Settings.Default.LoggingLevel);
                    foreach (QB_ItemMaster theEnt in theList)
                    {
                        _taxCodeList.Add(new QB_TaxCodeViewModel(theEnt));
                    }
                }

                bsTaxCodeList.DataSource = _taxCodeList;
            }
            catch (Exception ex)
            {
                EntityServices.Services.LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }
        /// <summary>
        /// Rebuilds two account lists from one search. The deposit list holds bank, other current
        /// asset and receivable accounts. The full list holds every account except receivables.
        /// </summary>
        private void LoadDepositAccountVMs()
        {
            // _loadDone stays false while the lists are rebuilt. It is set back to true at the end
            // even after a failure, because the catch below does not rethrow.
            _loadDone = false;
            try
            {
                _depositAccountList.Clear();
                _accountListFull.Clear();

                // Each list gets an extra first entry: the deposit list's has Id 0, and the full
                // list's is default-constructed. The lookups therefore offer one choice that is
                // not a real account.
                _depositAccountList.Add(new QB_AccountMasterViewModel() { Id = 0, QuickBookDId = "" });
                _accountListFull.Add(new QB_AccountMasterViewModel());

                using (QB_AccountMasterService theService = new QB_AccountMasterService())
                {
                    GlobalPM.Instance.CheckIsConnected();

                    QB_AccountMasterSearchDTO theDto = new QB_AccountMasterSearchDTO(GlobalPM.Instance.CompanyCode);

                    var theList = theService.SearchBy(GlobalPM.Instance.PersistenceManager, theDto, EntityServices.Services.LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), Properties.Settings.Default.LoggingLevel);
                    foreach (QB_AccountMaster theEnt in theList)
                    {
                        // Both receivable spellings are checked, because either spelling can
                        // appear in stored account types. For example, a Bank account passes this
                        // test and the next one, so it appears in both lists.
                        if (theEnt.AccountType.Equals("Bank") || theEnt.AccountType.Equals("Other Current Asset") || theEnt.AccountType.Equals("Accounts Receivable") || theEnt.AccountType.Equals("AccountsReceivable"))
                        {
                            _depositAccountList.Add(new QB_AccountMasterViewModel(theEnt));
                        }
                        // A receivable account goes only to the deposit list, and an expense
                        // account goes only to the full list.
                        if (!theEnt.AccountType.Equals("Accounts Receivable") && !theEnt.AccountType.Equals("AccountsReceivable"))
                        {
                            _accountListFull.Add(new QB_AccountMasterViewModel(theEnt));
                        }
                    }
                }

                bsDepositAccountList.DataSource = _depositAccountList;
                bsAccountList.DataSource = _accountListFull;
            }
            catch (Exception ex)
            {
                EntityServices.Services.LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
            _loadDone = true;
        }

        /// <summary>
        /// Setting DialogResult on a modal form closes it. Cancel tells the caller that nothing was
        /// confirmed.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Saves _qbConfig by itself and reports the outcome with a message box and the dialog
        /// result.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                EntityList<Entity> theList = new EntityList<Entity>();

                theList.Add(_qbConfig);

                // The path, version and year are logged before the save, so the values that were
                // sent remain in the log whatever the outcome.
                string message = "Saving QBD Config:"
                    + Environment.NewLine + "Path: " + _qbConfig.Path
                    + Environment.NewLine + "Version: " + _qbConfig.Version
                    + Environment.NewLine + "Year: " + _qbConfig.Year;
                EntityServices.Services.LoggingService.Instance.LogWarning(message, Properties.Settings.Default.LoggingLevel);

                var saveResult = GlobalPM.Instance.SaveEntitesSafely(theList, EntityServices.Services.LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
                // The null-conditional chain makes a null result or a null SaveResult count as a
                // failure, the same as Ok being false.
                if (saveResult?.SaveResult?.Ok == true)
                {
                    EntityServices.Services.LoggingService.Instance.LogWarning("Save Successful", Properties.Settings.Default.LoggingLevel);
                    XtraMessageBox.Show("Save Successful");
                    // OK closes the modal form, and the caller learns that the config was stored.
                    this.DialogResult = DialogResult.OK;
                }
                else
                {
                    // The exception text is logged when there is one. The user sees the same "Save
                    // Failed" message either way.
                    if (saveResult?.SaveResult?.Exception != null)
                    {
                        EntityServices.Services.LoggingService.Instance.LogWarning("Save Failed. Exception: " + saveResult.SaveResult.Exception.Message, Properties.Settings.Default.LoggingLevel);
                    }
                    else
                    {
                        EntityServices.Services.LoggingService.Instance.LogWarning("Save Failed", Properties.Settings.Default.LoggingLevel);
                    }
                    XtraMessageBox.Show("Save Failed");
                    this.DialogResult = DialogResult.Cancel;
                }
            }
            catch (Exception ex)
            {
                // If an exception is thrown, DialogResult is not set, so the form stays open after
                // the error is logged.
                EntityServices.Services.LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        /// <summary>
        /// Keeps the version in step with the chosen year. The new value's text is matched against
        /// the Display of each _years entry, and that entry's IdString becomes the version in both
        /// the text box and _qbConfig. If nothing matches, the version is left unchanged.
        /// </summary>
        private void lookupYear_EditValueChanging(object sender, ChangingEventArgs e)
        {
            string yearText = e.NewValue.ToString();

            GeneralLookupViewModel year = _years.FirstOrDefault(f => f.Display.Equals(yearText));
            if (year != null)
            {
                txtVersion.Text = year.IdString;
                _qbConfig.Version = year.IdString;
            }
        }

        /// <summary>
        /// Shows a status text whose colour follows the mode: green for Done, red for Error.
        /// </summary>
        private void SetMessage(string message, QBDMessageModeEnum mode)
        {
            lblMessage.Text = message;
            switch (mode)
            {
                case QBDMessageModeEnum.Done:
                    lblMessage.ForeColor = Color.Green;
                    break;
                case QBDMessageModeEnum.Error:
                    lblMessage.ForeColor = Color.Red;
                    break;
                // Any other mode uses labelControl1's colour, so a neutral message looks like
                // ordinary label text.
                default:
                    lblMessage.ForeColor = labelControl1.ForeColor;
                    break;
            }
        }
        /// <summary>
        /// Returns false when no year has been picked, then shows an error and moves the focus to
        /// the year lookup. Any exception during the check is traced and also counts as invalid.
        /// </summary>
        private bool CheckValidation()
        {
            bool isValid = true;

            try
            {
                // The lookup shows its NullText while nothing is selected, so a text equal to
                // NullText means no year was chosen.
                if (lookupYear.Text.Equals(this.lookupYear.Properties.NullText))
                {
                    isValid = false;
                    SetMessage("Please Select Year", QBDMessageModeEnum.Error);
                    lookupYear.Focus();
                }
            }
            catch (Exception ex)
            {
                TraceFns.WriteLineIf(true, ex.Message);
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// Connects to QuickBooks, reads the company file's path and version, saves them with the
        /// chosen year, and then reloads the config and every lookup list except vendors.
        /// Validation happens first, and the QuickBooks connection is closed on every branch,
        /// including the catch.
        /// </summary>
        private void btnGetAccess_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (CheckValidation())
                {
                    SetMessage("Params Entered", QBDMessageModeEnum.Done);

                    // Earlier results and any open connection are cleared before the new session,
                    // so old values cannot leak into this run.
                    QBDCls.HelpClass.retMessage.Clear();
                    QBDCls.QBDConnection.Close_QBConnection();

                    // The path on _qbConfig is cleared in memory before connecting. If the session
                    // cannot start, the path stays empty until another Get Access succeeds or the
                    // form reloads the config.
                    QBDCls.HelpClass.QBCompanyFile = "";
                    this._qbConfig.Path = string.Empty;

                    if (GlobalQB.Instance.StartQbSession("GetAccess"))
                    {
                        // The version currently in the text box is passed to GetCompanyInfo. The
                        // Path and Version keys of its reply are then read directly, so a reply
                        // without those keys throws and is handled by the catch below.
                        QBDCls.HelpClass.retMessage = QBDCls.QBDConnection.GetCompanyInfo(this.txtVersion.Text);

                        EntityServices.Services.LoggingService.Instance.LogWarning(string.Format("QB Get Access Message: {0}", QBDCls.HelpClass.retMessage), Properties.Settings.Default.LoggingLevel);

                        txtQBPath.Text = QBDCls.HelpClass.retMessage["Path"].ToString();
                        txtVersion.Text = QBDCls.HelpClass.retMessage["Version"].ToString();

                        QBDCls.HelpClass.WriteErrorLogs("Function :ConfigureGetPath. Message:QuickBooks Company File Permission set Successfully");

                        EntityList<Entity> theList = new EntityList<Entity>();

                        // Path and version are copied from the text boxes just filled from the
                        // reply, and the year is copied from the lookup text.
                        this._qbConfig.Path = this.txtQBPath.Text;
                        this._qbConfig.Version = this.txtVersion.Text;
                        this._qbConfig.Year = lookupYear.Text;

                        theList.Add(this._qbConfig);

                        string message = "Saving QBD Config:"
                            + Environment.NewLine + "Path: " + _qbConfig.Path
                            + Environment.NewLine + "Version: " + _qbConfig.Version
                            + Environment.NewLine + "Year: " + _qbConfig.Year;
                        EntityServices.Services.LoggingService.Instance.LogWarning(message, Properties.Settings.Default.LoggingLevel);

                        string result = "Get Access Result: ";

                        // The save outcome is added to the result text, so the user sees whether
                        // the new path was stored.
                        var saveResult = GlobalPM.Instance.SaveEntitesSafely(theList, EntityServices.Services.LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
                        if (saveResult?.SaveResult?.Ok == true)
                        {
                            string outcome = "Save Successful";
                            result += outcome;
                            EntityServices.Services.LoggingService.Instance.LogWarning(outcome, Properties.Settings.Default.LoggingLevel);
                        }
                        else
                        {
                            if (saveResult?.SaveResult?.Exception != null)
                            {
                                string outcome = "Save Failed. Exception: " + saveResult.SaveResult.Exception.Message;
                                result += outcome; 
                                EntityServices.Services.LoggingService.Instance.LogWarning(outcome, Properties.Settings.Default.LoggingLevel);
                            }
                            else
                            {
                                string outcome = "Save Failed";
                                result += outcome;
                                EntityServices.Services.LoggingService.Instance.LogWarning(outcome, Properties.Settings.Default.LoggingLevel);
                            }
                        }

                        // LoadQBDConfig runs after the save. Because _qbConfig is not null, it
                        // replaces _qbConfig with the stored record when the search finds one, and
                        // otherwise keeps the in-memory record.
                        LoadQBDConfig();

                        LoadItemVMs();
                        LoadTaxCodeVMs();
                        LoadDepositAccountVMs();

                        // The result is shown in the Done style whether the save succeeded or
                        // failed; only the text differs.
                        QBDCls.QBDConnection.Close_QBConnection();
                        SetMessage(result, QBDMessageModeEnum.Done);
                    }
                    else
                    {
                        // When no session can be started, nothing is read or saved. The path on
                        // _qbConfig has already been cleared in memory.
                        SetMessage("Could Not Connect To QuickBooks", QBDMessageModeEnum.Error);
                        QBDCls.QBDConnection.Close_QBConnection();
                    }
                }
                else
                {
                    QBDCls.QBDConnection.Close_QBConnection();
                    SetMessage("Validation Failed", QBDMessageModeEnum.Error);
                }
            }
            catch (Exception exception)
            {
                // Every exception ends here: the connection is closed, the exception is logged,
                // and its message is shown to the user.
                QBDCls.QBDConnection.Close_QBConnection();
                EntityServices.Services.LoggingService.Instance.LogException(exception, GlobalPM.Instance.ExCoreInfo);
                SetMessage(exception.Message, QBDMessageModeEnum.Error);
            }
        }

        /// <summary>
        /// Brings the local account master in line with QuickBooks. Unknown QuickBooks accounts
        /// become new entities, known ones are updated, and only new or modified entities are
        /// passed to SaveEntities.
        /// </summary>
        private void btnGetAccounts_Click(object sender, EventArgs e)
        {
            GlobalPM theInstance = GlobalPM.Instance;

            EntityList<Entity> accounts = new EntityList<Entity>();

            try
            {
                if (GlobalQB.Instance.StartQbSession("GetAccounts"))
                {

                    SetMessage("Start Process GetAccount", QBDMessageModeEnum.Done);

                   

                    // retData is a shared field, so it is cleared first; this lets the same two
                    // keys be added again on a repeated click.
                    retData.Clear();
                    // The requested range runs from a fixed start date to one year after today,
                    // which covers accounts modified up to now.
                    retData.Add("FromModifiedDate", QBDCls.HelpClass.ConvertDate_QBFormat(new DateTime(2019, 1, 1).ToString()));
                    retData.Add("ToModifiedDate", QBDCls.HelpClass.ConvertDate_QBFormat(DateTime.Today.AddYears(1).ToString()));
                    // Get_QBAccounts fills QBDCls.HelpClass.dtAccount, and the loop below reads
                    // that table rather than the returned message.
                    QBDCls.HelpClass.retMessage = QBDCls.QBDAccount.Get_QBAccounts(retData);

                    EntityServices.Services.LoggingService.Instance.LogTrace(string.Format("QB Get Accounts RAW REQUEST: {0}", QBDCls.QBDAccount.QBRequest), Properties.Settings.Default.LoggingLevel);
                    EntityServices.Services.LoggingService.Instance.LogWarning(string.Format("QB Get Accounts Message: {0}", QBDCls.HelpClass.retMessage), Properties.Settings.Default.LoggingLevel);

                    // When no account rows come back, nothing is created or saved and an error is
                    // shown. The account lists are still reloaded at the end.
                    if (QBDCls.HelpClass.dtAccount.Rows.Count > 0)
                    {
                        List<QB_AccountMasterViewModel> accountList = new List<QB_AccountMasterViewModel>();
                        EntityList<QB_AccountMaster> retList = new EntityList<QB_AccountMaster>();


                        // Both lists come from one search: accountList is used to test whether a
                        // QuickBooks id already exists, and retList supplies the entity to update.
                        using (QB_AccountMasterService theService = new QB_AccountMasterService())
                        {
                            GlobalPM.Instance.CheckIsConnected();

                            QB_AccountMasterSearchDTO theDto = new QB_AccountMasterSearchDTO(theInstance.CompanyCode);

                            retList = theService.SearchBy(theInstance.PersistenceManager, theDto, EntityServices.Services.LoggingService.Instance, theInstance.GetQueryStrategy(), Properties.Settings.Default.LoggingLevel);
                            foreach (QB_AccountMaster theEnt in retList)
                            {
                                accountList.Add(new QB_AccountMasterViewModel(theEnt));
                            }
                        }

                        for (int i=0; i< QBDCls.HelpClass.dtAccount.Rows.Count; i++)
                        {
                            string list_id = QBDCls.HelpClass.dtAccount.Rows[i]["ListID"].ToString();

                            string name = QBDCls.HelpClass.dtAccount.Rows[i]["Name"].ToString();
                            string accounttype = QBDCls.HelpClass.dtAccount.Rows[i]["AccountType"].ToString();
                            string subtype = QBDCls.HelpClass.dtAccount.Rows[i]["ParentAccount"].ToString();
                            // Convert.ToBoolean accepts only "True" or "False" text, ignoring case
                            // and surrounding spaces. Any other value throws, and the catch stops
                            // the whole run.
                            bool active = Convert.ToBoolean(QBDCls.HelpClass.dtAccount.Rows[i]["IsActive"].ToString());

                            // Accounts are matched by QuickBooks list id, not by name, so a
                            // renamed account updates its existing record instead of creating a
                            // second one.
                            QB_AccountMasterViewModel theAvmMatch = accountList.Find(x => x.QuickBookDId == list_id);

                            if (theAvmMatch == null)
                            {
                                // A new entity is created under the current company, filled from
                                // the row, and queued for saving.
                                QB_AccountMaster theAccount = QB_AccountMaster.Create(theInstance.PersistenceManager, theInstance.CompanyCode, EntityServices.Services.LoggingService.Instance, Properties.Settings.Default.LoggingLevel);

                                theAccount.QuickBookDId = list_id;
                                // QuickBooks returns names with the ampersand still XML-escaped;
                                // "A &amp; B" is stored as "A & B" so later name matching and
                                // display see the real character.
                                theAccount.Name = name.Replace("&amp;", "&");
                                theAccount.AccountType = accounttype.Replace("&amp;", "&");
                                // The row's ParentAccount column is stored as AccountSubType.
                                theAccount.AccountSubType = subtype.Replace("&amp;", "&");
                                theAccount.Active = active;
                                accounts.Add(theAccount);
                            }
                            else
                            {
                                // The entity is taken from retList, so the update changes the
                                // loaded record that the search returned.
                                QB_AccountMaster theAccount = retList.Find(x => x.QuickBookDId == list_id);
                                if (theAccount != null && !theAccount.IsNullEntity)
                                {
                                    theAccount.Name = name.Replace("&amp;", "&");
                                    theAccount.AccountType = accounttype.Replace("&amp;", "&");
                                    theAccount.AccountSubType = subtype.Replace("&amp;", "&");
                                    theAccount.Active = active;

                                    // Only an entity whose row state is Modified after the
                                    // assignments is queued, so existing accounts that are not
                                    // reported as changed are not saved again.
                                    if (theAccount.RowState == System.Data.DataRowState.Modified)
                                    {
                                        accounts.Add(theAccount);
                                    }
                                }
                            }

                        }
                        // The queued entities are saved together with a label and the number of
                        // rows QuickBooks returned.
                        SaveEntities(accounts, "Accounts", QBDCls.HelpClass.dtAccount.Rows.Count);
                    }
                    else
                    {
                        SetMessage("Failed To Retrieve Accounts", QBDMessageModeEnum.Error);
                    }
                }
                // The connection is closed whether or not a session started. No message is shown
                // when the session could not start.
                QBDCls.QBDConnection.Close_QBConnection();
            }
            catch (Exception exception)
            {
                QBDCls.QBDConnection.Close_QBConnection();
                EntityServices.Services.LoggingService.Instance.LogException(exception, GlobalPM.Instance.ExCoreInfo);
                SetMessage(exception.Message, QBDMessageModeEnum.Error);
            }

            // The account lists are rebuilt after every click, including failed ones, so the
            // lookups show what the store holds.
            LoadDepositAccountVMs();
        }
    }
}
