/*
 * Syncs one accounts-receivable payment row to QuickBooks Desktop, recording each outcome locally
 * as a sync history or error log entry. Before anything is sent, the local sync history is
 * checked, including the original of a temporary payment whose number ends in "a". Then QuickBooks
 * is queried for a payment near the row's end date. A new payment is added only when both checks
 * find nothing, the customer and invoice items resolve, and the user confirms when prompted. The
 * method uses the class's shared request buffers and outcome counters, so calls should not
 * overlap.
 */
using DevExpress.XtraEditors;
using EntityServices.DTO;
using EntityServices.Services;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using libQBdll;
using QBDCls;
using RT2_5.Models;
using RT_QbDesktopLink.QBDesktopClasses;
using RT_QbDesktopLink.QBDesktopClasses.HelperClass;
using RT_QbDesktopLink.ViewModels;
using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RT_QbDesktopLink.Properties;

namespace RT_QbDesktopLink
{
    public sealed partial class GlobalQB
    {
        #region SyncPayment Methods
        /// <summary>
        /// Returns the customer-check log text gathered across all attempts. The showMessages flag
        /// switches every message box on or off, and with it the Yes/No prompt. The
        /// updateAlreadySynced flag sends a history hit to SyncPayment_Update instead of reporting
        /// it. The updateVM flag controls whether a successful add marks the row as synced.
        /// </summary>
        public string SyncPayment(viewQuickBooksCustomerArViewModel dr, bool showMessages, bool updateAlreadySynced = false, bool updateVM = true)
        {
            // Collects customerResult.LogString on each pass and is never reset inside the loop,
            // so a retried sync returns the log of both passes.
            string QbCustomerMessages = "";

            // pm and pmLocal.PersistenceManager are the same manager; pmLocal is also used for the
            // connection state and for the save in the catch block.
            var pm = GlobalPM.Instance.PersistenceManager;
            var level = Settings.Default.LoggingLevel;
            var pmLocal = GlobalPM.Instance;

            // Starting customer name, which CheckCustomer may replace through its ref parameter.
            string CustomerName = dr.CustomerFirstName + " " + dr.CustomerLastName;
            string CustomerRef = string.Empty;

            // Used both as the history record type and as the error log operation, so history
            // lookups and records written here always match on "Payment".
            string type = "Payment";
            string checkpoint = "start";
            // Allows one extra pass after a bad-customer add failure, so at most two attempts are
            // made.
            int retries = 1;

            while (true)
            {
                try
                {
                    // Created fresh on each pass of the loop, so entries queued on a failed pass
                    // are dropped when the loop retries.
                    EntityList<Entity> eList = new EntityList<Entity>();
                    QueryStrategy strategy = QueryStrategy.Normal;
                    // When connected, reads go to the data source before the cache; offline they
                    // use the normal strategy.
                    if (pmLocal.IsConnected)
                    {
                        strategy = QueryStrategy.DataSourceThenCache;
                    }

                    string transactionNumber = dr.TransactionNumber;

                    #region check for history, if none found run query
                    using (QB_SyncHistoryService historyService = new QB_SyncHistoryService())
                    {
                        // Searches history by company, type and transaction number only; per the
                        // note below, the customer is not part of the match.
                        var historySearch = new QB_SyncHistorySearchDTO(Instance.QbCredential.CompanyCode);
                        historySearch.Type = type;
                        historySearch.PkId = transactionNumber;
                        //QbHistoryFound varibale in store parameters cant be relied upon. Customer may have changed on invoice since then
                        var syncHistoryList = historyService.SearchBy(pm,
                            historySearch,
                            LoggingService.Instance,
                            strategy,
                            level
                            );

                        // Any local history hit ends the method here, before QuickBooks is
                        // contacted.
                        if (syncHistoryList != null && syncHistoryList.Any())
                        {
                            // Counted even when the record is only being updated, not reported.
                            _count_alreadySynced++;
                            if (updateAlreadySynced)
                            {
                                // Only the first matching history record is updated when several
                                // exist.
                                RT2_5.Models.QB_SyncHistory syncHistory = syncHistoryList.FirstOrDefault();
                                if (syncHistory != null && !syncHistory.IsNullEntity)
                                    SyncPayment_Update(dr, syncHistory, showMessages, updateVM);//update history record to match this payment
                            }
                            else 
                            {
                                if (showMessages) XtraMessageBox.Show(type + " already synced");
                            }
                            break;
                        }

                        //for a temp payment, check whether the original payment is already synced
                        if (transactionNumber.EndsWith("a"))
                        {
                            // A temporary payment such as "1234a" is checked against "1234". The
                            // search also carries this payment's amount, so only an original
                            // synced for the same amount stops this one.
                            historySearch = new QB_SyncHistorySearchDTO(QbCredential.CompanyCode)
                            {
                                Type = type,
                                PkId = transactionNumber.Substring(0, transactionNumber.Length - 1),
                                SyncAmount = dr.ArPayments
                            };
                            var originalPaymentHistory = historyService.SearchBy(GlobalPM.Instance.PersistenceManager,
                            historySearch, LoggingService.Instance, strategy, Settings.Default.LoggingLevel);
                            if (originalPaymentHistory != null && originalPaymentHistory.Any())
                            {
                                if (showMessages) XtraMessageBox.Show(type + " Already Synced");
                                _count_alreadySynced++;
                                break;
                            }
                        }
                    }
                    #endregion

                    //build query 
                    retQueryData.Clear();
                    // EndDate must be set at this point. The window runs 15 minutes either side of
                    // it, so 10:00 searches from 09:45 to 10:15.
                    retQueryData.Add("TxnDateRangeFilter_From", clsCommon.ConvertDate_QBFormat((dr.EndDate.Value.AddMinutes(-15)).ToString()));
                    retQueryData.Add("TxnDateRangeFilter_To", clsCommon.ConvertDate_QBFormat((dr.EndDate.Value.AddMinutes(15)).ToString()));

                    // The transaction number is passed along with the date window, so a match must
                    // fit both.
                    var qbResult_Query = QBDReceivePayments.Query_QBReceivePayments(retQueryData, transactionNumber);
                    // The result is stored for later helpers and falls back to an empty
                    // collection, from which the status is read.
                    HelpClass.retMessage = qbResult_Query?.dicResult ?? new NameValueCollection();
                    // A missing Status key yields null. Null is neither Success_Get nor an error
                    // prefix, so it falls to the add branch below.
                    var status = HelpClass.retMessage["Status"];

                    // QuickBooks already holds this payment while local history does not. Writing
                    // the history entry makes later runs stop at the history check instead of
                    // querying again.
                    if (status == QBDReceivePayments.Success_Get)
                    {
                        LogTrace("Sync Payment", "Transaction '" + transactionNumber + "' Already Synced. Adding History Record", Settings.Default.LoggingLevel);

                        // No outcome counter is incremented on this path.
                        if(showMessages) XtraMessageBox.Show(type + " already synced");
                        //add to history
                        var syncHistory = QB_SyncHistory.Create(
                            pm, Instance.QbCredential.CompanyCode, LoggingService.Instance, level);

                        syncHistory.PkId = transactionNumber;
                        // The TxnID comes from the query response, linking the local record to the
                        // existing QuickBooks transaction.
                        syncHistory.TxnID = NameValueUtils.GetValue(HelpClass.retMessage, "TxnID");
                        syncHistory.SyncToken = null;
                        syncHistory.Type = type;
                        // A null payment amount is stored as 0.
                        syncHistory.SyncAmount = dr.ArPayments ?? 0;
                        syncHistory.StoreName = dr.StoreName;
                        syncHistory.CustomerName = dr.CustomerFullName;
                        syncHistory.VendorName = string.Empty;
                        syncHistory.DocNumber = dr.TransactionNumber;
                        syncHistory.SyncDate = dr.EndDate;
                        eList.Add(syncHistory);
                    }
                    else if (!string.IsNullOrWhiteSpace(status) &&
                             status.StartsWith(QBDReceivePayments.ErrorPrefix) &&
                             !status.Equals(QBDReceivePayments.Query_NoMatch))
                    {
                        //error
                        LoggingService.Instance.LogTrace("SyncPayment", "SyncPayment_Query: Query Status: " + status, Settings.Default.LoggingLevel);
                        LoggingService.Instance.LogTrace("SyncPayment", "SyncPayment_Query: Query RAW REQUEST: " + QBDReceivePayments.QBRequest, Settings.Default.LoggingLevel);

                        // Only error statuses other than Query_NoMatch get here; a no-match status
                        // means the payment is absent and goes on to be added.
                        var errmsg = "Query " + status;
                        LogTrace("Sync Payment", "Transaction '" + transactionNumber + "' " + errmsg, Settings.Default.LoggingLevel);
                        var err = QB_ErrorLog.Create(
                            pm, Instance.QbCredential.CompanyCode, LoggingService.Instance, level);

                        err.PkId = transactionNumber;
                        err.Operation = type;
                        err.SetError(errmsg);
                        err.Date = DateTime.Now;
                        err.StoreName = dr.StoreName;
                        err.CustomerName = dr.CustomerFullName;
                        err.VendorName = string.Empty;
                        err.DocNumber = dr.TransactionNumber;
                        eList.Add(err);
                        if (showMessages) XtraMessageBox.Show(errmsg);
                        // Query failures are counted with customer errors; there is no separate
                        // counter for them.
                        _count_CustomerError++;
                    }
                    else
                    {
                        #region Get Invoice Details
                        //getting invoice details
                        checkpoint = "checked already synced";
                        var message = string.Format(
                            "This {0} for amount {1} is not recorded as synced. Sync Now?", 
                            type, dr.ArPayments);
                        // Defaults to Yes so that runs without messages sync without asking.
                        // Answering No queues nothing, saves nothing and changes no counter.
                        DialogResult confirm = DialogResult.Yes;
                        if (showMessages)
                        {
                            confirm = XtraMessageBox.Show(
                            message, "Confirm", MessageBoxButtons.YesNo);
                        }

                        if (confirm == DialogResult.Yes)
                        {
                            // Both shared buffers are cleared first so that values from a previous
                            // payment do not carry into this request.
                            retData.Clear();
                            ItemInfo.Clear();
                            var customerInfo = new QB_ApiCustomerInfo(dr);
                            // On a match, CustomerRef is filled with the QuickBooks reference sent
                            // below as CustomerRefID.
                            var customerResult = Instance.CheckCustomer(customerInfo, 
                                ref CustomerRef, ref CustomerName, strategy, true);
                            QbCustomerMessages = QbCustomerMessages + customerResult.LogString;

                            if (!customerResult.IsMatch)
                            {
                                var errmsg = "Customer Error: " + customerResult.ErrorMsg;
                                LogTrace("Sync Payment", "Transaction '" + transactionNumber + "' " + errmsg, Settings.Default.LoggingLevel);

                                // For this connection error, the company file path is appended so
                                // the log shows which file could not be reached.
                                if (errmsg.Contains("The hostname could not be parsed"))
                                {
                                    errmsg = errmsg + ", HostName: " + HelpClass.QBCompanyFile;
                                }

                                var err = QB_ErrorLog.Create(
                                    pm, Instance.QbCredential.CompanyCode, LoggingService.Instance, level);

                                err.PkId = transactionNumber;
                                err.Operation = type;
                                err.SetError(errmsg);
                                err.Date = DateTime.Now;
                                err.StoreName = dr.StoreName;
                                err.CustomerName = dr.CustomerFullName;
                                err.VendorName = string.Empty;
                                err.DocNumber = dr.TransactionNumber;
                                eList.Add(err);
                                if (showMessages) XtraMessageBox.Show(errmsg);
                                _count_CustomerError++;
                            }
                            #endregion
                            else
                            {
                                //Check if all Items In Invoice is existing in QBD
                                checkpoint = "checked customer";
                                // Fills the shared ItemInfo buffer, which is sent below as the
                                // ItemsInfo string.
                                var itemResult = Instance.BuildInvoiceInfo(dr, ref ItemInfo);
                                if (!itemResult.IsMatch)
                                {
                                    var errmsg = "Item Error: " + itemResult.ErrorMsg;
                                    LogTrace("Sync Payment", "Transaction '" + transactionNumber + "' " + errmsg, Settings.Default.LoggingLevel);

                                    if (errmsg.Contains("The hostname could not be parsed"))
                                    {
                                        errmsg = errmsg + ", HostName: " + HelpClass.QBCompanyFile;
                                    }

                                    var err = RT2_5.Models.QB_ErrorLog.Create(
                                        pm, Instance.QbCredential.CompanyCode, LoggingService.Instance, level);

                                    err.PkId = transactionNumber;
                                    err.Operation = type;
                                    err.SetError(errmsg);
                                    err.Date = DateTime.Now;
                                    err.StoreName = dr.StoreName;
                                    err.CustomerName = dr.CustomerFullName;
                                    err.VendorName = string.Empty;
                                    err.DocNumber = dr.TransactionNumber;
                                    eList.Add(err);
                                    if (showMessages) XtraMessageBox.Show(errmsg);
                                    _count_ItemError++;
                                }
                                else
                                {
                                    // Each checkpoint value records the last step that finished. The catch
                                    // block reports it so a failure can be placed between two
                                    // retData steps.
                                    checkpoint = "checked invoice info";
                                    retData.Add("CustomerRefID", CustomerRef);
                                    checkpoint = "set CustomerRefID";
                                    retData.Add("ItemsInfo", ItemInfo.ToString());
                                    checkpoint = "set ItemsInfo";

                                    // TxnDate is left out of the request when the row has no end
                                    // date.
                                    if (dr.EndDate != null)
                                    {
                                        retData.Add("TxnDate", clsCommon.ConvertDate_QBFormat(
                                            dr.EndDate.Value.ToString()));

                                        checkpoint = "Set TxnDate";
                                    }

                                    // DocNumber carries the store name with spaces removed, and
                                    // PrivateNote carries the transaction number, both passed
                                    // through RemoveSpecialCharacters.
                                    retData.Add("DocNumber", clsCommon.RemoveSpecialCharacters(
                                        dr.StoreName.Replace(" ", ""), "REFNUMBERSHORT"));
                                    checkpoint = "set DocNumber";

                                    retData.Add("PrivateNote", clsCommon.RemoveSpecialCharacters(
                                        dr.TransactionNumber.Replace(" ", ""), "Memo"));
                                    checkpoint = "set PrivateNote";

                                    // A null payment amount is sent as "0".
                                    retData.Add("TotalAmt", (dr.ArPayments ?? 0).ToString());
                                    checkpoint = "set TotalAmt";

                                    // A deposit account is sent only when it has an id and its
                                    // type, filled in by LoadConfigNames, is Bank or Other Current
                                    // Asset. Otherwise the request carries no deposit account at
                                    // all.
                                    if (!string.IsNullOrWhiteSpace(Instance.ConfigVM.DepositId) &&
                                        (Instance.ConfigVM.DepositType?.Equals("Bank") == true || 
                                         Instance.ConfigVM.DepositType?.Equals("Other Current Asset") == true))
                                    {
                                        retData.Add("DepositToAccountRef", Instance.ConfigVM.DepositName);
                                        retData.Add("DepositToAccountRefId", Instance.ConfigVM.DepositId);
                                    }

                                    // The AR account is optional and is added only when
                                    // configured.
                                    if (!string.IsNullOrWhiteSpace(ConfigVM.ArAccountId))
                                    {
                                        retData.Add("ARAccountRefId", Instance.ConfigVM.ArAccountId);
                                    }

                                    checkpoint = "built retdata";
                                    // Replaces the shared retMessage with the add response, so the
                                    // query result stored above is no longer available after this
                                    // call.
                                    HelpClass.retMessage = QBDReceivePayments.Add_QBReceiptPayments(retData);
                                    checkpoint = "sent request";
                                    // Only the exact status text "Add ReceiptPayments" counts as
                                    // success; any other value, including null, is treated as a
                                    // failure.
                                    var addStatus = HelpClass.retMessage["Status"];

                                    //Add success
                                    if (addStatus == "Add ReceiptPayments")
                                    {
                                        LogTrace("Sync Payment", "Transaction '" + transactionNumber + "' Synced Successfuly", Settings.Default.LoggingLevel);

                                        //add to history
                                        var syncHistory = QB_SyncHistory.Create(
                                            pm, Instance.QbCredential.CompanyCode, LoggingService.Instance, level);

                                        syncHistory.PkId = transactionNumber;
                                        syncHistory.TxnID = NameValueUtils.GetValue(HelpClass.retMessage, "TxnID");
                                        syncHistory.SyncToken = null;
                                        syncHistory.Type = type;
                                        syncHistory.SyncAmount = dr.ArPayments ?? 0;
                                        syncHistory.StoreName = dr.StoreName;
                                        syncHistory.CustomerName = dr.CustomerFullName;
                                        syncHistory.VendorName = string.Empty;
                                        syncHistory.DocNumber = dr.TransactionNumber;
                                        syncHistory.SyncDate = dr.EndDate;
                                        eList.Add(syncHistory);

                                        // This changes the credential object only in memory; it is
                                        // not queued in eList and is saved elsewhere.
                                        Instance.QbCredential.LastSyncArTime = dr.EndDate;

                                        if(showMessages) XtraMessageBox.Show(type + " Sync Successful.");
                                        _count_success++;
                                        // When updateVM is false, the row is left unmarked even
                                        // though the sync succeeded.
                                        if(updateVM) dr.IsSynced = true;
                                    }
                                    else
                                    {
                                        //failed
                                        LoggingService.Instance.LogTrace("SyncPayment", "RAW REQUEST: " + QBDReceivePayments.QBRequest, Settings.Default.LoggingLevel);
                                        // The raw request and response are logged only for failed
                                        // adds.
                                        LoggingService.Instance.LogTrace("SyncPayment", "RAW RESPONSE: " + QBDReceivePayments.QBResponse, Settings.Default.LoggingLevel);

                                        // addStatus may be null here; the message is then just
                                        // "Sync Error: ".
                                        var msg = "Sync Error: " + addStatus;
                                        LogTrace("Sync Payment", "Transaction '" + transactionNumber + "' " + msg, Settings.Default.LoggingLevel);

                                        if (msg.Contains("The hostname could not be parsed"))
                                        {
                                            msg = msg + ", HostName: " + HelpClass.QBCompanyFile;
                                        }

                                        var err = QB_ErrorLog.Create(
                                            pm, Instance.QbCredential.CompanyCode, LoggingService.Instance, level);

                                        err.PkId = transactionNumber;
                                        err.Operation = type;
                                        err.SetError(msg);
                                        err.Date = DateTime.Now;
                                        err.StoreName = dr.StoreName;
                                        err.CustomerName = dr.CustomerFullName;
                                        err.VendorName = string.Empty;
                                        err.DocNumber = dr.TransactionNumber;
                                        if (showMessages) XtraMessageBox.Show(msg);

                                        //try again if bad qb customer error
                                        if(CheckBadQbCustomerError(msg, CustomerRef) && retries > 0)
                                        {
                                            // Taking this path skips both the error counter and
                                            // queuing err, so a failure that succeeds on retry
                                            // leaves no error record. The continue re-runs the
                                            // whole pass from the history check.
                                            LogTrace("Sync Payment", "Bad QB Customer Error Processes. Retrying Sync.", Settings.Default.LoggingLevel);
                                            retries--;
                                            continue;
                                        }

                                        // Reached on a final failure, either because the error is
                                        // not a bad-customer case or because the single retry is
                                        // used up.
                                        _count_SyncError++;
                                        eList.Add(err);
                                    }
                                }
                            }
                        }
                    }
                    //save errors
                    checkpoint = "checking save";
                    // When nothing was queued, as after a declined prompt, no save is attempted.
                    if (eList.Count > 0)
                    {
                        //save to db local
                        GlobalPM.Instance.CheckIsConnected();
                        // The connection check runs before the save, so the save uses the current
                        // connection state.
                        GlobalPM.Instance.SaveEntitesSafely(eList, LoggingService.Instance, Settings.Default.LoggingLevel);
                    }
                }
                catch (System.Exception e)
                {
                    // Any entries queued in eList before the exception are not saved. Only the
                    // exception entry built below is written.
                    LoggingService.Instance.LogException(e, GlobalPM.Instance.ExCoreInfo, false);
                    LogTrace("SyncPayment", "Exception Checkpoint: " + checkpoint, Settings.Default.LoggingLevel);

                    // The error entry is saved at once in its own list, because the catch block
                    // cannot reach the try block's eList.
                    var err = QB_ErrorLog.Create(
                        pmLocal.PersistenceManager,
                        Instance.QbCredential.CompanyCode,
                        LoggingService.Instance,
                        Settings.Default.LoggingLevel);

                    err.PkId = dr.TransactionNumber;
                    err.Operation = type;
                    err.SetError("Exception: " + e.Message);
                    err.Date = DateTime.Now;
                    err.StoreName = dr.StoreName;
                    err.CustomerName = dr.CustomerFullName;
                    err.VendorName = string.Empty;
                    err.DocNumber = dr.TransactionNumber;

                    pmLocal.SaveEntitesSafely(
                        new EntityList<Entity> { err }, LoggingService.Instance, Settings.Default.LoggingLevel);

                    // The message shows the last checkpoint reached, which tells how far the
                    // request was built before it failed.
                    if (showMessages) XtraMessageBox.Show(err.Error + Environment.NewLine + "checkpoint: " + checkpoint);
                    _count_Exception++;
                }

                // Every path ends the loop here or at an earlier break; only the bad-customer
                // retry goes round again.
                break;
            }
            
            // Empty when the customer check was never reached, for example after a history hit or
            // a query match.
            return QbCustomerMessages;
        }
        #endregion
    }
}
