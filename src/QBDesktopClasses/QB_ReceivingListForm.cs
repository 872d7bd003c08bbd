/*
 * Lists receiving records for the configured company within a date range and pushes them to
 * QuickBooks Desktop as bills or bill credits. Apply Filters loads rows into _receivingData, which
 * the grid shows through bsReceivingData. Push Selected syncs the focused row on the UI thread
 * with prompts. Push Visible copies the grid's visible rows into _resyncList and hands them to a
 * BackgroundWorker, which syncs each row without dialogs. SyncBill and SyncBillCredit both look up
 * QB_SyncHistory first, then check the vendor, build item lines, post the request and save a
 * history or error-log entity. They share the retData and ItemInfo buffers, which are cleared
 * before each fill.
 */
using DevExpress.XtraEditors;
using EntityServices.DTO;
using EntityServices.Services;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using RT2_5.Models;
using RT_QbDesktopLink.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using QBDCls;
using QBClass = QBDCls.QBClass;

namespace RT_QbDesktopLink.QBDesktopClasses
{
    public class QB_ReceivingListForm : XtraForm
    {
        /// <summary>
        /// Company configuration. Its CompanyCode goes into every search and created entity, its
        /// ReceivingItemId into the item lines, and its LastSyncBillTime is set after each
        /// successful push.
        /// </summary>
        private QBD_Config _qbConfig;
        private QBD_ConfigViewModel _configVM;
        /// <summary>
        /// Read only in SyncBill's already-synced branch, where false lets the "Already Synced"
        /// note and message through; Push Selected resets it to false after each attempt.
        /// </summary>
        private bool _updateAlreadySynced;
        private DevExpress.Utils.Layout.StackPanel stackPanel1;
        private DevExpress.XtraEditors.GroupControl groupControl1;
        private DevExpress.XtraEditors.DateEdit dateEnd;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.DateEdit dateStart;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private RT_CoreUi.Controls.SimpleButton_Primary btnApplyFilters;
        private RT_CoreUi.Controls.SimpleButton_Primary btnPushSelected;
        private RT_CoreUi.Controls.SimpleButton_Danger btnClose;
        private System.Windows.Forms.BindingSource bsReceivingData;
        private DevExpress.XtraGrid.GridControl gcReceivingData;
        private DevExpress.XtraGrid.Views.Grid.GridView gvReceivingData;
        private DevExpress.XtraGrid.Columns.GridColumn colReceiveDateTime;
        private DevExpress.XtraGrid.Columns.GridColumn colVendor;
        private DevExpress.XtraGrid.Columns.GridColumn colReceivingNum;
        private DevExpress.XtraGrid.Columns.GridColumn colInvoiceNum;
        private DevExpress.XtraGrid.Columns.GridColumn colStoreName;
        private DevExpress.XtraGrid.Columns.GridColumn colTotalCost;
        private RT_CoreUi.Controls.SimpleButton_Primary btnPushVisible;
        private System.ComponentModel.BackgroundWorker bgwManualSync;
        private DevExpress.XtraWaitForm.ProgressPanel progressPanel1;
        /// <summary>
        /// Rows from the last Apply Filters. The grid is bound to this list, so a data-source row
        /// index reported by the grid indexes straight into it.
        /// </summary>
        private List<viewQuickBooksReceivingViewModel> _receivingData = new List<viewQuickBooksReceivingViewModel>();
        /// <summary>
        /// Passed to service searches and entity Create calls; the trace and save calls use
        /// Properties.Settings.Default.LoggingLevel instead.
        /// </summary>
        private string _loggingLevel = "TRACE";
        /// <summary>
        /// Named request fields for one Add call. It is cleared at the start of each sync because
        /// NameValueCollection.Add appends a second value to an existing key rather than replacing
        /// it.
        /// </summary>
        private NameValueCollection retData = new NameValueCollection();
        /// <summary>
        /// Item line text that ItemBillInfo fills through ref. It is cleared before each sync so
        /// lines from the previous row are not carried into the next request.
        /// </summary>
        private StringBuilder ItemInfo = new StringBuilder();
        /// <summary>
        /// Snapshot of the visible rows, taken on the UI thread, that the background worker walks
        /// instead of reading the grid.
        /// </summary>
        private List<viewQuickBooksReceivingViewModel> _resyncList = new List<viewQuickBooksReceivingViewModel>();
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Sets the default filter to the last week: the start is seven days before today and the
        /// end is today, both at midnight from DateTime.Today.
        /// </summary>
        public QB_ReceivingListForm(QBD_Config qbConfig, QBD_ConfigViewModel configVM)
        {
            InitializeComponent();
            _qbConfig = qbConfig;
            _configVM = configVM;
            dateStart.DateTime = DateTime.Today.AddDays(-7);
            dateEnd.DateTime = DateTime.Today;
        }

