using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using EntityServices.DTO;
using EntityServices.Services;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using IdeaBlade.Util;
using QBDCls;
using QBDCls.QBClass;
using RT2_5.Models;
using RT2_5.Models.Unmapped;
using RT_QbDesktopLink.Properties;
using RT_QbDesktopLink.QBDesktopClasses;
using RT_QbDesktopLink.QBDesktopClasses.HelperClass;
using RT_QbDesktopLink.ViewModels;

namespace RT_QbDesktopLink
{
    public partial class MainForm : DevExpress.XtraEditors.XtraForm
    {
        #region Startup fields
        /// <summary>
        /// The licence file's encryption key is not part of this source; the licence check runs
        /// with this empty key.
        /// </summary>
        private const string EncryptionKey = "";

        /// <summary>
        /// The folder of the licence file, beside the Logs folder under the working folder.
        /// </summary>
        private readonly string _licenseDir = Path.Combine(Environment.CurrentDirectory, "License");

        private StartupResult _startUpResult;
        private LicenseInfo _license;
        private CompanyResponse _companyResponse;
        private IdeaBladeConfig _config;
        #endregion

        /// <summary>
        /// Set at the end of a complete Load; until then timer ticks are skipped and the tray icon is
        /// left alone.
        /// </summary>
        private bool _loadDone = false;
        private int _memoryLogCount = 0;
        private bool _arDue30Days = false;

        // Request buffers of the bill pushes; each push clears them first.
        private NameValueCollection retData = new NameValueCollection();
        private StringBuilder ItemInfo = new StringBuilder();

        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The hours of the day for the enabled-hours lookups: the value is the hour as a long, the
        /// text is the hour on the clock. Each lookup gets its own list.
        /// </summary>
        private static List<KeyValuePair<long, string>> HoursOfDay() =>
            Enumerable.Range(0, 24).Select(h => new KeyValuePair<long, string>(h, DateTime.Today.AddHours(h).ToString("h tt"))).ToList();

