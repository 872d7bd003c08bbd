/*
 * Lists the current company's QuickBooks sync history records created in a chosen date range, and
 * lets the user resend two kinds of record. LoadSyncHistory fills _syncHistory through the search
 * service, and the grid shows that list through bsSyncHistory. Focusing a row shows the bill
 * button or the store summary button, depending on the row's Type. Each button passes the focused
 * record to PushBillModify or PushJournalModify. These look up the source row, open a session
 * through StartQbSession, query the existing transaction for its edit sequence and line ids, and
 * send a modify request. New history and error-log entities are gathered and saved in one batch,
 * and the QB calls share their results through the static HelpClass.retMessage.
 */
using EntityServices.DTO;
using EntityServices.Services;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using IdeaBlade.Persistence.Rdb;
using QBDCls;
using QBDCls.QBClass;
using RT_QbDesktopLink.Properties;
using RT2_5.Models;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace RT_QbDesktopLink.QBDesktopClasses
{
    /// <summary>
    /// Only the refresh button, the two push buttons and the grid's focus change carry behaviour;
    /// the rest is layout built in InitializeComponent.
    /// </summary>
    public class QbSyncHistoryForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Links _syncHistory to the grid. The designer sets its DataSource to the view model type
        /// so the columns bind before any data exists, and each load replaces it with the list.
        /// </summary>
        private System.Windows.Forms.BindingSource bsSyncHistory;
        private DevExpress.Utils.Layout.TablePanel tablePanel2;
        private DevExpress.Utils.Layout.StackPanel stackPanel3;
        private RT_CoreUi.Controls.SimpleButton_Primary btnRefreshSyncHistory;
        /// <summary>
        /// The grid is sorted by CreateDate, so its visible order differs from the list order. For
        /// that reason the handlers read the data source row index, not the visible row handle, to
        /// find the matching _syncHistory item.
        /// </summary>
        private DevExpress.XtraGrid.GridControl gcSyncHistory;
        private DevExpress.XtraGrid.Views.Grid.GridView gvSyncHistory;
        private DevExpress.XtraGrid.Columns.GridColumn colCreateDate;
        private DevExpress.XtraGrid.Columns.GridColumn colPkId;
        private DevExpress.XtraGrid.Columns.GridColumn colTxnID;
        private DevExpress.XtraGrid.Columns.GridColumn colType;
        private DevExpress.XtraGrid.Columns.GridColumn colSyncAmount;
        private DevExpress.XtraGrid.Columns.GridColumn colStoreName;
        private DevExpress.XtraGrid.Columns.GridColumn colCustomerName;
        private DevExpress.XtraGrid.Columns.GridColumn colVendorName;
        private DevExpress.XtraGrid.Columns.GridColumn colDocNumber;
        private DevExpress.XtraGrid.Columns.GridColumn colSyncDate;
        private DevExpress.XtraEditors.GroupControl groupControl1;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        /// <summary>
        /// Upper bound of the CreateDate filter, read only through GetEndDate, which stretches it
        /// to the end of its day.
        /// </summary>
        private DevExpress.XtraEditors.DateEdit dateEnd;
        /// <summary>
        /// Lower bound of the CreateDate filter, read through GetStartDate.
        /// </summary>
        private DevExpress.XtraEditors.DateEdit dateStart;
        /// <summary>
        /// Hidden by default; shown only while a row whose Type is exactly "Bill" is focused. It
        /// starts PushBillModify.
        /// </summary>
        private RT_CoreUi.Controls.SimpleButton_Primary btnQueryBill;
        /// <summary>
        /// Hidden by default; shown only while a row whose Type is exactly "JournalEntry" is
        /// focused. It starts PushJournalModify.
        /// </summary>
        private RT_CoreUi.Controls.SimpleButton_Primary btnUpdateStoreSummary;

        /// <summary>
        /// Rows behind the grid, in the order the search returned them. The list is cleared and
        /// refilled in place on each load, so the binding always points at this one instance, and
        /// handlers index it with the grid's data source row index.
        /// </summary>
        private List<QB_SyncHistoryViewModel> _syncHistory = new List<QB_SyncHistoryViewModel>();

        /// <summary>
        /// Designer container that owns the binding source and the buttons created with it; Dispose
        /// releases it.
        /// </summary>
        private global::System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Builds the controls, sets a default date window and loads once, so the grid is filled
        /// before the form is shown.
        /// </summary>
        public QbSyncHistoryForm()
        {
            InitializeComponent();

            // Start is midnight two days back. GetEndDate stretches the end to the last
            // millisecond of today, so the first load covers three calendar days: today and the
            // two before it.
            this.dateStart.DateTime = DateTime.Today.AddDays(-2);
            // Only the date part of this value matters, because GetEndDate truncates it.
            this.dateEnd.DateTime = DateTime.Now;

            // Must come after the date setup, because the search reads both editors.
            LoadSyncHistory();
        }

        /// <summary>
        /// Replaces the grid contents with this company's history records created within the date
        /// range. Any exception is logged and swallowed, so the user sees no message and the list
        /// keeps whatever it held at that point.
        /// </summary>
        private void LoadSyncHistory()
        {
            try
            {
                // Cleared first so that a refresh does not append to the old rows.
                this._syncHistory.Clear();

                using (QB_SyncHistoryService service = new QB_SyncHistoryService())
                {
                    GlobalPM.Instance.CheckIsConnected();

                    // The search is scoped to the current company code and sets only CreateDate
                    // bounds, so records are picked by when they were written, not by their
                    // SyncDate.
                    QB_SyncHistorySearchDTO searchDTO = new QB_SyncHistorySearchDTO(GlobalPM.Instance.CompanyCode);
                    searchDTO.CreateDate_Start = this.GetStartDate();
                    searchDTO.CreateDate_End = this.GetEndDate();

                    EntityList<RT2_5.Models.QB_SyncHistory> entityList = service.SearchBy(GlobalPM.Instance.PersistenceManager, searchDTO, LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), Settings.Default.LoggingLevel);

                    foreach (RT2_5.Models.QB_SyncHistory entity in entityList)
                    {
                        // Each entity is wrapped in a view model; the grid binds to these
                        // wrappers, not to the entities.
                        this._syncHistory.Add(new QB_SyncHistoryViewModel(entity));
                    }
                }

                // Reassigning the same list and then calling RefreshData makes the grid show the
                // changed contents.
                this.bsSyncHistory.DataSource = this._syncHistory;
                this.gvSyncHistory.RefreshData();
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        /// <summary>
        /// Returns the start editor's value as it stands, including any time part; with the
        /// constructor default this is midnight.
        /// </summary>
        public DateTime GetStartDate()
        {
            return this.dateStart.DateTime;
        }

        /// <summary>
        /// Returns the last millisecond of the chosen end day, so records created at any time on
        /// that day fall inside the range. For example, an end of 14:30 on some day gives
        /// 23:59:59.999 of that same day.
        /// </summary>
        public DateTime GetEndDate()
        {
            if (this.dateEnd.EditValue == null)
            {
                // With no end value, the range ends at the last millisecond of today.
                return DateTime.Today.AddDays(1).AddMilliseconds(-1);
            }
            else
            {
                return this.dateEnd.DateTime.Date.AddDays(1).AddMilliseconds(-1);
            }
        }



        /// <summary>
        /// Reloads with the current date editors; a changed range takes effect only when this runs.
        /// </summary>
        private void btnRefreshSyncHistory_Click(object sender, EventArgs e)
        {
            LoadSyncHistory();
        }

        /// <summary>
        /// Shows the push button that fits the focused record. Type must equal "Bill" or
        /// "JournalEntry" exactly and case-sensitively. Any other type, including the "Bill Update"
        /// and "JournalEntry Modify" records the push methods write, leaves both buttons hidden.
        /// When the index is out of range, the buttons keep their previous state.
        /// </summary>
        private void gvSyncHistory_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            try
            {
                int rowIndex = this.gvSyncHistory.GetFocusedDataSourceRowIndex();
                if (rowIndex > -1 && rowIndex < this._syncHistory.Count)
                {
                    QB_SyncHistoryViewModel selectedHistoryItem = this._syncHistory[rowIndex];
                    if (selectedHistoryItem != null)
                    {
                        // A null Type makes Equals throw, and the catch below logs it.
                        this.btnQueryBill.Visible = selectedHistoryItem.Type.Equals("Bill");
                        this.btnUpdateStoreSummary.Visible = selectedHistoryItem.Type.Equals("JournalEntry");
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        /// <summary>
        /// Resends the focused bill record. PushBillModify catches its own exceptions, so this
        /// catch mainly covers the index lookup, and it still closes the QB connection in case one
        /// is open.
        /// </summary>
        private void btnQueryBill_Click(object sender, EventArgs e)
        {
            try
            {
                int rowIndex = this.gvSyncHistory.GetFocusedDataSourceRowIndex();
                if (rowIndex > -1 && rowIndex < this._syncHistory.Count)
                {
                    QB_SyncHistoryViewModel selectedHistoryItem = this._syncHistory[rowIndex];
                    if (selectedHistoryItem != null)
                    {
                        this.PushBillModify(selectedHistoryItem);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                QBDConnection.Close_QBConnection();
            }
        }

        /// <summary>
        /// Re-pushes a bill for a receiving record. It loads the receiving view row whose Id equals
        /// the history PkId, opens a session and checks the vendor. It then queries the existing
        /// bill by the history TxnID and, if the bill is found, sends a modify request carrying the
        /// receiving's current reference number and total. Results go to updatedEntities and are
        /// saved in one call after the try block, so entities created before an exception are still
        /// saved.
        /// </summary>
        private void PushBillModify(QB_SyncHistoryViewModel historyItem)
        {
            // Collects the new history and error-log entities for the single save at the end.
            EntityList<Entity> updatedEntities = new EntityList<Entity>();

            var gpm = GlobalPM.Instance;

            try
            {
                LoggingService.Instance.LogTrace("Bill Modify Sync", $"Starting Resync of Receiving", Settings.Default.LoggingLevel);

                // Reads from the data source before the cache when connected; otherwise the Normal
                // strategy is used.
                QueryStrategy datasourceMode = QueryStrategy.Normal;
                if (GlobalPM.Instance.IsConnected) { datasourceMode = QueryStrategy.DataSourceThenCache; }

                viewQuickBooksReceiving receiving = null;

                LoggingService.Instance.LogTrace("Bill Modify Sync", $"Finding SyncItem for PkId: {historyItem.PkId}", Settings.Default.LoggingLevel);

                using (viewQuickBooksReceivingService syncService = new viewQuickBooksReceivingService())
                {
                    RdbQuery rdbQuery = new RdbQuery(typeof(RT2_5.Models.viewQuickBooksReceiving));
                    // Matches view rows on Id against the history PkId; only the first match is
                    // used.
                    rdbQuery.AddClause(RT2_5.Models.viewQuickBooksReceivingDataRow.IdEntityColumn, EntityQueryOp.EQ, historyItem.PkId);

                    EntityList<RT2_5.Models.viewQuickBooksReceiving> collEntity = syncService.ToEntityList(GlobalPM.Instance.PersistenceManager, LoggingService.Instance, rdbQuery, datasourceMode, Settings.Default.LoggingLevel);
                    receiving = collEntity?.FirstOrDefault();
                }

                // A missing or null-entity receiving ends the method with a trace entry, and no
                // error log is written.
                if (receiving != null && !receiving.IsNullEntity)
                {
                    LoggingService.Instance.LogTrace("Bill Modify Sync", $"Opening QB Session", Settings.Default.LoggingLevel);

                    // The connection is closed after this block whether or not the session
                    // started.
                    if (this.StartQbSession())
                    {
                        LoggingService.Instance.LogTrace("Bill Modify Sync", $"QB Session Started", Settings.Default.LoggingLevel);

                        string vendorListId = string.Empty;
                        // The vendor name is upper-cased and trimmed before the check, and a null
                        // vendor becomes an empty string. On a match, vendorListId is filled
                        // through the ref argument and is sent later as VendorListId.
                        QbCheckResult checkResult = GlobalQB.Instance.CheckVendor(receiving.Vendor?.ToUpper()?.Trim() ?? string.Empty, ref vendorListId);
                        if (checkResult.IsMatch == false)
                        {
                            string errorMsg = $"Vendor Error: {checkResult.ErrorMsg}";
                            // For this error, the company file path set by StartQbSession is
                            // appended to show which host failed to parse.
                            if (errorMsg.Contains("The hostname could not be parsed"))
                            {
                                errorMsg += $", HostName: {HelpClass.QBCompanyFile}";
                            }

                            QB_ErrorLog errorlog = QB_ErrorLog.Create(gpm.PersistenceManager, GlobalQB.Instance.QbCredential.CompanyCode, LoggingService.Instance, Settings.Default.LoggingLevel);
                            errorlog.PkId = receiving.Id.ToString();
                            errorlog.Operation = "Bill";
                            errorlog.SetError(errorMsg);
                            errorlog.Date = DateTime.Now;
                            errorlog.StoreName = receiving.StoreName;
                            errorlog.CustomerName = string.Empty;
                            errorlog.VendorName = receiving.Vendor;
                            errorlog.DocNumber = receiving.ReceivingNum;
                            // A vendor failure records an error under Operation "Bill", and no
                            // bill query is sent.
                            updatedEntities.Add(errorlog);
                        }
                        else
                        {
                            // The same collection is reused for the modify request, so it still
                            // carries TxnId when EditSequence and the other fields are added.
                            NameValueCollection nvc = new NameValueCollection();
                            nvc.Add("TxnId", historyItem.TxnID);
                            // HelpClass.retMessage is shared static state. Each QB call overwrites
                            // it, so Status is read straight after each call.
                            HelpClass.retMessage = QBDBill.Query_QBBill(nvc);
                            LoggingService.Instance.LogTrace("QueryBill RAW REQUEST: " + QBDBill.QBRequest, Settings.Default.LoggingLevel);
                            LoggingService.Instance.LogTrace("QueryBill RAW RESPONSE: " + QBDBill.QBResponse, Settings.Default.LoggingLevel);

                            string status = HelpClass.retMessage["Status"];
                            LoggingService.Instance.LogTrace($"QueryBill Status: " + status, Settings.Default.LoggingLevel);

                            // Only the exact status "Get Bill" continues. Any other status ends
                            // the method with no error log.
                            if (status == "Get Bill")
                            {
                                string editSequence = NameValueUtils.GetValue(HelpClass.retMessage, "EditSequence");
                                LoggingService.Instance.LogTrace($"EditSequence: " + editSequence, Settings.Default.LoggingLevel);
                                // EditSequence and TxnLineID are added only when the query
                                // returned non-blank values.
                                if (!string.IsNullOrWhiteSpace(editSequence))
                                {
                                    nvc.Add("EditSequence", editSequence);
                                }

                                string txnLineId = NameValueUtils.GetValue(HelpClass.retMessage, "TxnLineID");
                                LoggingService.Instance.LogTrace($"TxnLineID: " + txnLineId, Settings.Default.LoggingLevel);
                                if (!string.IsNullOrWhiteSpace(txnLineId))
                                {
                                    nvc.Add("TxnLineID", txnLineId);
                                }

                                nvc.Add("VendorListId", vendorListId);

                                //Push Invoice as RefNumber instead of ReceivingNum
                                string refNumber = (!string.IsNullOrWhiteSpace(receiving.InvoiceNum) && Settings.Default.Bill_PushInvoiceAsRefNum) ? receiving.InvoiceNum : receiving.ReceivingNum;
                                // Spaces are stripped before the special-character filter, so a
                                // value like "RC 100 A" reaches the filter as "RC100A".
                                nvc.Add("RefNumber", HelperClass.clsCommon.RemoveSpecialCharacters(refNumber.Replace(" ", ""), "REFNUMBER"));

                                // A null TotalCost becomes 0. N2 gives two decimals with the
                                // current culture's group separator; for example, 1234.5 becomes
                                // "1,234.50" under an English culture.
                                nvc.Add("TotalCost", receiving.TotalCost.GetValueOrDefault().ToString("N2"));

                                HelpClass.retMessage = QBDBill.Mod_QBBill(nvc);
                                LoggingService.Instance.LogTrace("ModifyBill RAW REQUEST: " + QBDBill.QBRequest, Settings.Default.LoggingLevel);
                                LoggingService.Instance.LogTrace("ModifyBill RAW RESPONSE: " + QBDBill.QBResponse, Settings.Default.LoggingLevel);

                                status = HelpClass.retMessage["Status"];
                                LoggingService.Instance.LogTrace($"ModifyBill Status: " + status, Settings.Default.LoggingLevel);

                                // Success is written as a new history record with Type "Bill
                                // Update"; the focused record is left unchanged.
                                if (status == "Update Bill")
                                {
                                    QB_SyncHistory syncHistory = QB_SyncHistory.Create(gpm.PersistenceManager, gpm.CompanyCode, LoggingService.Instance, Settings.Default.LoggingLevel);
                                    syncHistory.PkId = receiving.Id.ToString();
                                    syncHistory.TxnID = NameValueUtils.GetValue(HelpClass.retMessage, "TxnID");
                                    syncHistory.SyncToken = null;
                                    syncHistory.Type = "Bill Update";
                                    syncHistory.SyncAmount = receiving.TotalCost.GetValueOrDefault();
                                    syncHistory.StoreName = receiving.StoreName;
                                    syncHistory.CustomerName = string.Empty;
                                    syncHistory.VendorName = receiving.Vendor;
                                    syncHistory.DocNumber = receiving.ReceivingNum;
                                    // SyncDate is the receiving date, not the time of this resync.
                                    syncHistory.SyncDate = receiving.ReceiveDateTime;
                                    updatedEntities.Add(syncHistory);
                                }
                                else
                                {
                                    QB_ErrorLog errorlog = QB_ErrorLog.Create(gpm.PersistenceManager, gpm.CompanyCode, LoggingService.Instance, Settings.Default.LoggingLevel);
                                    errorlog.PkId = receiving.Id.ToString();
                                    errorlog.Operation = "Bill Update";
                                    // A failure records the returned status under Operation "Bill
                                    // Update".
                                    errorlog.SetError($"Sync Error: {status}");
                                    errorlog.Date = DateTime.Now;
                                    errorlog.StoreName = receiving.StoreName;
                                    errorlog.CustomerName = string.Empty;
                                    errorlog.VendorName = receiving.Vendor;
                                    errorlog.DocNumber = receiving.ReceivingNum;
                                    updatedEntities.Add(errorlog);
                                }
                            }
                        }
                    }
                    else
                    {
                        LoggingService.Instance.LogTrace("Bill Modify Sync", $"Could Not Start QB Session", Settings.Default.LoggingLevel);
                    }

                    // Runs for both session outcomes; the catch also closes the connection on
                    // exception paths.
                    QBDConnection.Close_QBConnection();
                }
                else
                {
                    LoggingService.Instance.LogTrace("Bill Modify Sync", $"No SyncItem To Resync", Settings.Default.LoggingLevel);
                }
            }
            catch (Exception ex)
            {
                QBDConnection.Close_QBConnection();
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }

            // Runs after the try/catch, so anything collected before an exception is still saved.
            if (updatedEntities.Count > 0)
                gpm.SaveEntitesSafely(updatedEntities, LoggingService.Instance, Settings.Default.LoggingLevel);
        }

        /// <summary>
        /// Re-pushes a journal entry for a store daily summary. It loads the summary row whose PkId
        /// equals the history PkId, opens a session and rebuilds the tender totals for the history
        /// SyncDate. It then queries the existing journal entry by TxnID, builds the modified
        /// journal lines from the view model, and sends them with the sorted line ids. As in
        /// PushBillModify, results go to updatedEntities and are saved after the try block.
        /// </summary>
        private void PushJournalModify(QB_SyncHistoryViewModel historyItem)
        {
            EntityList<Entity> updatedEntities = new EntityList<Entity>();
            var gpm = GlobalPM.Instance;
            var qbService = GlobalQB.Instance;
            var logger = LoggingService.Instance;
            var logLevel = Settings.Default.LoggingLevel;
            // Used as Operation and Type on every record this method writes, so these rows appear
            // in the grid as "JournalEntry Modify" and do not re-show the push button.
            string syncType = "JournalEntry Modify";
            try
            {
                QueryStrategy datasourceMode = QueryStrategy.Normal;
                if (GlobalPM.Instance.IsConnected) { datasourceMode = QueryStrategy.DataSourceThenCache; }

                viewQuickBooksStoreDailySummary syncItem = null;

                using (var viewQuickBooksStoreDailySummaryService = new viewQuickBooksStoreDailySummaryService())
                {
                    GlobalPM.Instance.CheckIsConnected();
                    RdbQuery rdbQuery = new RdbQuery(typeof(RT2_5.Models.viewQuickBooksStoreDailySummary));
                    // Matches on PkId, unlike the bill path, which matches on Id.
                    rdbQuery.AddClause(RT2_5.Models.viewQuickBooksStoreDailySummaryDataRow.PkIdEntityColumn, EntityQueryOp.EQ, historyItem.PkId);
                    EntityList<RT2_5.Models.viewQuickBooksStoreDailySummary> collEntity = viewQuickBooksStoreDailySummaryService.ToEntityList(GlobalPM.Instance.PersistenceManager, LoggingService.Instance, rdbQuery, datasourceMode, Settings.Default.LoggingLevel);
                    syncItem = collEntity?.FirstOrDefault();
                }

                if (syncItem != null && !syncItem.IsNullEntity)
                {
                    if (this.StartQbSession())
                    {
                        // Starts empty; TxnId and the later fields are added only after the tender
                        // totals are built.
                        NameValueCollection nvc = new NameValueCollection();
                        // Filled by AccountInfoJournal and sent as the JournalLineMod value.
                        System.Text.StringBuilder journalLineMod = new System.Text.StringBuilder();
                        // Wraps the summary and receives the tender totals computed below before
                        // AccountInfoJournal reads it.
                        viewQuickBooksStoreDailySummaryViewModel viewModel = new viewQuickBooksStoreDailySummaryViewModel(syncItem);
                        using (EntityServices.Services.viewQuickBooksTenderService tenderService = new EntityServices.Services.viewQuickBooksTenderService())
                        {
                            GlobalPM.Instance.CheckIsConnected();
                            viewQuickBooksTenderSearchDTO searchDTO = new viewQuickBooksTenderSearchDTO(syncItem.CompanyCode);
                            searchDTO.DateRangeStart = historyItem.SyncDate;
                            // Covers one calendar day, from SyncDate to the last millisecond
                            // before the next day; with no SyncDate, both bounds are null.
                            searchDTO.DateRangeEnd = historyItem.SyncDate.HasValue ? historyItem.SyncDate.Value.AddDays(1).AddMilliseconds(-1) : (DateTime?)null;
                            // Always uses the Normal strategy, unlike the summary lookup above.
                            EntityList<viewQuickBooksTender> viewEntityList = tenderService.SearchBy(GlobalPM.Instance.PersistenceManager, searchDTO, LoggingService.Instance, QueryStrategy.Normal, logLevel);

                            // Tenders of the summary's store are summed per calendar day. Rows
                            // without a TenderTimeStamp are left out of every total, including the
                            // Custom remainder.
                            var groupSummaried = viewEntityList.Where(w => w.TenderTimeStamp.HasValue && w.StoreName == syncItem.StoreName).GroupBy(x => new { x.StoreName, x.TenderTimeStamp.Value.Date });
                            foreach (var group in groupSummaried)
                            {
                                // Each group holds a single store and date, so Min and Max just
                                // read the group key.
                                var storeName = group.Min(m => m.StoreName);
                                var date = group.Max(m => m.TenderTimeStamp.Value.Date);
                                var tenderTotal = group.Sum(s => s.Amount.GetValueOrDefault());

                                // TenderType is compared with Equals on the exact string, so a
                                // null TenderType in a group throws and sends the method to its
                                // catch. Each bucket takes its credit and debit accounts from
                                // ConfigVM.
                                var tenderCash = new TenderTotalsViewModel("CASH", group.Where(w => w.TenderType.Equals("CASH")).Sum(s => s.Amount.GetValueOrDefault()))
                                {
                                    CreditAccountId = GlobalQB.Instance.ConfigVM.CashCreditAccountId,
                                    CreditAccountName = GlobalQB.Instance.ConfigVM.CashCreditAccountName,
                                    DebitAccountId = GlobalQB.Instance.ConfigVM.CashDebitAccountId,
                                    DebitAccountName = GlobalQB.Instance.ConfigVM.CashDebitAccountName
                                };

                                // This bucket merges two type strings, "CREDIT CARD" and
                                // "CREDIT/DEBIT".
                                var tenderCredit = new TenderTotalsViewModel("CREDIT CARD", group.Where(w => w.TenderType.Equals("CREDIT CARD") || w.TenderType.Equals("CREDIT/DEBIT")).Sum(s => s.Amount.GetValueOrDefault()))
                                {
                                    CreditAccountId = GlobalQB.Instance.ConfigVM.EpsCreditAccountId,
                                    CreditAccountName = GlobalQB.Instance.ConfigVM.EpsCreditAccountName,
                                    DebitAccountId = GlobalQB.Instance.ConfigVM.EpsDebitAccountId,
                                    DebitAccountName = GlobalQB.Instance.ConfigVM.EpsDebitAccountName
                                };

                                var tenderCheck = new TenderTotalsViewModel("CHECK", group.Where(w => w.TenderType.Equals("CHECK")).Sum(s => s.Amount.GetValueOrDefault()))
                                {
                                    CreditAccountId = GlobalQB.Instance.ConfigVM.CheckCreditAccountId,
                                    CreditAccountName = GlobalQB.Instance.ConfigVM.CheckCreditAccountName,
                                    DebitAccountId = GlobalQB.Instance.ConfigVM.CheckDebitAccountId,
                                    DebitAccountName = GlobalQB.Instance.ConfigVM.CheckDebitAccountName
                                };

                                var tenderStoreCredit = new TenderTotalsViewModel("STORE CREDIT", group.Where(w => w.TenderType.Equals("STORE CREDIT")).Sum(s => s.Amount.GetValueOrDefault()))
                                {
                                    CreditAccountId = GlobalQB.Instance.ConfigVM.StoreCreditCreditAccountId,
                                    CreditAccountName = GlobalQB.Instance.ConfigVM.StoreCreditCreditAccountName,
                                    DebitAccountId = GlobalQB.Instance.ConfigVM.StoreCreditDebitAccountId,
                                    DebitAccountName = GlobalQB.Instance.ConfigVM.StoreCreditDebitAccountName
                                };

                                var tenderGiftCard = new TenderTotalsViewModel("GIFT CARD", group.Where(w => w.TenderType.Equals("GIFT CARD")).Sum(s => s.Amount.GetValueOrDefault()))
                                {
                                    CreditAccountId = GlobalQB.Instance.ConfigVM.GiftCardCreditAccountId,
                                    CreditAccountName = GlobalQB.Instance.ConfigVM.GiftCardCreditAccountName,
                                    DebitAccountId = GlobalQB.Instance.ConfigVM.GiftCardDebitAccountId,
                                    DebitAccountName = GlobalQB.Instance.ConfigVM.GiftCardDebitAccountName
                                };

                                var tenderAR = new TenderTotalsViewModel("AR CHARGE", group.Where(w => w.TenderType.Equals("AR CHARGE")).Sum(s => s.Amount.GetValueOrDefault()))
                                {
                                    CreditAccountId = GlobalQB.Instance.ConfigVM.ArChargeCreditAccountId,
                                    CreditAccountName = GlobalQB.Instance.ConfigVM.ArChargeCreditAccountName,
                                    DebitAccountId = GlobalQB.Instance.ConfigVM.ArChargeDebitAccountId,
                                    DebitAccountName = GlobalQB.Instance.ConfigVM.ArChargeDebitAccountName
                                };

                                // Whatever the named buckets do not cover goes to Custom. For
                                // example, a total of 500 with cash 200, credit 150, check 50 and
                                // the rest 0 gives a Custom amount of 100.
                                var totalUnaccountedFor = tenderTotal - tenderCash.Amount - tenderCredit.Amount - tenderCheck.Amount - tenderStoreCredit.Amount - tenderGiftCard.Amount - tenderAR.Amount;
                                var customTender = new TenderTotalsViewModel("Custom", totalUnaccountedFor)
                                {
                                    CreditAccountId = GlobalQB.Instance.ConfigVM.CustomTenderCreditAccountId,
                                    CreditAccountName = GlobalQB.Instance.ConfigVM.CustomTenderCreditAccountName,
                                    DebitAccountId = GlobalQB.Instance.ConfigVM.CustomTenderDebitAccountId,
                                    DebitAccountName = GlobalQB.Instance.ConfigVM.CustomTenderDebitAccountName
                                };

                                // The breakdown lists the six named buckets first, then Custom.
                                List<TenderTotalsViewModel> tenderTotalsList = new List<TenderTotalsViewModel>() { tenderCash, tenderCredit, tenderCheck, tenderStoreCredit, tenderGiftCard, tenderAR, customTender };

                                // These are assigned inside the loop. When the tender rows span
                                // several days, each pass replaces the last, and the view model
                                // keeps the values of the final group.
                                viewModel.TendersCollected = tenderTotal;
                                viewModel.TendersBreakdown = tenderTotalsList;
                            }

                            // Drops the fetched tender entities from the PersistenceManager once
                            // their totals are taken, before any save runs.
                            GlobalPM.Instance.PersistenceManager.RemoveEntities(viewEntityList);
                        }

                        nvc.Add("TxnId", historyItem.TxnID);
                        // Shares HelpClass.retMessage with the other QB calls, as in the bill
                        // path.
                        HelpClass.retMessage = QBDJounralEntry.Query_QBJournalEntry(nvc);
                        GlobalQB.Instance.LogTrace("", "QueryJournal RAW REQUEST: " + QBDJounralEntry.QBRequest, Settings.Default.LoggingLevel);
                        LoggingService.Instance.LogTrace("QueryJournal RAW RESPONSE: " + QBDJounralEntry.QBResponse, Settings.Default.LoggingLevel);

                        string status = HelpClass.retMessage["Status"];
                        LoggingService.Instance.LogTrace($"QueryJournal Status: " + status, Settings.Default.LoggingLevel);

                        // Only the exact status "Get Journal" continues; any other status writes a
                        // "Query Error" log.
                        if (status == "Get Journal")
                        {
                            string editSequence = NameValueUtils.GetValue(HelpClass.retMessage, "EditSequence");
                            LoggingService.Instance.LogTrace($"EditSequence: " + editSequence, Settings.Default.LoggingLevel);
                            if (!string.IsNullOrWhiteSpace(editSequence))
                            {
                                nvc.Add("EditSequence", editSequence);
                            }

                            List<string> txnLineIdList = new List<string>();
                            string txnLineId = NameValueUtils.GetValue(HelpClass.retMessage, "TxnLineID");
                            if (!string.IsNullOrWhiteSpace(txnLineId))
                            {
                                // The comma-separated line ids are split and sorted as strings.
                                // For example, "3,1,2" becomes 1, 2, 3, and "10" would sort before
                                // "2".
                                txnLineIdList = txnLineId.Split(',')
                                                 .OrderBy(x => x)
                                                 .ToList();
                            }
                            LoggingService.Instance.LogTrace(string.Format("txnLineIdList Count: {0}", txnLineIdList.Count), Settings.Default.LoggingLevel);

                            // Builds the journal lines from the view model into journalLineMod. A
                            // mismatch records an item error, and nothing is sent.
                            QbCheckResult checkResult = qbService.AccountInfoJournal(viewModel, ref journalLineMod);
                            if (checkResult.IsMatch == false)
                            {
                                QB_ErrorLog errorlog = QB_ErrorLog.Create(gpm.PersistenceManager, GlobalQB.Instance.QbCredential.CompanyCode, logger, logLevel);
                                errorlog.PkId = viewModel.PkId.ToString();
                                errorlog.Operation = syncType;
                                errorlog.SetError($"Item Error: {checkResult.ErrorMsg}");
                                errorlog.Date = DateTime.Now;
                                errorlog.StoreName = viewModel.StoreName;
                                errorlog.CustomerName = string.Empty;
                                errorlog.VendorName = string.Empty;
                                errorlog.DocNumber = "Store Summary";
                                updatedEntities.Add(errorlog);

                                HelpClass.WriteErrorLogs($"Resync Journal Entry - Item Error: {status}");
                            }
                            else
                            {
                                LoggingService.Instance.LogTrace($"ItemInfo Text: " + journalLineMod.ToString(), Settings.Default.LoggingLevel);
                                nvc.Add("JournalLineMod", journalLineMod.ToString());
                                // The line ids go as a separate argument, not through the
                                // collection.
                                HelpClass.retMessage = QBDJounralEntry.Modify_QBJournalEntry(nvc, txnLineIdList);
                                LoggingService.Instance.LogTrace($"ModifyBill Build Log: " + QBDJounralEntry.BuildXmlLog, Settings.Default.LoggingLevel);
                                LoggingService.Instance.LogTrace("ModifyBill RAW REQUEST: " + QBDJounralEntry.QBRequest, Settings.Default.LoggingLevel);
                                LoggingService.Instance.LogTrace("ModifyBill RAW RESPONSE: " + QBDJounralEntry.QBResponse, Settings.Default.LoggingLevel);

                                status = HelpClass.retMessage["Status"];
                                LoggingService.Instance.LogTrace($"ModifyBill Status: " + status, Settings.Default.LoggingLevel);

                                // Success writes a new history record. Its amount is the summary's
                                // TransactionTotal, with null becoming 0.
                                if (status == "Update Journal")
                                {
                                    QB_SyncHistory syncHistory = QB_SyncHistory.Create(gpm.PersistenceManager, gpm.CompanyCode, LoggingService.Instance, Settings.Default.LoggingLevel);
                                    syncHistory.PkId = syncItem.PkId.ToString();
                                    syncHistory.TxnID = NameValueUtils.GetValue(HelpClass.retMessage, "TxnID");
                                    syncHistory.SyncToken = null;
                                    syncHistory.Type = syncType;
                                    syncHistory.SyncAmount = syncItem.TransactionTotal.GetValueOrDefault();
                                    syncHistory.StoreName = syncItem.StoreName;
                                    syncHistory.CustomerName = string.Empty;
                                    syncHistory.VendorName = string.Empty;
                                    syncHistory.DocNumber = "Store Summary";
                                    // EndDate is a string. When it does not parse, TryParse leaves
                                    // endDate at DateTime.MinValue, and that value becomes
                                    // SyncDate.
                                    DateTime.TryParse(syncItem.EndDate, out DateTime endDate);
                                    syncHistory.SyncDate = endDate;
                                    updatedEntities.Add(syncHistory);

                                    HelpClass.WriteErrorLogs($"Resync Journal Entry - Update Success");
                                }
                                else
                                {
                                    QB_ErrorLog errorlog = QB_ErrorLog.Create(gpm.PersistenceManager, gpm.CompanyCode, LoggingService.Instance, Settings.Default.LoggingLevel);
                                    errorlog.PkId = syncItem.PkId.ToString();
                                    errorlog.Operation = syncType;
                                    errorlog.SetError($"Update Error: {status}");
                                    errorlog.Date = DateTime.Now;
                                    errorlog.StoreName = syncItem.StoreName;
                                    errorlog.CustomerName = string.Empty;
                                    errorlog.VendorName = string.Empty;
                                    errorlog.DocNumber = "Store Summary";
                                    updatedEntities.Add(errorlog);

                                    HelpClass.WriteErrorLogs($"Resync Journal Entry - Update Error: {status}");
                                }
                            }
                        }
                        else
                        {
                            QB_ErrorLog errorlog = QB_ErrorLog.Create(gpm.PersistenceManager, gpm.CompanyCode, LoggingService.Instance, Settings.Default.LoggingLevel);
                            errorlog.PkId = syncItem.PkId.ToString();
                            errorlog.Operation = syncType;
                            errorlog.SetError($"Query Error: {status}");
                            errorlog.Date = DateTime.Now;
                            errorlog.StoreName = syncItem.StoreName;
                            errorlog.CustomerName = string.Empty;
                            errorlog.VendorName = string.Empty;
                            errorlog.DocNumber = "Store Summary";
                            updatedEntities.Add(errorlog);
                        }
                    }
                    else
                    {
                        // A failed session start writes only a file log entry, with no error-log
                        // entity.
                        HelpClass.WriteErrorLogs($"Resync Journal Entry - Could Not Start QB Session");
                    }

                    QBDConnection.Close_QBConnection();
                }
                else
                {
                    // A missing or null-entity summary writes only a file log entry.
                    HelpClass.WriteErrorLogs($"Resync Journal Entry - Invalid Sync Item");
                }
            }
            catch (Exception ex)
            {
                QBDConnection.Close_QBConnection();
                HelpClass.WriteErrorLogs($"Resync Journal Entry Exception 2 - {ex.Message}");
                HelpClass.WriteErrorLogs($"Resync Journal Entry Exception StackTrace - {ex.StackTrace}");
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }

            if (updatedEntities.Count > 0)
            {
                // Checked again before saving because the QB work above can take time; then every
                // collected entity is saved in one call.
                GlobalPM.Instance.CheckIsConnected();
                gpm.SaveEntitesSafely(updatedEntities, LoggingService.Instance, Settings.Default.LoggingLevel);
            }
        }

        /// <summary>
        /// Opens a QB session for this form using the company's first QBD_Config row. Returns true
        /// only when GlobalQB.Instance.StartQbSession succeeds. A missing config, a session still
        /// set after NullCurrentSession, a failed start or an early exception all give false.
        /// </summary>
        public bool StartQbSession()
        {
            bool success = false;
            try
            {
                QBD_Config qbConfig = null;

                // Uses the same strategy rule as the push methods: data source before cache only
                // when connected.
                QueryStrategy datasourceMode = QueryStrategy.Normal;
                if (GlobalPM.Instance.IsConnected) { datasourceMode = QueryStrategy.DataSourceThenCache; }

                using (QBD_ConfigService qbService = new QBD_ConfigService())
                {
                    EntityServices.DTO.QBD_ConfigSearchDTO searchDTO = new EntityServices.DTO.QBD_ConfigSearchDTO(GlobalPM.Instance.CompanyCode);

                    EntityList<QBD_Config> configs = qbService.SearchBy(
                        GlobalPM.Instance.PersistenceManager,
                        searchDTO,
                        LoggingService.Instance,
                        datasourceMode,
                        Settings.Default.LoggingLevel);

                    if (configs != null && configs.Count > 0)
                    {
                        // Only the first config is used when several exist.
                        qbConfig = configs.FirstOrDefault();
                    }

                }

                if (qbConfig == null || qbConfig.IsNullEntity)
                {
                    success = false;
                }
                else
                {
                    // Path and Version replace the HelpClass values only when non-blank; blank
                    // fields keep whatever was set before.
                    if (!string.IsNullOrWhiteSpace(qbConfig.Path))
                    {
                        HelpClass.QBCompanyFile = qbConfig.Path;
                    }
                    if (!string.IsNullOrWhiteSpace(qbConfig.Version))
                    {
                        HelpClass.QBVersion = qbConfig.Version;
                    }

                    LoggingService.Instance.LogTrace("QB File: " + HelpClass.QBCompanyFile + Environment.NewLine + "QB Version: " + HelpClass.QBVersion, Settings.Default.LoggingLevel);

                    // Any open connection is closed and the current session cleared before a new
                    // one is started.
                    QBDConnection.Close_QBConnection();

                    HelpClass.NullCurrentSession();
                    // If oSession is still set after clearing, no start is attempted and false is
                    // returned.
                    if (HelpClass.oSession == null)
                    {
                        // The string passed here identifies this form to the start routine.
                        if (GlobalQB.Instance.StartQbSession("SyncHistoryForm"))
                        {
                            success = true;
                        }
                        else
                        {
                            // On failure, the status from the shared retMessage is written to the
                            // file log.
                            HelpClass.WriteErrorLogs(string.Concat("Start QBSession :", HelpClass.retMessage["Status"].ToString()));
                            Console.WriteLine(HelpClass.retMessage["Status"].ToString(), "E");
                            success = false;
                        }

                        QBDConnection.Close_QBConnection();
                    }
                }

                return success;
            }
            catch (Exception ex)
            {
                QBDConnection.Close_QBConnection();
                HelpClass.WriteErrorLogs(string.Concat("form:QBDesktopConfig; Function :StartQbSession. Message:", ex.Message));
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                // Returns the value reached before the exception, which can be true if the
                // exception came from the final close.
                return success;
            }
        }

        /// <summary>
        /// Resends the focused journal record. When nothing usable is focused, it writes "Invalid
        /// Index" or "Invalid History Item" to the file log.
        /// </summary>
        private void btnUpdateStoreSummary_Click(object sender, EventArgs e)
        {
            try
            {
                int rowIndex = this.gvSyncHistory.GetFocusedDataSourceRowIndex();
                if (rowIndex > -1 && rowIndex < this._syncHistory.Count)
                {
                    QB_SyncHistoryViewModel selectedHistoryItem = this._syncHistory[rowIndex];
                    if (selectedHistoryItem != null)
                    {
                        this.PushJournalModify(selectedHistoryItem);
                    }
                    else
                    {
                        HelpClass.WriteErrorLogs("Resync Journal Entry - Invalid History Item");
                    }
                }
                else
                {
                    HelpClass.WriteErrorLogs("Resync Journal Entry - Invalid Index");
                }
            }
            catch (Exception ex)
            {
                HelpClass.WriteErrorLogs($"Resync Journal Entry Exception 1 - {ex.Message}");
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                QBDConnection.Close_QBConnection();
            }
        }

        /// <summary>
        /// Releases the designer components before base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the form: the grid sits in the left column, and the date group and buttons are
        /// stacked in the right. The grid is bound to bsSyncHistory and sorted ascending by
        /// CreateDate, and the TxnID column exists but stays hidden. Both push buttons start
        /// hidden, and the refresh, push and focus handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QbSyncHistoryForm));
            this.bsSyncHistory = new System.Windows.Forms.BindingSource(this.components);
            this.tablePanel2 = new DevExpress.Utils.Layout.TablePanel();
            this.stackPanel3 = new DevExpress.Utils.Layout.StackPanel();
            this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
            this.dateEnd = new DevExpress.XtraEditors.DateEdit();
            this.dateStart = new DevExpress.XtraEditors.DateEdit();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.btnRefreshSyncHistory = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
            this.btnQueryBill = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
            this.btnUpdateStoreSummary = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
            this.gcSyncHistory = new DevExpress.XtraGrid.GridControl();
            this.gvSyncHistory = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colCreateDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colPkId = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTxnID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSyncAmount = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colStoreName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCustomerName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colVendorName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDocNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSyncDate = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.bsSyncHistory)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tablePanel2)).BeginInit();
            this.tablePanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.stackPanel3)).BeginInit();
            this.stackPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
            this.groupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dateEnd.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateEnd.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateStart.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateStart.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcSyncHistory)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvSyncHistory)).BeginInit();
            this.SuspendLayout();
            // 
            // bsSyncHistory
            // 
            this.bsSyncHistory.DataSource = typeof(EntityServices.ViewModels.QB_SyncHistoryViewModel);
            // 
            // tablePanel2
            // 
            this.tablePanel2.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 55F),
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 240F)});
            this.tablePanel2.Controls.Add(this.stackPanel3);
            this.tablePanel2.Controls.Add(this.gcSyncHistory);
            this.tablePanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tablePanel2.Location = new System.Drawing.Point(0, 0);
            this.tablePanel2.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tablePanel2.Name = "tablePanel2";
            this.tablePanel2.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 26F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 26F)});
            this.tablePanel2.Size = new System.Drawing.Size(921, 432);
            this.tablePanel2.TabIndex = 1;
            // 
            // stackPanel3
            // 
            this.tablePanel2.SetColumn(this.stackPanel3, 1);
            this.stackPanel3.Controls.Add(this.groupControl1);
            this.stackPanel3.Controls.Add(this.btnRefreshSyncHistory);
            this.stackPanel3.Controls.Add(this.btnQueryBill);
            this.stackPanel3.Controls.Add(this.btnUpdateStoreSummary);
            this.stackPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.stackPanel3.LayoutDirection = DevExpress.Utils.Layout.StackPanelLayoutDirection.TopDown;
            this.stackPanel3.Location = new System.Drawing.Point(684, 28);
            this.stackPanel3.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.stackPanel3.Name = "stackPanel3";
            this.tablePanel2.SetRow(this.stackPanel3, 1);
            this.stackPanel3.Size = new System.Drawing.Size(234, 402);
            this.stackPanel3.TabIndex = 1;
            // 
            // groupControl1
            // 
            this.groupControl1.Controls.Add(this.dateEnd);
            this.groupControl1.Controls.Add(this.dateStart);
            this.groupControl1.Controls.Add(this.labelControl2);
            this.groupControl1.Controls.Add(this.labelControl1);
            this.groupControl1.Location = new System.Drawing.Point(22, 2);
            this.groupControl1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Size = new System.Drawing.Size(189, 76);
            this.groupControl1.TabIndex = 3;
            this.groupControl1.Text = "Date Range";
            // 
            // dateEnd
            // 
            this.dateEnd.EditValue = null;
            this.dateEnd.Location = new System.Drawing.Point(38, 44);
            this.dateEnd.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.dateEnd.Name = "dateEnd";
            this.dateEnd.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dateEnd.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dateEnd.Size = new System.Drawing.Size(141, 20);
            this.dateEnd.TabIndex = 3;
            // 
            // dateStart
            // 
            this.dateStart.EditValue = null;
            this.dateStart.Location = new System.Drawing.Point(38, 21);
            this.dateStart.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.dateStart.Name = "dateStart";
            this.dateStart.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dateStart.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.dateStart.Size = new System.Drawing.Size(141, 20);
            this.dateStart.TabIndex = 2;
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(9, 47);
            this.labelControl2.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(18, 13);
            this.labelControl2.TabIndex = 1;
            this.labelControl2.Text = "End";
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(9, 24);
            this.labelControl1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(24, 13);
            this.labelControl1.TabIndex = 0;
            this.labelControl1.Text = "Start";
            // 
            // btnRefreshSyncHistory
            // 
            this.btnRefreshSyncHistory.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            this.btnRefreshSyncHistory.Appearance.Options.UseBackColor = true;
            this.btnRefreshSyncHistory.Location = new System.Drawing.Point(31, 82);
            this.btnRefreshSyncHistory.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.btnRefreshSyncHistory.Name = "btnRefreshSyncHistory";
            this.btnRefreshSyncHistory.Size = new System.Drawing.Size(171, 23);
            this.btnRefreshSyncHistory.TabIndex = 2;
            this.btnRefreshSyncHistory.Text = "Refresh Data";
            this.btnRefreshSyncHistory.Click += new System.EventHandler(this.btnRefreshSyncHistory_Click);
            // 
            // btnQueryBill
            // 
            this.btnQueryBill.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            this.btnQueryBill.Appearance.Options.UseBackColor = true;
            this.btnQueryBill.Location = new System.Drawing.Point(31, 109);
            this.btnQueryBill.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.btnQueryBill.Name = "btnQueryBill";
            this.btnQueryBill.Size = new System.Drawing.Size(171, 23);
            this.btnQueryBill.TabIndex = 4;
            this.btnQueryBill.Text = "Push Modified Bill";
            this.btnQueryBill.Visible = false;
            this.btnQueryBill.Click += new System.EventHandler(this.btnQueryBill_Click);
            // 
            // btnUpdateStoreSummary
            // 
            this.btnUpdateStoreSummary.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            this.btnUpdateStoreSummary.Appearance.Options.UseBackColor = true;
            this.btnUpdateStoreSummary.Location = new System.Drawing.Point(31, 136);
            this.btnUpdateStoreSummary.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.btnUpdateStoreSummary.Name = "btnUpdateStoreSummary";
            this.btnUpdateStoreSummary.Size = new System.Drawing.Size(171, 23);
            this.btnUpdateStoreSummary.TabIndex = 5;
            this.btnUpdateStoreSummary.Text = "Push Store Summary Update";
            this.btnUpdateStoreSummary.Visible = false;
            this.btnUpdateStoreSummary.Click += new System.EventHandler(this.btnUpdateStoreSummary_Click);
            // 
            // gcSyncHistory
            // 
            this.tablePanel2.SetColumn(this.gcSyncHistory, 0);
            this.gcSyncHistory.DataSource = this.bsSyncHistory;
            this.gcSyncHistory.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcSyncHistory.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.gcSyncHistory.Location = new System.Drawing.Point(3, 28);
            this.gcSyncHistory.MainView = this.gvSyncHistory;
            this.gcSyncHistory.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.gcSyncHistory.Name = "gcSyncHistory";
            this.tablePanel2.SetRow(this.gcSyncHistory, 1);
            this.gcSyncHistory.ShowOnlyPredefinedDetails = true;
            this.gcSyncHistory.Size = new System.Drawing.Size(675, 402);
            this.gcSyncHistory.TabIndex = 0;
            this.gcSyncHistory.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvSyncHistory});
            // 
            // gvSyncHistory
            // 
            this.gvSyncHistory.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colCreateDate,
            this.colPkId,
            this.colTxnID,
            this.colType,
            this.colSyncAmount,
            this.colStoreName,
            this.colCustomerName,
            this.colVendorName,
            this.colDocNumber,
            this.colSyncDate});
            this.gvSyncHistory.DetailHeight = 268;
            this.gvSyncHistory.GridControl = this.gcSyncHistory;
            this.gvSyncHistory.Name = "gvSyncHistory";
            this.gvSyncHistory.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colCreateDate, DevExpress.Data.ColumnSortOrder.Ascending)});
            this.gvSyncHistory.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gvSyncHistory_FocusedRowChanged);
            // 
            // colCreateDate
            // 
            this.colCreateDate.DisplayFormat.FormatString = "g";
            this.colCreateDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colCreateDate.FieldName = "CreateDate";
            this.colCreateDate.MinWidth = 17;
            this.colCreateDate.Name = "colCreateDate";
            this.colCreateDate.OptionsColumn.AllowEdit = false;
            this.colCreateDate.Visible = true;
            this.colCreateDate.VisibleIndex = 0;
            this.colCreateDate.Width = 64;
            // 
            // colPkId
            // 
            this.colPkId.FieldName = "PkId";
            this.colPkId.MinWidth = 17;
            this.colPkId.Name = "colPkId";
            this.colPkId.OptionsColumn.AllowEdit = false;
            this.colPkId.Visible = true;
            this.colPkId.VisibleIndex = 1;
            this.colPkId.Width = 64;
            // 
            // colTxnID
            // 
            this.colTxnID.FieldName = "TxnID";
            this.colTxnID.MinWidth = 17;
            this.colTxnID.Name = "colTxnID";
            this.colTxnID.OptionsColumn.AllowEdit = false;
            this.colTxnID.Width = 64;
            // 
            // colType
            // 
            this.colType.FieldName = "Type";
            this.colType.MinWidth = 17;
            this.colType.Name = "colType";
            this.colType.OptionsColumn.AllowEdit = false;
            this.colType.Visible = true;
            this.colType.VisibleIndex = 2;
            this.colType.Width = 64;
            // 
            // colSyncAmount
            // 
            this.colSyncAmount.FieldName = "SyncAmount";
            this.colSyncAmount.MinWidth = 17;
            this.colSyncAmount.Name = "colSyncAmount";
            this.colSyncAmount.OptionsColumn.AllowEdit = false;
            this.colSyncAmount.Visible = true;
            this.colSyncAmount.VisibleIndex = 3;
            this.colSyncAmount.Width = 64;
            // 
            // colStoreName
            // 
            this.colStoreName.FieldName = "StoreName";
            this.colStoreName.MinWidth = 17;
            this.colStoreName.Name = "colStoreName";
            this.colStoreName.OptionsColumn.AllowEdit = false;
            this.colStoreName.Visible = true;
            this.colStoreName.VisibleIndex = 4;
            this.colStoreName.Width = 64;
            // 
            // colCustomerName
            // 
            this.colCustomerName.FieldName = "CustomerName";
            this.colCustomerName.MinWidth = 17;
            this.colCustomerName.Name = "colCustomerName";
            this.colCustomerName.OptionsColumn.AllowEdit = false;
            this.colCustomerName.Visible = true;
            this.colCustomerName.VisibleIndex = 5;
            this.colCustomerName.Width = 64;
            // 
            // colVendorName
            // 
            this.colVendorName.FieldName = "VendorName";
            this.colVendorName.MinWidth = 17;
            this.colVendorName.Name = "colVendorName";
            this.colVendorName.OptionsColumn.AllowEdit = false;
            this.colVendorName.Visible = true;
            this.colVendorName.VisibleIndex = 6;
            this.colVendorName.Width = 64;
            // 
            // colDocNumber
            // 
            this.colDocNumber.FieldName = "DocNumber";
            this.colDocNumber.MinWidth = 17;
            this.colDocNumber.Name = "colDocNumber";
            this.colDocNumber.OptionsColumn.AllowEdit = false;
            this.colDocNumber.Visible = true;
            this.colDocNumber.VisibleIndex = 7;
            this.colDocNumber.Width = 64;
            // 
            // colSyncDate
            // 
            this.colSyncDate.FieldName = "SyncDate";
            this.colSyncDate.MinWidth = 17;
            this.colSyncDate.Name = "colSyncDate";
            this.colSyncDate.OptionsColumn.AllowEdit = false;
            this.colSyncDate.Visible = true;
            this.colSyncDate.VisibleIndex = 8;
            this.colSyncDate.Width = 64;
            // 
            // QbSyncHistoryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(921, 432);
            this.Controls.Add(this.tablePanel2);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("QbSyncHistoryForm.IconOptions.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "QbSyncHistoryForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "QbSyncHistory";
            ((System.ComponentModel.ISupportInitialize)(this.bsSyncHistory)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tablePanel2)).EndInit();
            this.tablePanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.stackPanel3)).EndInit();
            this.stackPanel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
            this.groupControl1.ResumeLayout(false);
            this.groupControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dateEnd.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateEnd.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateStart.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateStart.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcSyncHistory)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvSyncHistory)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