        /// <summary>
        /// Replaces the grid contents with the company's receiving rows that fall in the chosen
        /// range, fetched through viewQuickBooksReceivingService with the shared
        /// PersistenceManager.
        /// </summary>
        private void btnApplyFilters_Click(object sender, EventArgs e)
        {
            GlobalPM globalPM = GlobalPM.Instance;
            // Cleared first so rows from an earlier filter do not stay next to the new ones.
            _receivingData.Clear();
            string trackMe = "Apply Filters Logging";
            DateTime? startFilterDate = dateStart.DateTime;
            // Pushes the end to the last millisecond of the picked day, so a midnight end date
            // still includes that whole day. For example, an end date of today at 00:00 becomes
            // today at 23:59:59.999. Without this, only records stamped exactly at midnight on the
            // end day would match.
            DateTime? endFilterDate = dateEnd.DateTime.AddDays(1).AddMilliseconds(-1);
            using (viewQuickBooksReceivingService receivingService = new viewQuickBooksReceivingService())
            {
                GlobalPM.Instance.CheckIsConnected();
                viewQuickBooksReceivingSearchDTO searchDto = new viewQuickBooksReceivingSearchDTO(_qbConfig.CompanyCode);
                searchDto.DateRangeStart = startFilterDate;
                searchDto.DateRangeEnd = endFilterDate;
                var data = receivingService.SearchBy(globalPM.PersistenceManager, searchDto, LoggingService.Instance, IdeaBlade.Persistence.QueryStrategy.Normal, _loggingLevel);

                foreach (viewQuickBooksReceiving dr in data)
                {
                    // Each fetched entity is wrapped in a view model, which is what the grid and
                    // both sync methods work with.
                    _receivingData.Add(new viewQuickBooksReceivingViewModel(dr));
                }
                // After wrapping, the fetched entities are removed from the shared
                // PersistenceManager.
                globalPM.PersistenceManager.RemoveEntities(data);

            }

            // Reassigning DataSource rebinds the grid to the refilled list.
            bsReceivingData.DataSource = _receivingData;

            gvReceivingData.RefreshData();


        }