        /// <summary>
        /// Loads this company's QuickBooks link settings, creating them when there are none (as the
        /// configuration form does; a new one is not saved here). GlobalQB gets the same two objects,
        /// so edits made by either side are the ones saved. The names the view model does not load are
        /// filled from the store's QuickBooks lists, and the company file and version go to HelpClass
        /// for the next session (a blank value keeps what HelpClass holds).
        /// </summary>
        private void LoadQBDConfig()
        {
            try
            {
                QBD_Config config = null;
                using (QBD_ConfigService theService = new QBD_ConfigService())
                {
                    GlobalPM.Instance.CheckIsConnected();
                    QBD_ConfigSearchDTO theDto = new QBD_ConfigSearchDTO(GlobalPM.Instance.CompanyCode);
                    config = theService.SearchBy(GlobalPM.Instance.PersistenceManager, theDto, LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), Settings.Default.LoggingLevel)?.FirstOrDefault();
                }

                if (config == null || config.IsNullEntity)
                {
                    config = QBD_Config.Create(GlobalPM.Instance.PersistenceManager, GlobalPM.Instance.CompanyCode, LoggingService.Instance, Settings.Default.LoggingLevel);
                    config.LastSyncArTime = DateTime.Now;
                    config.LastSyncBillTime = DateTime.Now;
                    config.LastSyncInvoiceTime = DateTime.Now;
                    config.LastPaymentTime = DateTime.Now;
                    config.LastBillPaymentTime = DateTime.Now;
                }

                qbCredential = config;
                _configVM = new QBD_ConfigViewModel(qbCredential);
                GlobalQB.Instance.QbCredential = qbCredential;
                GlobalQB.Instance.ConfigVM = _configVM;
                GlobalQB.Instance.LoadConfigNames();

                if (!string.IsNullOrWhiteSpace(qbCredential.Path))
                {
                    HelpClass.QBCompanyFile = qbCredential.Path;
                }
                if (!string.IsNullOrWhiteSpace(qbCredential.Version))
                {
                    HelpClass.QBVersion = qbCredential.Version;
                }

                // The configuration dialog stores this choice on the credential; the bill pushes read
                // it from the setting.
                Settings.Default.Bill_PushInvoiceAsRefNum = qbCredential.BillSyncInvoiceNumAsRefNum;

                LogTrace("LoadQBDConfig", $"QB Config Loaded. File: {HelpClass.QBCompanyFile}, Version: {HelpClass.QBVersion}", Settings.Default.LoggingLevel);
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        /// <summary>
        /// Pushes one store day as a journal entry in the open session. A day already in the sync
        /// history is skipped. Success records a "JournalEntry" history row and moves
        /// LastSyncInvoiceTime to the day; failure records an error log row. Both are saved with the
        /// credential before returning. Returns the last step reached.
        /// </summary>
        private string SyncJournal(viewQuickBooksStoreDailySummaryViewModel dr)
        {
            string checkpoint = "Start";
            GlobalPM instance = GlobalPM.Instance;
            string _loggingLevel = Settings.Default.LoggingLevel;
            EntityList<Entity> eList = new EntityList<Entity>();
            string pkId = dr.PkId.ToString();
            string errorString = null;

            try
            {
                using (var service = new QB_SyncHistoryService())
                {
                    instance.CheckIsConnected();
                    QB_SyncHistorySearchDTO qbHistory = new QB_SyncHistorySearchDTO(qbCredential.CompanyCode);
                    qbHistory.Type = "JournalEntry";
                    qbHistory.PkId = pkId;
                    var history = service.SearchBy(instance.PersistenceManager, qbHistory, LoggingService.Instance, QueryStrategy.DataSourceThenCache, _loggingLevel);
                    if (history != null && history.Any())
                    {
                        LogTrace("SyncJournal", $"Store Summary {pkId} ({dr.StoreName}) already synced", _loggingLevel);
                        return "Already Synced";
                    }
                }

                checkpoint = "Summary is unprocessed";
                retData.Clear();
                ItemInfo.Clear();

                QbCheckResult result = GlobalQB.Instance.AccountInfoJournal(dr, ref ItemInfo);
                if (!result.IsMatch)
                {
                    errorString = "Item Error: " + result.ErrorMsg;
                }
                else
                {
                    checkpoint = "Built Journal Lines";
                    LoggingService.Instance.LogTrace("Journal Lines: " + ItemInfo.ToString(), _loggingLevel);

                    retData.Add("TxnDate", clsCommon.ConvertDate_QBFormat(dr.EndDate.ToString()));
                    retData.Add("RefNumber", clsCommon.RemoveSpecialCharacters(dr.StoreName, "REFNUMBERSHORT"));
                    retData.Add("Memo", clsCommon.RemoveSpecialCharacters("Store Summary " + dr.StoreName, "Memo"));
                    retData.Add("JournalLineAdd", ItemInfo.ToString());

                    HelpClass.retMessage = QBDJounralEntry.Add_QBJournalEntry(retData);
                    LoggingService.Instance.LogTrace("JOURNAL RAW REQUEST: " + QBDJounralEntry.QBRequest, _loggingLevel);
                    string msgStatus = HelpClass.retMessage["Status"];
                    checkpoint = "Pushed To QB";

                    if (msgStatus == "Add Journal")
                    {
                        QB_SyncHistory history = QB_SyncHistory.Create(instance.PersistenceManager, qbCredential.CompanyCode, LoggingService.Instance, _loggingLevel);
                        history.PkId = pkId;
                        history.TxnID = HelpClass.retMessage.GetValue("TxnID");
                        history.SyncToken = null;
                        history.Type = "JournalEntry";
                        history.SyncAmount = dr.TransactionTotal.GetValueOrDefault();
                        history.StoreName = dr.StoreName;
                        history.CustomerName = string.Empty;
                        history.VendorName = string.Empty;
                        history.DocNumber = "Store Summary";
                        history.SyncDate = dr.EndDate;
                        eList.Add(history);

                        // The resume point of StartProcessJournal: the next run starts from the latest day sent.
                        if (!(qbCredential.LastSyncInvoiceTime >= dr.EndDate)) qbCredential.LastSyncInvoiceTime = dr.EndDate;
                        LogTrace("SyncJournal", $"Journal Entry Added For {dr.StoreName} {dr.EndDate}", _loggingLevel);
                    }
                    else
                    {
                        LoggingService.Instance.LogTrace("JOURNAL RAW RESPONSE: " + QBDJounralEntry.QBResponse, _loggingLevel);
                        errorString = "Sync Error: " + msgStatus;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, instance.ExCoreInfo);
                errorString = $"Checkpoint: {checkpoint}, Exception: {ex.Message}";
            }

            if (errorString != null)
            {
                if (errorString.Contains("The hostname could not be parsed"))
                {
                    errorString += ", HostName: " + HelpClass.QBCompanyFile;
                }

                QB_ErrorLog errorLog = QB_ErrorLog.Create(instance.PersistenceManager, qbCredential.CompanyCode, LoggingService.Instance, _loggingLevel);
                errorLog.PkId = pkId;
                errorLog.Operation = "JournalEntry";
                errorLog.SetError(errorString);
                errorLog.Date = DateTime.Now;
                errorLog.StoreName = dr.StoreName;
                errorLog.CustomerName = string.Empty;
                errorLog.VendorName = string.Empty;
                errorLog.DocNumber = "Store Summary";
                eList.Add(errorLog);
                LogTrace("SyncJournal", $"Journal Entry Failed For {dr.StoreName}: {errorString}", _loggingLevel);
            }

            if (qbCredential.RowState == DataRowState.Modified)
            {
                eList.Add(qbCredential);
            }
            if (eList.Count > 0)
            {
                instance.CheckIsConnected();
                instance.SaveEntitesSafely(eList, LoggingService.Instance, _loggingLevel);
            }

            return checkpoint;
        }

        /// <summary>
        /// AR Payment Pull: takes the payments QuickBooks received since the last pull into the store,
        /// when the configuration turns the pull on ("Pull AR Payments from QuickBooks").
        /// </summary>
        private string SyncGetPayments()
        {
            string logString = string.Empty;
            try
            {
                if (qbCredential.SyncPayments)
                {
                    GlobalQB.Instance.GetQbPayments();
                    logString += Environment.NewLine + "QB AR Payment Pull Complete.";
                }
                else
                {
                    logString += Environment.NewLine + "QB AR Payment Pull is turned off.";
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                logString += Environment.NewLine + "QB AR Payment Pull Exception: " + ex.Message;
            }
            return logString;
        }

        /// <summary>
        /// AR Unpaid Invoice Pull: takes the invoices QuickBooks still has open into the store.
        /// </summary>
        private string SyncGetUnpaidInvoices()
        {
            string logString = string.Empty;
            try
            {
                QbMethodResult result = GlobalQB.Instance.GetQbUnPaidInvoices(false);
                logString += Environment.NewLine + "QB AR Unpaid Invoice Pull: " + result?.ProcessInfo;
                if (result?.Exception != null)
                {
                    logString += Environment.NewLine + "QB AR Unpaid Invoice Pull Exception: " + result.Exception.Message;
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                logString += Environment.NewLine + "QB AR Unpaid Invoice Pull Exception: " + ex.Message;
            }
            return logString;
        }

        /// <summary>
        /// Bill payments: sends the store's payments of pushed bills to QuickBooks.
        /// </summary>
        private string SyncPushQbBillPayments()
        {
            string logString = string.Empty;
            try
            {
                GlobalQB.Instance.PushQbBillPaymentsStart(false);
                logString += Environment.NewLine + "QB Bill Payment Sync Complete.";
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                logString += Environment.NewLine + "QB Bill Payment Sync Exception: " + ex.Message;
            }
            return logString;
        }

        /// <summary>
        /// The credit twin of SyncBill: a receiving whose total is zero or less goes the same way as
        /// a bill, SyncBill sending it as a vendor credit. Returns the last step reached.
        /// </summary>
        private string SyncBillCredit(ref string logString, GlobalPM instance, string _loggingLevel, ref string vendorListId, EntityList<Entity> eList,
            QueryStrategy strategy, ref int count, ref int cExisting, ref int cSuccess, ref int cSyncFail, ref int cVendFail, ref int cItemFail,
            viewQuickBooksReceivingViewModel dr)
        {
            return SyncBill(ref logString, instance, _loggingLevel, ref vendorListId, eList, strategy, ref count,
                ref cExisting, ref cSuccess, ref cSyncFail, ref cVendFail, ref cItemFail, dr);
        }

        private void SyncBill_UpdateInvoiceNum(viewQuickBooksReceivingViewModel dr)
        {
            UpdateInvoiceNum(dr, false);
        }

        private void SyncBillCredit_UpdateInvoiceNum(viewQuickBooksReceivingViewModel dr)
        {
            UpdateInvoiceNum(dr, true);
        }

        /// <summary>
        /// Puts a changed invoice number on a bill (or vendor credit) pushed earlier, in the open
        /// session: the pushed document is found through its "Bill" history row, read for its
        /// EditSequence and line id, and modified with the RefNumber and Memo that SyncBill would send
        /// now. A receiving with no pushed document is left to the new-receiving pass. Success records
        /// a "Bill Update" history row, failure a "Bill Update" error log row.
        /// </summary>
        private void UpdateInvoiceNum(viewQuickBooksReceivingViewModel dr, bool credit)
        {
            GlobalPM instance = GlobalPM.Instance;
            string _loggingLevel = Settings.Default.LoggingLevel;
            EntityList<Entity> eList = new EntityList<Entity>();
            string pkId = dr.Id.ToString();
            string errorString = null;

            try
            {
                QB_SyncHistory pushed;
                using (var service = new QB_SyncHistoryService())
                {
                    instance.CheckIsConnected();
                    QB_SyncHistorySearchDTO qbHistory = new QB_SyncHistorySearchDTO(qbCredential.CompanyCode);
                    qbHistory.Type = "Bill";
                    qbHistory.PkId = pkId;
                    pushed = service.SearchBy(instance.PersistenceManager, qbHistory, LoggingService.Instance, QueryStrategy.DataSourceThenCache, _loggingLevel)?.FirstOrDefault();
                }

                if (pushed == null || pushed.IsNullEntity || string.IsNullOrWhiteSpace(pushed.TxnID))
                {
                    LogTrace("Sync Bill", $"Receiving {dr.ReceivingNum} has no pushed bill to update", _loggingLevel);
                    return;
                }

                string vendorListId = string.Empty;
                QbCheckResult vendorResult = GlobalQB.Instance.CheckVendor(dr.Vendor?.ToUpper()?.Trim() ?? string.Empty, ref vendorListId);
                if (!vendorResult.IsMatch)
                {
                    errorString = "Vendor Error: " + vendorResult.ErrorMsg;
                }
                else
                {
                    NameValueCollection nvc = new NameValueCollection();
                    nvc.Add("TxnId", pushed.TxnID);
                    HelpClass.retMessage = credit ? QBDVendorCredit.Query_QBBillCredit(nvc) : QBDBill.Query_QBBill(nvc);
                    string status = HelpClass.retMessage["Status"];
                    LoggingService.Instance.LogTrace("Query Bill Status: " + status, _loggingLevel);

                    if (status == "Get Bill")
                    {
                        string editSequence = NameValueUtils.GetValue(HelpClass.retMessage, "EditSequence");
                        if (!string.IsNullOrWhiteSpace(editSequence))
                        {
                            nvc.Add("EditSequence", editSequence);
                        }

                        string txnLineId = NameValueUtils.GetValue(HelpClass.retMessage, "TxnLineID");
                        if (!string.IsNullOrWhiteSpace(txnLineId))
                        {
                            nvc.Add("TxnLineID", txnLineId);
                        }

                        nvc.Add("VendorListId", vendorListId);
                        string refNum = !string.IsNullOrWhiteSpace(dr.InvoiceNum) && Settings.Default.Bill_PushInvoiceAsRefNum ? dr.InvoiceNum : dr.ReceivingNum;
                        nvc.Add("RefNumber", clsCommon.RemoveSpecialCharacters(refNum.Replace(" ", ""), "REFNUMBER"));
                        string memoText = !string.IsNullOrWhiteSpace(dr.InvoiceNum) && !Settings.Default.Bill_PushInvoiceAsRefNum ? dr.InvoiceNum : dr.ReceivingNum;
                        nvc.Add("Memo", clsCommon.RemoveSpecialCharacters(memoText, "Memo"));

                        HelpClass.retMessage = credit ? QBDVendorCredit.Mod_QBBillCredit(nvc) : QBDBill.Mod_QBBill(nvc);
                        LoggingService.Instance.LogTrace("ModifyBill RAW REQUEST: " + (credit ? QBDVendorCredit.QBRequest : QBDBill.QBRequest), _loggingLevel);
                        status = HelpClass.retMessage["Status"];

                        if (status == "Update Bill")
                        {
                            QB_SyncHistory history = QB_SyncHistory.Create(instance.PersistenceManager, qbCredential.CompanyCode, LoggingService.Instance, _loggingLevel);
                            history.PkId = pkId;
                            history.TxnID = NameValueUtils.GetValue(HelpClass.retMessage, "TxnID");
                            history.SyncToken = null;
                            history.Type = "Bill Update";
                            history.SyncAmount = dr.TotalCost.GetValueOrDefault();
                            history.StoreName = dr.StoreName;
                            history.CustomerName = string.Empty;
                            history.VendorName = dr.Vendor;
                            history.DocNumber = dr.ReceivingNum;
                            history.SyncDate = dr.ReceiveDateTime;
                            eList.Add(history);
                        }
                        else
                        {
                            errorString = "Sync Error: " + status;
                        }
                    }
                    else
                    {
                        errorString = "Query Error: " + status;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, instance.ExCoreInfo);
                errorString = "Exception: " + ex.Message;
            }

            if (errorString != null)
            {
                if (errorString.Contains("The hostname could not be parsed"))
                {
                    errorString += ", HostName: " + HelpClass.QBCompanyFile;
                }

                var logData = QB_ErrorLog.Create(instance.PersistenceManager, qbCredential.CompanyCode, LoggingService.Instance, _loggingLevel);
                logData.PkId = pkId;
                logData.Operation = "Bill Update";
                logData.SetError(errorString);
                logData.Date = DateTime.Now;
                logData.StoreName = dr.StoreName;
                logData.CustomerName = string.Empty;
                logData.VendorName = dr.Vendor;
                logData.DocNumber = dr.ReceivingNum;
                eList.Add(logData);
            }

            if (eList.Count > 0)
            {
                instance.SaveEntitesSafely(eList, LoggingService.Instance, _loggingLevel);
            }
        }
    }
}
