/*
 * Sends one customer credit-memo row to QuickBooks Desktop and records the outcome as sync-history
 * or error-log entities. SyncARCM first looks for a local sync-history record by transaction
 * number. For numbers ending in "a" it also looks by the trimmed number plus amount. It then
 * queries QuickBooks for a credit memo dated within 15 minutes of the row's end date, and only
 * then resolves the customer and items and adds the memo. The class's shared fields retQueryData,
 * retData, ItemInfo, HelpClass.retMessage and the _count_ tallies are reused on every call. The
 * whole attempt can run a second time when the add fails with a customer error that
 * CheckBadQbCustomerError accepts.
 */
using DevExpress.XtraEditors;
using EntityServices.DTO;
using EntityServices.Services;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using QBDCls;
using RT_QbDesktopLink.QBDesktopClasses;
using RT2_5.Models;
using System;
using System.Linq;
using System.Windows.Forms;
using HelperClass = RT_QbDesktopLink.QBDesktopClasses.HelperClass;

namespace RT_QbDesktopLink
{
    public sealed partial class GlobalQB
    {
        #region AR/CM
        /// <summary>
        /// Sync ArCharges - CreditMemo
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public string SyncARCM(viewQuickBooksCustomerArViewModel dr, bool showMessages, bool updateAlreadySynced = false, bool updateVM = true)
        {
            // Variables
            string logText = string.Empty;
            // Shared singleton that supplies the persistence manager, the connection flag and the
            // save routine used by every step below.
            var gm = GlobalPM.Instance;
            // Starting display name for the customer; it is passed by ref to CheckCustomer, which
            // may replace it.
            string customer = string.Concat(dr.CustomerFirstName, " ", dr.CustomerLastName);
            // Stays empty until CheckCustomer fills it by ref; it is later sent as CustomerRefID
            // and handed to CheckBadQbCustomerError.
            string customerRefId = string.Empty;

            // Since the ID is a single part separated by a dash. Unlike Ar & Ap - which is a multipart id separated by dash.
            const string strType = "CreditMemo";
            // Retry budget of one, so the loop body runs at most twice.
            int retry = 1;

            // The loop ends at the break at its bottom after a single pass; only the continue in
            // the add-error branch starts another pass.
            while (true)
            {
                try
                {
                    // A new list on each pass, so a pass abandoned by continue never saves what it
                    // queued.
                    var saveList = new EntityList<IdeaBlade.Persistence.Entity>();
                    // Normal strategy when offline; the block below switches to
                    // DataSourceThenCache when the shared manager reports a connection.
                    var qs = IdeaBlade.Persistence.QueryStrategy.Normal;
                    if (gm.IsConnected)
                    {
                        qs = IdeaBlade.Persistence.QueryStrategy.DataSourceThenCache;
                    }

                    // ------ Check if synced BY REFERENCE ID ------ //
                    string transactionNumber = dr.TransactionNumber;
                    // Set by any history match and gates the whole QuickBooks query and add path
                    // below.
                    bool alreadySynced = false;
                    using (var svc = new QB_SyncHistoryService())
                    {
                        GlobalPM.Instance.CheckIsConnected();

                        // Check if Already Synced by Id
                        var qbSyncHistorySearch = new QB_SyncHistorySearchDTO(this.QbCredential.CompanyCode)
                        {
                            Type = strType,
                            PkId = transactionNumber,
                        };
                        // First lookup matches on type "CreditMemo" and PkId equal to the full
                        // transaction number, scoped to the current company code.
                        var entList = svc.SearchBy(gm.PersistenceManager, qbSyncHistorySearch, LoggingService.Instance, qs, Properties.Settings.Default.LoggingLevel);

                        // Any match counts as synced and bumps the tally, whether or not the
                        // existing record is then updated.
                        if (entList != null && entList.Any())
                        {
                            // Already Synced
                            _count_alreadySynced++;

                            // Option to update existing record
                            if (updateAlreadySynced)
                            {
                                // When several history rows match, only the first is passed on.
                                var qbSyncHistory = entList.FirstOrDefault();
                                if (qbSyncHistory != null && !qbSyncHistory.IsNullEntity)
                                {
                                    // The update path is delegated entirely; this method queues
                                    // nothing for it, so the saveList stays empty and no save
                                    // runs.
                                    SyncARCM_Update(dr, qbSyncHistory, showMessages, updateVM);
                                }
                            }
                            else
                            {
                                // Without the update option, the only visible effect is this
                                // message in interactive mode.
                                if (showMessages) XtraMessageBox.Show(strType + " Already Synced");
                            }

                            // Skip the rest after checking "Already Synced" by Id
                            alreadySynced = true;
                        }
                        // If not already synced by TransID then Check AMOUNT
                        else if (transactionNumber.EndsWith("a"))
                        {
                            //Check by Amount & Type & EndDate *Note: It's not safe to check by amount & Date*
                            var qbSyncHistorySearch2 = new QB_SyncHistorySearchDTO(this.QbCredential.CompanyCode)
                            {
                                Type = strType,
                                PkId = transactionNumber.Substring(0, transactionNumber.Length - 1),        //remove the "a" on the end.
                                SyncAmount = dr.ArCharges,            //if null, will match null results
                                //SyncDateTime Intentionally not checked
                                //-We MUST update the record with a QB TxnID from the IIF import since the manual import doesn't have a TxnID
                                //-The closer match on Amount spotted on 12/06/2017 had the ORIGINAL sync record has EndTime of 11pm 12/07/2015 vs. the Sync is done at 2am on 12/08/2015
                                //If checking by SyncDateTime, the found record be null, we would continue on with the old flow. 
                            };
                            // Second lookup for numbers ending in "a", using the number with that
                            // letter removed plus the charge amount. For example, "1042a" searches
                            // PkId "1042" with SyncAmount equal to dr.ArCharges. A null
                            // transaction number throws at the EndsWith test and lands in the
                            // catch.
                            entList = svc.SearchBy(gm.PersistenceManager, qbSyncHistorySearch2, LoggingService.Instance, qs, Properties.Settings.Default.LoggingLevel);
                            // A match here only counts and flags the row; it neither updates nor
                            // creates a history record.
                            if (entList != null && entList.Any())
                            {
                                if (showMessages) XtraMessageBox.Show(strType + " Already Synced");
                                _count_alreadySynced++;
                                alreadySynced = true;
                            }
                        }
                    }

                    // Reached only when neither history lookup matched, so QuickBooks itself is
                    // checked before anything is added.
                    if (!alreadySynced)
                    {
                        // ------ Check if already synced in QBD ------ //
                        retQueryData.Clear();
                        // The query window spans 15 minutes each side of the end date. An end date
                        // of 14:00 gives 13:45 to 14:15. A null EndDate throws here through .Value
                        // and goes to the catch, even though the add step below checks for null.
                        retQueryData.Add("TxnDateRangeFilter_From", HelperClass.clsCommon.ConvertDate_QBFormat(dr.EndDate.Value.AddMinutes(-15).ToString()));    // subtract 15 minutes for comparison
                        retQueryData.Add("TxnDateRangeFilter_To", HelperClass.clsCommon.ConvertDate_QBFormat(dr.EndDate.Value.AddMinutes(15).ToString()));	 // add 15 minutes for comparison
                        // The query result replaces the shared HelpClass.retMessage; its Status,
                        // StackTrace and TxnID entries are read next.
                        HelpClass.retMessage = QBDCreditMemo.Query_CreditMemo(retQueryData, transactionNumber);
                        string qbQueryStatus = HelpClass.retMessage["Status"];
                        string qbStackTrace = HelpClass.retMessage["StackTrace"];
                        // Found in QuickBooks but missing locally, so only a history record is
                        // written to link the row to the existing QuickBooks transaction; nothing
                        // is added.
                        if (qbQueryStatus == QBDCreditMemo.Success_Find)
                        {
                            if (showMessages) XtraMessageBox.Show(strType + " Already Synced");

                            LogTrace("Sync " + strType, "Transaction '" + transactionNumber + "' " + "Already Synced. Adding History Record", Properties.Settings.Default.LoggingLevel);
                            // The new record is queued in saveList and persisted with the others
                            // after the branch.
                            var qbSyncHistory = QB_SyncHistory.Create(gm.PersistenceManager, GlobalQB.Instance.QbCredential.CompanyCode, LoggingService.Instance, Properties.Settings.Default.LoggingLevel);

                            // UPDATE THE BLANK TXNID FROM HELPCLASS:
                            qbSyncHistory.PkId = dr.TransactionNumber;
                            // The TxnID comes from the query response, not from an add.
                            qbSyncHistory.TxnID = NameValueUtils.GetValue(HelpClass.retMessage, "TxnID");
                            qbSyncHistory.SyncToken = null;
                            qbSyncHistory.Type = strType;
                            // A null charge is stored as 0.
                            qbSyncHistory.SyncAmount = dr.ArCharges.GetValueOrDefault();
                            qbSyncHistory.StoreName = dr.StoreName;
                            qbSyncHistory.CustomerName = dr.CustomerFullName;
                            qbSyncHistory.VendorName = string.Empty;
                            qbSyncHistory.DocNumber = dr.TransactionNumber;
                            qbSyncHistory.SyncDate = dr.EndDate;
                            saveList.Add(qbSyncHistory);
                        }
                        else if (!string.IsNullOrWhiteSpace(qbQueryStatus) && qbQueryStatus.StartsWith(QBDCreditMemo.ErrorPrefix) && !qbQueryStatus.Equals(QBDCreditMemo.Query_NoMatch))
                        {
                            // ERROR RETURNED FROM QUICKBOOKS API
                            EntityServices.Services.LoggingService.Instance.LogTrace("SyncCreditMemo", "SyncCreditMemo_Update: Query Status: " + qbQueryStatus, Properties.Settings.Default.LoggingLevel);
                            EntityServices.Services.LoggingService.Instance.LogTrace("SyncCreditMemo", "SyncCreditMemo_Update: StackTrace: " + qbStackTrace, Properties.Settings.Default.LoggingLevel);
                            // Raw request and response text are logged so the failed query can be
                            // diagnosed from the log alone.
                            EntityServices.Services.LoggingService.Instance.LogTrace("SyncCreditMemo", "SyncCreditMemo_Update: Query RAW REQUEST: " + QBDCreditMemo.QBRequest, Properties.Settings.Default.LoggingLevel);
                            EntityServices.Services.LoggingService.Instance.LogTrace("SyncCreditMemo", "SyncCreditMemo_Update: Query RAW RESPONSE: " + QBDCreditMemo.QBResponse, Properties.Settings.Default.LoggingLevel);

                            // Only error-prefixed statuses other than the no-match status reach
                            // this branch. A no-match, or an empty status, falls through to the
                            // prompt and add path instead.
                            string errorMsg = "Query " + qbQueryStatus;
                            LogTrace("Sync " + strType, "Transaction '" + transactionNumber + "' " + errorMsg, Properties.Settings.Default.LoggingLevel);
                            // This error entry uses the same fields as the other error logs in
                            // this method, so every failure can be looked up by PkId and DocNumber
                            // equal to the transaction number.
                            var qbErrorLog = QB_ErrorLog.Create(gm.PersistenceManager, GlobalQB.Instance.QbCredential.CompanyCode, LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
                            qbErrorLog.PkId = transactionNumber;
                            qbErrorLog.Operation = strType;
                            qbErrorLog.SetError(errorMsg); // Max Length of 400 chars in DB currently
                            qbErrorLog.Date = DateTime.Now;
                            qbErrorLog.StoreName = dr.StoreName;
                            qbErrorLog.CustomerName = dr.CustomerFullName;
                            qbErrorLog.VendorName = string.Empty;
                            qbErrorLog.DocNumber = dr.TransactionNumber;
                            saveList.Add(qbErrorLog);

                            if (showMessages) XtraMessageBox.Show(errorMsg);
                            // A query error is tallied under the customer-error counter.
                            _count_CustomerError++;

                        }
                        else
                        {
                            // ----- Not Synced, Prompt if User if wants to go forward ----- //
                            string question = $"This {strType} for amount {dr.ArCharges} is not recorded as synced. Sync Now?";
                            // Defaults to Yes so that non-interactive runs sync without a prompt.
                            DialogResult result = DialogResult.Yes;
                            if (showMessages)
                            {
                                // Answering No leaves saveList empty, so nothing is recorded for
                                // this row.
                                result = XtraMessageBox.Show(question, "Confirm", MessageBoxButtons.YesNo);
                            }

                            if (result == DialogResult.Yes)
                            {
                                // retData and ItemInfo are shared fields; clearing them keeps
                                // values from the previous row or pass out of this add request.
                                retData.Clear();
                                ItemInfo.Clear();

                                // Customer check/add
                                var ci = new HelperClass.QB_ApiCustomerInfo(dr);
                                // Finds or creates the customer in QuickBooks, filling
                                // customerRefId and possibly customer; its log text is appended to
                                // the returned log.
                                var customerResult = CheckCustomer(ci, ref customerRefId, ref customer, qs, true);
                                logText += customerResult.LogString;

                                if (!customerResult.IsMatch)
                                {
                                    string errorMsg_Customer = "Customer Error: " + customerResult.ErrorMsg;
                                    LogTrace("Sync " + strType, "Transaction '" + transactionNumber + "' " + errorMsg_Customer, Properties.Settings.Default.LoggingLevel);

                                    // Custom Changing the error 
                                    if (errorMsg_Customer.Contains("The hostname could not be parsed"))
                                    {
                                        // Appends the company file name to hostname-parse failures
                                        // so the stored error shows which file was being reached.
                                        errorMsg_Customer += ", HostName: " + HelpClass.QBCompanyFile;
                                    }

                                    // This trace carries the raw customer error, without the
                                    // HostName suffix added above.
                                    LogTrace("SyncCreditMemo", "CreditMemo Customer Error: " + customerResult.ErrorMsg, Properties.Settings.Default.LoggingLevel);
                                    var qbErrorLog = QB_ErrorLog.Create(gm.PersistenceManager, GlobalQB.Instance.QbCredential.CompanyCode, LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
                                    qbErrorLog.PkId = dr.TransactionNumber;
                                    qbErrorLog.Operation = strType;
                                    qbErrorLog.SetError(errorMsg_Customer); // Max Length of 400 chars in DB currently
                                    qbErrorLog.Date = DateTime.Now;
                                    qbErrorLog.StoreName = dr.StoreName;
                                    qbErrorLog.CustomerName = dr.CustomerFullName;
                                    qbErrorLog.VendorName = string.Empty;
                                    qbErrorLog.DocNumber = dr.TransactionNumber;
                                    saveList.Add(qbErrorLog);

                                    // Shows the error as stored by SetError rather than the local
                                    // message string.
                                    if (showMessages) XtraMessageBox.Show(qbErrorLog.Error);
                                    _count_CustomerError++;
                                }
                                else // Customer is OK. Continue the Sync process
                                {
                                    // Builds the line-item data into the shared ItemInfo by ref,
                                    // using the item name from the configuration.
                                    var itemsResult = Instance.ItemsARCMInfo(dr, ref ItemInfo, Instance.ConfigVM.ItemName);
                                    logText += itemsResult.LogString;

                                    if (!itemsResult.IsMatch)
                                    {
                                        string errorMsg_Items = "Item Error: " + itemsResult.ErrorMsg;
                                        LogTrace("Sync " + strType, "Transaction '" + transactionNumber + "' " + errorMsg_Items, Properties.Settings.Default.LoggingLevel);

                                        // Custom Changing the error 
                                        if (errorMsg_Items.Contains("The hostname could not be parsed"))
                                        {
                                            errorMsg_Items += ", HostName: " + HelpClass.QBCompanyFile;
                                        }

                                        LogTrace("SyncCreditMemo", "CreditMemo Item Error: " + itemsResult.ErrorMsg, Properties.Settings.Default.LoggingLevel);
                                        var qbErrorLog = QB_ErrorLog.Create(gm.PersistenceManager, GlobalQB.Instance.QbCredential.CompanyCode, LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
                                        qbErrorLog.PkId = dr.TransactionNumber;
                                        qbErrorLog.Operation = strType;
                                        qbErrorLog.SetError(errorMsg_Items); // Max Length of 400 chars in DB currently
                                        qbErrorLog.Date = DateTime.Now;
                                        qbErrorLog.StoreName = dr.StoreName;
                                        qbErrorLog.CustomerName = dr.CustomerFullName;
                                        qbErrorLog.VendorName = string.Empty;
                                        qbErrorLog.DocNumber = dr.TransactionNumber;
                                        saveList.Add(qbErrorLog);

                                        if (showMessages) XtraMessageBox.Show(qbErrorLog.Error);
                                        _count_ItemError++;
                                    }
                                    else // Customer is Ok and Items Are Ok
                                    {
                                        // Request keys are read by Add_QBCreditMemo; the customer
                                        // reference comes from the CheckCustomer step above.
                                        retData.Add("CustomerRefID", customerRefId);
                                        // Item lines travel as the string form of ItemInfo.
                                        retData.Add("ItemsInfo", ItemInfo.ToString());
                                        // TxnDate is omitted when there is no end date, though in
                                        // practice execution only gets here with one, because the
                                        // query step needed it.
                                        if (dr.EndDate != null)
                                            retData.Add("TxnDate", HelperClass.clsCommon.ConvertDate_QBFormat(dr.EndDate.Value.ToString()));

                                        // Use Store Name
                                        string reformatStoreName = HelperClass.clsCommon.RemoveSpecialCharacters(dr.StoreName, "REFNUMBERSHORT");
                                        // DocNumber carries the cleaned store name, while the
                                        // transaction number goes into Memo on the next line.
                                        retData.Add("DocNumber", reformatStoreName);
                                        retData.Add("Memo", HelperClass.clsCommon.RemoveSpecialCharacters(dr.TransactionNumber, "Memo"));
                                        // A negative charge such as -25.50 is sent as 25.50, and a
                                        // null charge is sent as 0.
                                        retData.Add("TotalAmt", Math.Abs(dr.ArCharges.GetValueOrDefault()).ToString()); //Must be UnSigned (positive)

                                        // The AR account is sent only when an account id is
                                        // configured and the deposit type reads "Accounts
                                        // Receivable" in either spelling; otherwise the key is
                                        // omitted.
                                        if (!string.IsNullOrWhiteSpace(ConfigVM.ArAccountId) && ((Instance.ConfigVM.DepositType?.Equals("Accounts Receivable") ?? false) || (Instance.ConfigVM.DepositType?.Equals("AccountsReceivable") ?? false)))
                                        {
                                            retData.Add("ARAccountRefId", ConfigVM.ArAccountId);
                                        }

                                        // START QUICKBOOKS ADD TRANSACTION
                                        HelpClass.retMessage = QBDCreditMemo.Add_QBCreditMemo(retData);
                                        var qbStatus = HelpClass.retMessage["Status"];

                                        // Success is recognised only by the status text being
                                        // exactly "Add CreditMemo"; any other text, including
                                        // empty, takes the error branch.
                                        if (qbStatus == "Add " + strType)
                                        {
                                            LogTrace("Sync " + strType, "Transaction '" + transactionNumber + "' " + "Synced Successfully", Properties.Settings.Default.LoggingLevel);
                                            var qbSyncHistory = QB_SyncHistory.Create(gm.PersistenceManager, GlobalQB.Instance.QbCredential.CompanyCode, LoggingService.Instance, Properties.Settings.Default.LoggingLevel);

                                            // UPDATE THE BLANK TXNID FROM HELPCLASS:
                                            qbSyncHistory.PkId = dr.TransactionNumber;
                                            // The TxnID from the add response ties the history
                                            // record to the new QuickBooks transaction.
                                            qbSyncHistory.TxnID = NameValueUtils.GetValue(HelpClass.retMessage, "TxnID");
                                            qbSyncHistory.SyncToken = null;
                                            qbSyncHistory.Type = strType;
                                            qbSyncHistory.SyncAmount = dr.ArCharges.GetValueOrDefault();
                                            qbSyncHistory.StoreName = dr.StoreName;
                                            qbSyncHistory.CustomerName = dr.CustomerFullName;
                                            qbSyncHistory.VendorName = string.Empty;
                                            qbSyncHistory.DocNumber = dr.TransactionNumber;
                                            qbSyncHistory.SyncDate = dr.EndDate;
                                            saveList.Add(qbSyncHistory);

                                            // Save last sync ARTime to config
                                            this.QbCredential.LastSyncArTime = dr.EndDate;

                                            if (showMessages) XtraMessageBox.Show(strType + " Sync Successful");
                                            _count_success++;
                                            // The view model is marked synced only on this branch,
                                            // and only when updateVM is true.
                                            if (updateVM) dr.IsSynced = true;                                       // Mark as Synced
                                        }
                                        else // QuickBooks Add Error
                                        {
                                            // Raw request and response are logged before the error
                                            // entry is built.
                                            EntityServices.Services.LoggingService.Instance.LogTrace("SyncCreditMemo", "RAW REQUEST: " + QBDCreditMemo.QBRequest, Properties.Settings.Default.LoggingLevel);
                                            EntityServices.Services.LoggingService.Instance.LogTrace("SyncCreditMemo", "CreditMemo RAW RESPONSE: " + QBDCreditMemo.QBResponse, Properties.Settings.Default.LoggingLevel);
                                            EntityServices.Services.LoggingService.Instance.LogTrace("SyncCreditMemo", "CreditMemo Status: " + qbStatus, Properties.Settings.Default.LoggingLevel);

                                            string errorMsg = "Sync Error: " + qbStatus;
                                            LogTrace("Sync " + strType, "Transaction '" + transactionNumber + "' " + errorMsg, Properties.Settings.Default.LoggingLevel);

                                            // Custom Changing the error 
                                            if (qbStatus.Contains("The hostname could not be parsed"))
                                            {
                                                // Same hostname aid as the customer and item
                                                // branches, here keyed off the raw status.
                                                errorMsg += ", HostName: " + HelpClass.QBCompanyFile;
                                            }

                                            var qbErrorLog = QB_ErrorLog.Create(gm.PersistenceManager, GlobalQB.Instance.QbCredential.CompanyCode, LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
                                            qbErrorLog.PkId = dr.TransactionNumber;
                                            qbErrorLog.Operation = strType;
                                            qbErrorLog.SetError(errorMsg); // Max Length of 400 chars in DB currently
                                            qbErrorLog.Date = DateTime.Now;
                                            qbErrorLog.StoreName = dr.StoreName;
                                            qbErrorLog.CustomerName = dr.CustomerFullName;
                                            qbErrorLog.VendorName = string.Empty;
                                            qbErrorLog.DocNumber = dr.TransactionNumber;
                                            saveList.Add(qbErrorLog);

                                            if (showMessages) XtraMessageBox.Show(qbErrorLog.Error);

                                            // ----- CHECK ONLY FOR CUSTOM ERROR: "For some reason, QB did not file this Customer"
                                            if (CheckBadQbCustomerError(errorMsg, customerRefId) && (retry > 0))
                                            {
                                                // On the first failure that CheckBadQbCustomerError
                                                // accepts, the loop runs again from the history
                                                // lookups. The continue skips the save below, so
                                                // this pass's queued error log is dropped and the
                                                // new pass builds its own list.
                                                LogTrace("Sync " + strType, "Bad QB Customer Error Processes. Retrying Sync.", Properties.Settings.Default.LoggingLevel);
                                                retry--;
                                                continue;
                                            }
                                            else
                                            {
                                                // Reached when the retry is spent or the error is of
                                                // another kind, so each row counts at most one sync
                                                // error.
                                                _count_SyncError++;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Every path that found an earlier sync in the history table, and a No answer,
                    // queue nothing, so no save runs for them.
                    if (saveList.Count > 0)
                    {
                        gm.CheckIsConnected();
                        // All history and error entities queued in this pass are saved together
                        // here, once the QuickBooks calls are done.
                        gm.SaveEntitesSafely(saveList, LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
                    }
                }
                catch (Exception ex)
                {
                    // Catches failures from any step, including history lookups, QuickBooks calls,
                    // the update path and the save above. Entities already queued in saveList are
                    // not saved on this path.
                    LoggingService.Instance.LogException(ex, gm.ExCoreInfo, false);
                    logText += Environment.NewLine + "SyncARCM Exception: " + ex.Message;
                    // The exception gets its own error entry, built the same way as the other
                    // error logs.
                    var qbErrorLog = QB_ErrorLog.Create(gm.PersistenceManager, GlobalQB.Instance.QbCredential.CompanyCode, LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
                    qbErrorLog.PkId = dr.TransactionNumber;
                    qbErrorLog.Operation = strType;
                    qbErrorLog.SetError("Exception: " + ex.Message); // Max Length of 400 chars in DB currently
                    qbErrorLog.Date = DateTime.Now;
                    qbErrorLog.StoreName = dr.StoreName;
                    qbErrorLog.CustomerName = dr.CustomerFullName;
                    qbErrorLog.VendorName = string.Empty;
                    qbErrorLog.DocNumber = dr.TransactionNumber;
                    // Saved at once in its own list, separate from the discarded saveList.
                    gm.SaveEntitesSafely(new EntityList<IdeaBlade.Persistence.Entity> { qbErrorLog }, LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
                    if (showMessages) XtraMessageBox.Show(qbErrorLog.Error);
                    _count_Exception++;
                }
                // The normal exit after every outcome except the single retry.
                break;
            }

            // Return any log information from process
            return logText;
        }
        #endregion
    }
}