        /// <summary>
        /// Pushes the focused row. A positive TotalCost goes to SyncBill, while zero, negative or
        /// null goes to SyncBillCredit. For example, 125.50 makes a bill, and both -40 and null
        /// (read as 0) make a credit. A QuickBooks session is started before the sync and the
        /// connection is closed afterwards.
        /// </summary>
        private void btnPushSelected_Click(object sender, EventArgs e)
        {
            try
            {
                int dataIndex = gvReceivingData.GetFocusedDataSourceRowIndex();
                // The focused index is checked against _receivingData because the grid can report -1 or
                // an index outside the list when no row is focused.
                if (dataIndex > -1 && dataIndex < _receivingData.Count)  
                {
                    viewQuickBooksReceivingViewModel rowData = _receivingData[dataIndex];
                    if (rowData != null)
                    {
                        // When the session cannot start, nothing is pushed and this method shows
                        // no message.
                        if (GlobalQB.Instance.StartQbSession("PushSelected"))
                        {
                            if ((rowData.TotalCost ?? 0) > 0)
                            {
                                SyncBill(rowData);

                            }
                            else
                            {
                                SyncBillCredit(rowData);
                            }
                        }
                        // Runs whether or not the session started, so the connection is closed
                        // after every attempt.
                        QBDConnection.Close_QBConnection();
                    }

                }
            }
            catch (Exception ex)
            {
                // Closes the connection here too, so an exception partway through a sync does not
                // leave it open, then logs the exception.
                QBDConnection.Close_QBConnection();
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
            _updateAlreadySynced = false;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
        
        /// <summary>
        /// Syncs one receiving row as a QuickBooks bill. If QB_SyncHistory already holds a "Bill"
        /// entry for this row's Id, it reports that and returns without posting. Otherwise it asks
        /// for confirmation, checks the vendor, builds item info and posts with Add_QBBill. A
        /// failure at any stage creates a QB_ErrorLog; success creates a QB_SyncHistory. Whatever
        /// was created is saved in one call at the end.
        /// </summary>
        private void SyncBill(viewQuickBooksReceivingViewModel dr, bool showMessages = true)
        {
            GlobalPM globalPM = GlobalPM.Instance;
            // Collects the entities to save at the end. It stays empty when the user answers No.
            EntityList<Entity> saveList = new EntityList<Entity>();
            string vendorListId = string.Empty, trackMe = "Start new loop";
            string trackThis = "SyncBill Logging";
            string opType = "Bill";
            string pId = dr.Id.ToString();

            using (QB_SyncHistoryService historyService = new QB_SyncHistoryService())
            {
                GlobalPM.Instance.CheckIsConnected();
                QB_SyncHistorySearchDTO searchDto = new QB_SyncHistorySearchDTO(_qbConfig.CompanyCode);
                searchDto.Type = opType;
                // History is matched on the row Id's string form together with type "Bill" and the
                // company code.
                searchDto.PkId = pId;
                var data = historyService.SearchBy(globalPM.PersistenceManager, searchDto, LoggingService.Instance, IdeaBlade.Persistence.QueryStrategy.Normal, _loggingLevel);
                // Any existing history row for this Id counts as already synced.
                if (data != null && data.Any())
                {
                    QbCheckResult resVend = GlobalQB.Instance.CheckVendor(dr.Vendor?.ToUpper()?.Trim() ?? string.Empty, ref vendorListId);
                        // With the flag false, the note is added to trackThis and the message is
                        // shown when showMessages is true.
                        if (!_updateAlreadySynced)
                        {
                            trackThis += Environment.NewLine + "QB Bill PkId " + pId + " already synced";
                            if (showMessages) XtraMessageBox.Show(opType + " Already Synced");

                        }

                    // Returns before the confirmation and the post, so a row with history is not
                    // posted again through this method, and nothing is saved.
                    return;
                }


            }

            trackMe = "Bill is unprocessed";
            //ask to sync
            DialogResult sync_Response = DialogResult.Yes;
            // The batch path calls this with showMessages false, so a bulk push runs without
            // confirm and result dialogs.
            if (showMessages)
            {
                string message = $"This {opType} for amount {dr.TotalCost} is not recorded as synced. Sync Now?";
                sync_Response = XtraMessageBox.Show(message, "Confirm", MessageBoxButtons.YesNo);
            }
                
            
            //start doing the sync
            if (sync_Response == DialogResult.Yes)
            {
                retData.Clear();
                ItemInfo.Clear();
                

                // The vendor name is upper-cased and trimmed, and null becomes an empty string. On
                // a match, CheckVendor fills vendorListId by ref, and that value is sent as
                // VendorListId below.
                QbCheckResult res = GlobalQB.Instance.CheckVendor(dr.Vendor?.ToUpper()?.Trim() ?? string.Empty, ref vendorListId);
                trackThis += res.LogString;

                // A vendor mismatch ends the sync for this row with an error log carrying the
                // vendor message.
                if (!res.IsMatch)
                {
                    string tMsg = "Vendor Error: " + res.ErrorMsg;
                    // When the message contains the hostname-parsing text, the value of
                    // HelpClass.QBCompanyFile is appended to it.
                    if (tMsg.Contains("The hostname could not be parsed"))
                    {
                        tMsg += ", HostName: " + HelpClass.QBCompanyFile;
                    }
                    QB_ErrorLog el;
                    el = QB_ErrorLog.Create(globalPM.PersistenceManager, _qbConfig.CompanyCode, LoggingService.Instance, _loggingLevel);
                    // PkId ties the log to the receiving row, and DocNumber carries the receiving
                    // number.
                    el.PkId = dr.Id.ToString();
                    el.Operation = "Bill";
                    el.SetError(tMsg);
                    el.Date = DateTime.Now;
                    el.StoreName = dr.StoreName;
                    el.CustomerName = string.Empty;
                    el.VendorName = dr.Vendor;
                    el.DocNumber = dr.ReceivingNum;
                    saveList.Add(el);
                    if (showMessages) XtraMessageBox.Show(el.Error);
                }
                else
                {

                    trackMe = "Checked Vendor";
                    //good vendor match
                    //ok let's build out the info needed to sync with QB

                    //Build the Item info , pass the entity model to the method.
                    var resBillInfo = GlobalQB.Instance.ItemBillInfo(dr, ref ItemInfo, _qbConfig.ReceivingItemId);
                    trackThis += resBillInfo.LogString;
                    if (!resBillInfo.IsMatch)
                    {
                        string tMsg = "Item Error: " + resBillInfo.ErrorMsg;
                        if (tMsg.Contains("The hostname could not be parsed"))
                        {
                            tMsg += ", HostName: " + HelpClass.QBCompanyFile;
                        }
                        QB_ErrorLog el;
                        el = QB_ErrorLog.Create(globalPM.PersistenceManager, _qbConfig.CompanyCode, LoggingService.Instance, _loggingLevel);
                        el.PkId = dr.Id.ToString();
                        el.Operation = "Bill";
                        el.SetError(tMsg);
                        el.Date = DateTime.Now;
                        el.StoreName = dr.StoreName;
                        el.CustomerName = string.Empty;
                        el.VendorName = dr.Vendor;
                        el.DocNumber = dr.ReceivingNum;
                        saveList.Add(el);
                        if (showMessages) XtraMessageBox.Show(el.Error);
                    }
                    else
                    {
                        trackMe = "Built Bill Info";
                        LoggingService.Instance.LogTrace("ItemInfo Data: " + ItemInfo.ToString(), Properties.Settings.Default.LoggingLevel);

                        //ok here we actually post it to QuickBooks
                        retData.Add("VendorRefID", dr.Vendor);
                        retData.Add("VendorListId", vendorListId);
                        retData.Add("ItemsInfo", ItemInfo.ToString());
                        // RefNumber gets InvoiceNum only when it is non-blank and
                        // Bill_PushInvoiceAsRefNum is true; otherwise it gets ReceivingNum. Spaces
                        // are then removed and special characters stripped. For example,
                        // InvoiceNum "INV 77" with the setting true gives "INV77" before
                        // stripping.
                        var refnum = string.IsNullOrWhiteSpace(dr.InvoiceNum) || !Properties.Settings.Default.Bill_PushInvoiceAsRefNum ? dr.ReceivingNum : dr.InvoiceNum;
                        retData.Add("RefNumber", HelperClass.clsCommon.RemoveSpecialCharacters(refnum.Replace(" ", ""), "REFNUMBER"));
                        trackMe = "Added RefNumber";
                        //old def was reversed, new setting allows us to do it the old way if we want
                        var memo = string.IsNullOrWhiteSpace(dr.InvoiceNum) || Properties.Settings.Default.Bill_PushInvoiceAsRefNum ? dr.ReceivingNum : dr.InvoiceNum;
                        retData.Add("Memo", HelperClass.clsCommon.RemoveSpecialCharacters(memo, "Memo"));
                        // TxnDate is sent only when the row has a receive date. The date's
                        // ToString text is converted to the QuickBooks format.
                        if (dr.ReceiveDateTime.HasValue)
                            retData.Add("TxnDate", HelperClass.clsCommon.ConvertDate_QBFormat(dr.ReceiveDateTime.Value.ToString()));

                        trackMe = "Finished retData";
                        // The response goes into the shared static HelpClass.retMessage, and
                        // Status and TxnID are read from it.
                        HelpClass.retMessage = QBClass.QBDBill.Add_QBBill(retData);
                        LoggingService.Instance.LogTrace("BILL RAW REQUEST: " + QBClass.QBDBill.QBRequest, Properties.Settings.Default.LoggingLevel);
                        var Status = HelpClass.retMessage["Status"];
                        trackMe = "Pushed To QB";
                        // Only the exact status text "Add Bill" counts as success; any other
                        // status is logged as an error.
                        if (Status == "Add Bill")
                        {

                            QB_SyncHistory syncHistory;
                            syncHistory = QB_SyncHistory.Create(globalPM.PersistenceManager, _qbConfig.CompanyCode, LoggingService.Instance, _loggingLevel);
                            syncHistory.PkId = dr.Id.ToString();
                            // The TxnID from the response links the history entry to the
                            // QuickBooks transaction.
                            syncHistory.TxnID = QBDCls.HelpClass.retMessage.GetValue("TxnID");
                            syncHistory.SyncToken = null;
                            syncHistory.Type = "Bill";
                            syncHistory.SyncAmount = dr.TotalCost ?? 0;
                            syncHistory.StoreName = dr.StoreName;
                            syncHistory.CustomerName = string.Empty;
                            syncHistory.VendorName = dr.Vendor;
                            syncHistory.DocNumber = dr.ReceivingNum;
                            syncHistory.SyncDate = dr.ReceiveDateTime;
                            saveList.Add(syncHistory);
                            // This only changes the in-memory config; _qbConfig is not added to
                            // saveList.
                            _qbConfig.LastSyncBillTime = dr.ReceiveDateTime;  //we use this to track what has actually managed to sync
                            if (showMessages) XtraMessageBox.Show(opType + " Sync Successful");
                        }
                        else
                        {
                            // The status text itself becomes the error message.
                            string tMsg = "Sync Error: " + Status;
                            if (Status.Contains("The hostname could not be parsed"))
                            {
                                tMsg += ", HostName: " + HelpClass.QBCompanyFile;
                            }




                            QB_ErrorLog el;
                            el = QB_ErrorLog.Create(globalPM.PersistenceManager, _qbConfig.CompanyCode, LoggingService.Instance, _loggingLevel);
                            el.PkId = dr.Id.ToString();
                            el.Operation = "Bill";
                            el.SetError(tMsg);
                            el.Date = DateTime.Now;
                            el.StoreName = dr.StoreName;
                            el.CustomerName = string.Empty;
                            el.VendorName = dr.Vendor;
                            el.DocNumber = dr.ReceivingNum;
                            saveList.Add(el);
                            if (showMessages) XtraMessageBox.Show(el.Error);
                        }

                        trackMe = "Processed QB Response";
                    }


                }

            }
            // Saves only when an error log or history entry was created.
            if (saveList.Count > 0)
            {
                globalPM.SaveEntitesSafely(saveList, LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
            }
        }
        
        /// <summary>
        /// Same flow as SyncBill, but the post goes through QBDVendorCredit.Add_QBBillCredit. The
        /// history lookup, history Type, error Operation and success status all use "Bill", so
        /// bills and credits for the same Id share one history key. Its already-synced branch has
        /// no vendor check and does not test _updateAlreadySynced.
        /// </summary>
        private void SyncBillCredit(viewQuickBooksReceivingViewModel dr, bool showMessages = true)
        {
            GlobalPM globalPM = GlobalPM.Instance;
            EntityList<Entity> saveList = new EntityList<Entity>();
            string vendorListId = string.Empty, trackMe = "Start new loop";
            string trackThis = "SyncBill Logging";
            string opType = "Bill";
            string pId = dr.Id.ToString();

            using (QB_SyncHistoryService historyService = new QB_SyncHistoryService())
            {
                GlobalPM.Instance.CheckIsConnected();
                QB_SyncHistorySearchDTO searchDto = new QB_SyncHistorySearchDTO(_qbConfig.CompanyCode);
                searchDto.Type = opType;
                searchDto.PkId = pId;
                var data = historyService.SearchBy(globalPM.PersistenceManager, searchDto, LoggingService.Instance, IdeaBlade.Persistence.QueryStrategy.Normal, _loggingLevel);
                if (data != null && data.Any())
                {
                    trackThis += Environment.NewLine + "QB Bill PkId " + pId + " already synced";
                            // Shown whenever showMessages is true; this method has no flag to
                            // suppress it.
                            if (showMessages) XtraMessageBox.Show(opType + " Already Synced");
                    return;
                }


            }

            trackMe = "Bill is unprocessed";
            //ask to sync
            DialogResult sync_Response = DialogResult.Yes;
            if (showMessages)
            {
                string message = $"This {opType} for amount {dr.TotalCost} is not recorded as synced. Sync Now?";
                sync_Response = XtraMessageBox.Show(message, "Confirm", MessageBoxButtons.YesNo);
            }
                

            
            //start doing the sync
            if (sync_Response == DialogResult.Yes)
            {
                retData.Clear();
                ItemInfo.Clear();
                

                // Same vendor check as SyncBill: the normalised name goes in, and vendorListId
                // comes back by ref on a match.
                QbCheckResult res = GlobalQB.Instance.CheckVendor(dr.Vendor?.ToUpper()?.Trim() ?? string.Empty, ref vendorListId);
                trackThis += res.LogString;

                if (!res.IsMatch)
                {
                    string tMsg = "Vendor Error: " + res.ErrorMsg;
                    if (tMsg.Contains("The hostname could not be parsed"))
                    {
                        tMsg += ", HostName: " + HelpClass.QBCompanyFile;
                    }

                    

                    QB_ErrorLog el;
                    el = QB_ErrorLog.Create(globalPM.PersistenceManager, _qbConfig.CompanyCode, LoggingService.Instance, _loggingLevel);
                    el.PkId = dr.Id.ToString();
                    el.Operation = "Bill";
                    el.SetError(tMsg);
                    el.Date = DateTime.Now;
                    el.StoreName = dr.StoreName;
                    el.CustomerName = string.Empty;
                    el.VendorName = dr.Vendor;
                    el.DocNumber = dr.ReceivingNum;
                    saveList.Add(el);
                    if (showMessages)
                    XtraMessageBox.Show(el.Error);
                }
                else
                {

                    trackMe = "Checked Vendor";
                    //good vendor match
                    //ok let's build out the info needed to sync with QB

                    //Build the Item info , pass the entity model to the method.
                    var resBillInfo = GlobalQB.Instance.ItemBillInfo(dr, ref ItemInfo, _qbConfig.ReceivingItemId);
                    trackThis += resBillInfo.LogString;
                    if (!resBillInfo.IsMatch)
                    {
                        string tMsg = "Item Error: " + resBillInfo.ErrorMsg;
                        if (tMsg.Contains("The hostname could not be parsed"))
                        {
                            tMsg += ", HostName: " + HelpClass.QBCompanyFile;
                        }
                        QB_ErrorLog el;
                        el = QB_ErrorLog.Create(globalPM.PersistenceManager, _qbConfig.CompanyCode, LoggingService.Instance, _loggingLevel);
                        el.PkId = dr.Id.ToString();
                        el.Operation = "Bill";
                        el.SetError(tMsg);
                        el.Date = DateTime.Now;
                        el.StoreName = dr.StoreName;
                        el.CustomerName = string.Empty;
                        el.VendorName = dr.Vendor;
                        el.DocNumber = dr.ReceivingNum;
                        saveList.Add(el);
                        if (showMessages)
                        XtraMessageBox.Show(el.Error);
                    }
                    else
                    {
                        trackMe = "Built Bill Info";
                        LoggingService.Instance.LogTrace("ItemInfo Data: " + ItemInfo.ToString(), Properties.Settings.Default.LoggingLevel);
                      

                        //ok here we actually post it to QuickBooks
                        retData.Add("VendorRefID", dr.Vendor);
                        retData.Add("VendorListId", vendorListId);
                        retData.Add("ItemsInfo", ItemInfo.ToString());
                        // Same RefNumber and Memo selection as SyncBill, so a credit follows the
                        // Bill_PushInvoiceAsRefNum setting too.
                        var refnum = string.IsNullOrWhiteSpace(dr.InvoiceNum) || !Properties.Settings.Default.Bill_PushInvoiceAsRefNum? dr.ReceivingNum : dr.InvoiceNum;
                        retData.Add("RefNumber", HelperClass.clsCommon.RemoveSpecialCharacters(refnum.Replace(" ", ""), "REFNUMBER"));
                        trackMe = "Added RefNumber";
                        //old def was reversed, new setting allows us to do it the old way if we want
                        var memo = string.IsNullOrWhiteSpace(dr.InvoiceNum) || Properties.Settings.Default.Bill_PushInvoiceAsRefNum ? dr.ReceivingNum : dr.InvoiceNum;
                        retData.Add("Memo", HelperClass.clsCommon.RemoveSpecialCharacters(memo, "Memo"));
                        if (dr.ReceiveDateTime.HasValue)
                            retData.Add("TxnDate", HelperClass.clsCommon.ConvertDate_QBFormat(dr.ReceiveDateTime.Value.ToString()));

                        trackMe = "Finished retData";
                        // Posts a bill credit, but success is still judged by comparing the status
                        // to "Add Bill".
                        HelpClass.retMessage = QBClass.QBDVendorCredit.Add_QBBillCredit(retData);
                        LoggingService.Instance.LogTrace("BILL RAW REQUEST: " + QBClass.QBDVendorCredit.QBRequest, Properties.Settings.Default.LoggingLevel);
                        var Status = HelpClass.retMessage["Status"];
                        trackMe = "Pushed To QB";
                        if (Status == "Add Bill")
                        {

                            QB_SyncHistory syncHistory;
                            syncHistory = QB_SyncHistory.Create(globalPM.PersistenceManager, _qbConfig.CompanyCode, LoggingService.Instance, _loggingLevel);
                            syncHistory.PkId = dr.Id.ToString();
                            syncHistory.TxnID = QBDCls.HelpClass.retMessage.GetValue("TxnID");
                            syncHistory.SyncToken = null;
                            syncHistory.Type = "Bill";
                            // SyncAmount stores TotalCost as it is. Because the callers route
                            // non-positive totals here, this is zero or negative.
                            syncHistory.SyncAmount = dr.TotalCost ?? 0;
                            syncHistory.StoreName = dr.StoreName;
                            syncHistory.CustomerName = string.Empty;
                            syncHistory.VendorName = dr.Vendor;
                            syncHistory.DocNumber = dr.ReceivingNum;
                            syncHistory.SyncDate = dr.ReceiveDateTime;
                            saveList.Add(syncHistory);
                            _qbConfig.LastSyncBillTime = dr.ReceiveDateTime;  //we use this to track what has actually managed to sync
                            if (showMessages)
                            XtraMessageBox.Show(opType + " Sync Successful");
                        }
                        else
                        {
                            string tMsg = "Sync Error: " + Status;
                            if (Status.Contains("The hostname could not be parsed"))
                            {
                                tMsg += ", HostName: " + HelpClass.QBCompanyFile;
                            }




                            QB_ErrorLog el;
                            el = QB_ErrorLog.Create(globalPM.PersistenceManager, _qbConfig.CompanyCode, LoggingService.Instance, _loggingLevel);
                            el.PkId = dr.Id.ToString();
                            el.Operation = "Bill";
                            el.SetError(tMsg);
                            el.Date = DateTime.Now;
                            el.StoreName = dr.StoreName;
                            el.CustomerName = string.Empty;
                            el.VendorName = dr.Vendor;
                            el.DocNumber = dr.ReceivingNum;
                            saveList.Add(el);
                            if (showMessages)
                            XtraMessageBox.Show(el.Error);
                        }

                        trackMe = "Processed QB Response";
                    }


                }

            }
            if (saveList.Count > 0)
            {
                globalPM.SaveEntitesSafely(saveList, LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
            }
        }
        #region "manual sync related"
        /// <summary>
        /// Collects the rows the grid currently shows, in their displayed order after any grid
        /// filtering and sorting, and syncs them on the background worker.
        /// </summary>
        private void btnPushVisible_Click(object sender, EventArgs e)
        {
            try
            {
                // A push still running keeps its list; this click is ignored.
                if (bgwManualSync.IsBusy) return;
                _resyncList.Clear();
                // RowCount counts the rows the view shows, including group rows, so each handle is
                // checked below.
                int visibleRowCount = gvReceivingData.RowCount;  //this should be the AFTER filter count of visible rows
                for (int i = 0; i < visibleRowCount; i ++)
                {
                    int rowHandle = gvReceivingData.GetVisibleRowHandle(i);
                    // Negative handles are grid group rows and have no data row, so they are
                    // skipped.
                    if (rowHandle > -1)
                    {
                        // Maps the row handle back to the position in _receivingData, which the
                        // grid's sorting does not change.
                        int dataIndex = gvReceivingData.GetDataSourceRowIndex(rowHandle);
                        if (dataIndex > -1 && dataIndex < _receivingData.Count)  
                        {
                            viewQuickBooksReceivingViewModel rowData = _receivingData[dataIndex];
                            _resyncList.Add(rowData);
                        }
                    }                    
                }

                // The worker starts only when at least one row was collected. The progress panel
                // is shown first and is hidden again in RunWorkerCompleted.
                if (_resyncList.Count > 0)
                {
                    progressPanel1.Show();

                    bgwManualSync.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        /// <summary>
        /// Runs on a worker thread and walks _resyncList. Each row gets its own session and is
        /// routed by TotalCost, as in Push Selected. The sync is called with showMessages false, so
        /// neither method shows a dialog from this thread. Exceptions are caught per row and
        /// logged, so one failure does not stop the remaining rows.
        /// </summary>
        private void bgwManualSync_DoWork(object sender, DoWorkEventArgs e)
        {
            int i = 0;
            int count = _resyncList.Count;
            foreach (viewQuickBooksReceivingViewModel dr in _resyncList)
            {
                i++;
                // The percentage is always 0; the text carries the position, so the third of five
                // rows reports "Item 3 of 5".
                bgwManualSync.ReportProgress(0, $"Item {i} of {count}");
                                
                if (dr != null)
                {
                    try
                    {                        
                        if (GlobalQB.Instance.StartQbSession("ManualSync"))
                        {
                            if ((dr.TotalCost ?? 0) > 0)
                            {
                                SyncBill(dr, false);

                            }
                            else
                            {
                                SyncBillCredit(dr, false);
                            }
                        }
                        // The connection is closed after each row, so the next row starts a fresh
                        // session.
                        QBDConnection.Close_QBConnection();
                    }
                    catch (Exception ex)
                    {
                        QBDConnection.Close_QBConnection();
                        LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                    }
                }
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that started it, so the panel text is set
        /// from the UI thread.
        /// </summary>
        private void bgwManualSync_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressPanel1.Description = e.UserState?.ToString();
        }

        /// <summary>
        /// Fires once after DoWork returns. Because DoWork catches per-row exceptions, "Sync
        /// Complete" appears even when some rows failed; the failures are in the log and the
        /// error-log entities.
        /// </summary>
        private void bgwManualSync_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            progressPanel1.Hide();   
            XtraMessageBox.Show("Sync Complete");
        }
        #endregion

        /// <summary>
        /// Disposing the components container also disposes the buttons and binding source that
        /// were created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the grid fills the form, and a right-docked stack panel holds the
        /// date range, the four buttons and the hidden progress panel. It wires the click and
        /// worker events, makes every column read-only and sorts the grid ascending by
        /// ReceiveDateTime.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            stackPanel1 = new DevExpress.Utils.Layout.StackPanel();
            groupControl1 = new DevExpress.XtraEditors.GroupControl();
            dateEnd = new DevExpress.XtraEditors.DateEdit();
            labelControl2 = new DevExpress.XtraEditors.LabelControl();
            dateStart = new DevExpress.XtraEditors.DateEdit();
            labelControl1 = new DevExpress.XtraEditors.LabelControl();
            btnApplyFilters = new RT_CoreUi.Controls.SimpleButton_Primary(components);
            btnPushSelected = new RT_CoreUi.Controls.SimpleButton_Primary(components);
            btnClose = new RT_CoreUi.Controls.SimpleButton_Danger(components);
            bsReceivingData = new System.Windows.Forms.BindingSource(components);
            gcReceivingData = new DevExpress.XtraGrid.GridControl();
            gvReceivingData = new DevExpress.XtraGrid.Views.Grid.GridView();
            colReceiveDateTime = new DevExpress.XtraGrid.Columns.GridColumn();
            colVendor = new DevExpress.XtraGrid.Columns.GridColumn();
            colReceivingNum = new DevExpress.XtraGrid.Columns.GridColumn();
            colInvoiceNum = new DevExpress.XtraGrid.Columns.GridColumn();
            colStoreName = new DevExpress.XtraGrid.Columns.GridColumn();
            colTotalCost = new DevExpress.XtraGrid.Columns.GridColumn();
            btnPushVisible = new RT_CoreUi.Controls.SimpleButton_Primary(components);
            bgwManualSync = new System.ComponentModel.BackgroundWorker();
            progressPanel1 = new DevExpress.XtraWaitForm.ProgressPanel();
            ((System.ComponentModel.ISupportInitialize)stackPanel1).BeginInit();
            stackPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)groupControl1).BeginInit();
            groupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dateEnd.Properties.CalendarTimeProperties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dateEnd.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dateStart.Properties.CalendarTimeProperties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dateStart.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)bsReceivingData).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gcReceivingData).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gvReceivingData).BeginInit();
            SuspendLayout();
            // 
            // stackPanel1
            // 
            stackPanel1.Controls.Add(groupControl1);
            stackPanel1.Controls.Add(btnApplyFilters);
            stackPanel1.Controls.Add(btnPushSelected);
            stackPanel1.Controls.Add(btnPushVisible);
            stackPanel1.Controls.Add(btnClose);
            stackPanel1.Controls.Add(progressPanel1);
            stackPanel1.Dock = System.Windows.Forms.DockStyle.Right;
            stackPanel1.LayoutDirection = DevExpress.Utils.Layout.StackPanelLayoutDirection.TopDown;
            stackPanel1.Location = new System.Drawing.Point(840, 0);
            stackPanel1.Name = "stackPanel1";
            stackPanel1.Size = new System.Drawing.Size(150, 530);
            stackPanel1.TabIndex = 1;
            // 
            // groupControl1
            // 
            groupControl1.Controls.Add(dateEnd);
            groupControl1.Controls.Add(labelControl2);
            groupControl1.Controls.Add(dateStart);
            groupControl1.Controls.Add(labelControl1);
            groupControl1.Location = new System.Drawing.Point(5, 3);
            groupControl1.Name = "groupControl1";
            groupControl1.Size = new System.Drawing.Size(140, 121);
            groupControl1.TabIndex = 0;
            groupControl1.Text = "Date Range";
            // 
            // dateEnd
            // 
            dateEnd.EditValue = null;
            dateEnd.Location = new System.Drawing.Point(5, 90);
            dateEnd.Name = "dateEnd";
            dateEnd.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            dateEnd.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            dateEnd.Size = new System.Drawing.Size(100, 20);
            dateEnd.TabIndex = 4;
            // 
            // labelControl2
            // 
            labelControl2.Location = new System.Drawing.Point(5, 71);
            labelControl2.Name = "labelControl2";
            labelControl2.Size = new System.Drawing.Size(44, 13);
            labelControl2.TabIndex = 3;
            labelControl2.Text = "End Date";
            // 
            // dateStart
            // 
            dateStart.EditValue = null;
            dateStart.Location = new System.Drawing.Point(5, 45);
            dateStart.Name = "dateStart";
            dateStart.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            dateStart.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            dateStart.Size = new System.Drawing.Size(100, 20);
            dateStart.TabIndex = 2;
            // 
            // labelControl1
            // 
            labelControl1.Location = new System.Drawing.Point(5, 26);
            labelControl1.Name = "labelControl1";
            labelControl1.Size = new System.Drawing.Size(50, 13);
            labelControl1.TabIndex = 1;
            labelControl1.Text = "Start Date";
            // 
            // btnApplyFilters
            // 
            btnApplyFilters.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            btnApplyFilters.Appearance.Options.UseBackColor = true;
            btnApplyFilters.Location = new System.Drawing.Point(5, 130);
            btnApplyFilters.Name = "btnApplyFilters";
            btnApplyFilters.Size = new System.Drawing.Size(140, 23);
            btnApplyFilters.TabIndex = 1;
            btnApplyFilters.Text = "Apply Filters";
            btnApplyFilters.Click += new System.EventHandler(btnApplyFilters_Click);
            // 
            // btnPushSelected
            // 
            btnPushSelected.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            btnPushSelected.Appearance.Options.UseBackColor = true;
            btnPushSelected.Location = new System.Drawing.Point(5, 159);
            btnPushSelected.Name = "btnPushSelected";
            btnPushSelected.Size = new System.Drawing.Size(140, 23);
            btnPushSelected.TabIndex = 2;
            btnPushSelected.Text = "Push Selected";
            btnPushSelected.Click += new System.EventHandler(btnPushSelected_Click);
            // 
            // btnClose
            // 
            btnClose.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Danger;
            btnClose.Appearance.Options.UseBackColor = true;
            btnClose.Location = new System.Drawing.Point(5, 217);
            btnClose.Name = "btnClose";
            btnClose.Size = new System.Drawing.Size(140, 23);
            btnClose.TabIndex = 3;
            btnClose.Text = "Close";
            btnClose.Click += new System.EventHandler(btnClose_Click);
            // 
            // bsReceivingData
            // 
            bsReceivingData.DataSource = typeof(viewQuickBooksReceivingViewModel);
            // 
            // gcReceivingData
            // 
            gcReceivingData.DataSource = bsReceivingData;
            gcReceivingData.Dock = System.Windows.Forms.DockStyle.Fill;
            gcReceivingData.Location = new System.Drawing.Point(0, 0);
            gcReceivingData.MainView = gvReceivingData;
            gcReceivingData.Name = "gcReceivingData";
            gcReceivingData.Size = new System.Drawing.Size(840, 530);
            gcReceivingData.TabIndex = 2;
            gcReceivingData.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
                gvReceivingData});
            // 
            // gvReceivingData
            // 
            gvReceivingData.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                colReceiveDateTime,
                colVendor,
                colReceivingNum,
                colInvoiceNum,
                colStoreName,
                colTotalCost});
            gvReceivingData.GridControl = gcReceivingData;
            gvReceivingData.Name = "gvReceivingData";
            gvReceivingData.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
                new DevExpress.XtraGrid.Columns.GridColumnSortInfo(colReceiveDateTime, DevExpress.Data.ColumnSortOrder.Ascending)});
            // 
            // colReceiveDateTime
            // 
            colReceiveDateTime.FieldName = "ReceiveDateTime";
            colReceiveDateTime.Name = "colReceiveDateTime";
            colReceiveDateTime.OptionsColumn.AllowEdit = false;
            colReceiveDateTime.Visible = true;
            colReceiveDateTime.VisibleIndex = 0;
            // 
            // colVendor
            // 
            colVendor.FieldName = "Vendor";
            colVendor.Name = "colVendor";
            colVendor.OptionsColumn.AllowEdit = false;
            colVendor.Visible = true;
            colVendor.VisibleIndex = 1;
            // 
            // colReceivingNum
            // 
            colReceivingNum.FieldName = "ReceivingNum";
            colReceivingNum.Name = "colReceivingNum";
            colReceivingNum.OptionsColumn.AllowEdit = false;
            colReceivingNum.Visible = true;
            colReceivingNum.VisibleIndex = 2;
            // 
            // colInvoiceNum
            // 
            colInvoiceNum.FieldName = "InvoiceNum";
            colInvoiceNum.Name = "colInvoiceNum";
            colInvoiceNum.OptionsColumn.AllowEdit = false;
            colInvoiceNum.Visible = true;
            colInvoiceNum.VisibleIndex = 3;
            // 
            // colStoreName
            // 
            colStoreName.FieldName = "StoreName";
            colStoreName.Name = "colStoreName";
            colStoreName.OptionsColumn.AllowEdit = false;
            colStoreName.Visible = true;
            colStoreName.VisibleIndex = 4;
            // 
            // colTotalCost
            // 
            colTotalCost.FieldName = "TotalCost";
            colTotalCost.Name = "colTotalCost";
            colTotalCost.OptionsColumn.AllowEdit = false;
            colTotalCost.Visible = true;
            colTotalCost.VisibleIndex = 5;
            // 
            // btnPushVisible
            // 
            btnPushVisible.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            btnPushVisible.Appearance.Options.UseBackColor = true;
            btnPushVisible.Location = new System.Drawing.Point(5, 188);
            btnPushVisible.Name = "btnPushVisible";
            btnPushVisible.Size = new System.Drawing.Size(140, 23);
            btnPushVisible.TabIndex = 5;
            btnPushVisible.Text = "Push Visible";
            btnPushVisible.Click += new System.EventHandler(btnPushVisible_Click);
            // 
            // bgwManualSync
            // 
            bgwManualSync.WorkerReportsProgress = true;
            bgwManualSync.DoWork += new System.ComponentModel.DoWorkEventHandler(bgwManualSync_DoWork);
            bgwManualSync.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(bgwManualSync_ProgressChanged);
            bgwManualSync.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bgwManualSync_RunWorkerCompleted);
            // 
            // progressPanel1
            // 
            progressPanel1.Appearance.BackColor = System.Drawing.Color.Transparent;
            progressPanel1.Appearance.Options.UseBackColor = true;
            progressPanel1.Location = new System.Drawing.Point(5, 246);
            progressPanel1.Name = "progressPanel1";
            progressPanel1.Size = new System.Drawing.Size(140, 66);
            progressPanel1.TabIndex = 6;
            progressPanel1.Text = "progressPanel1";
            progressPanel1.Visible = false;
            // 
            // QB_ReceivingListForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(990, 530);
            Controls.Add(gcReceivingData);
            Controls.Add(stackPanel1);
            Name = "QB_ReceivingListForm";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "QB_ReceivingListForm";
            ((System.ComponentModel.ISupportInitialize)stackPanel1).EndInit();
            stackPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)groupControl1).EndInit();
            groupControl1.ResumeLayout(false);
            groupControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dateEnd.Properties.CalendarTimeProperties).EndInit();
            ((System.ComponentModel.ISupportInitialize)dateEnd.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)dateStart.Properties.CalendarTimeProperties).EndInit();
            ((System.ComponentModel.ISupportInitialize)dateStart.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)bsReceivingData).EndInit();
            ((System.ComponentModel.ISupportInitialize)gcReceivingData).EndInit();
            ((System.ComponentModel.ISupportInitialize)gvReceivingData).EndInit();
            ResumeLayout(false);
        }
    }
}
