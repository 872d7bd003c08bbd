/*
 * Updates an existing QuickBooks Desktop credit memo from a point-of-sale AR record. The method
 * queries the memo by the TxnID stored in an earlier sync history row and reads its TxnID,
 * EditSequence and existing line IDs. It then resolves the customer and items and sends a
 * modification request built in the shared retUpdateData and ItemInfo fields. Each customer error,
 * item error, mod failure or mod success adds an error log or a new sync history entity to a
 * per-pass list, which is saved in one batch at the end. Exceptions are logged and saved on their
 * own, and a mod failure that CheckBadQbCustomerError flags is retried once by looping back to the
 * query.
 */
using DevExpress.XtraEditors;
using EntityServices.Services;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using QBDCls;
using RT2_5.Models;
using RT_QbDesktopLink.QBDesktopClasses;
using RT_QbDesktopLink.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Settings = RT_QbDesktopLink.Properties.Settings;
using HelperClass = RT_QbDesktopLink.QBDesktopClasses.HelperClass;

namespace RT_QbDesktopLink
{
    public sealed partial class GlobalQB
    {
        #region SyncARCM Sync
        /// <summary>
        /// Sync Update
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="historyItem"></param>
        /// <param name="showMessages"></param>
        /// <param name="updateVM"></param>
        /// <returns></returns>
        public string SyncARCM_Update(viewQuickBooksCustomerArViewModel dr, QB_SyncHistory historyItem, bool showMessages, bool updateVM)
        {
            // Holds the status string of the latest QuickBooks call; the mod result overwrites the
            // query result.
            string syncStatus = string.Empty;
            string logString = string.Empty;
            GlobalPM globalPM = GlobalPM.Instance;
            // Starts as first plus last name and is passed by ref to CheckCustomer, which may
            // replace it.
            string CustomerName = $"{dr.CustomerFirstName} {dr.CustomerLastName}";
            // Filled by CheckCustomer through ref and used both in the mod request and in the
            // bad-customer retry check; being declared outside the loop, a retry pass hands the
            // previous pass's value back to CheckCustomer.
            string CustomerRefID = string.Empty;
            string type = "CreditMemo Update";
            // One retry at most: the retry branch decrements this before continuing, so a second
            // flagged failure falls through to the sync error count.
            int retryCount = 1;

            // The body runs once and ends at the break below; only the retry branch's continue
            // starts another pass.
            while (true)
            {
                try
                {
                    // A new list is created on every pass, so a retry pass starts with no
                    // collected entities.
                    EntityList<Entity> saveEntities = new EntityList<Entity>();                    
                    // Offline runs use Normal; when connected, CheckCustomer is asked to read the
                    // data source before the cache.
                    QueryStrategy queryStrategy = QueryStrategy.Normal;
                    if (globalPM.IsConnected)
                    {
                        queryStrategy = QueryStrategy.DataSourceThenCache;
                    }

                    /*
                     * TxnLineID is the PK of CreditMemoLine, 
                     * In QB a single CreditMemo can be applied by 2 or more payments. In such cases this maps to CreditMemo Sync transactions
                     * What to do if item is removed from Voucher, but the Txnline still remains in this CreditMemo as -ve amount.
                     * The Sync will Add multiple sync transactions and leave 2 or more data lines of same type and ref num in multiple sync transactions
                     * Update the CreditMemo with new details retrieved from POS for the same CreditMemo
                     * How do we know which items to remove from the current CreditMemo
                     * 
                     * Query CreditMemo using TxnId from the sync History
                     * Get the InvoiceLineRetId for the TxnLineId of the invoice
                     * Any of the InvoiceLinedRetID not processed are deleted
                     * Set the RetID and Quantity for the rest
                     */
                    retQueryData.Clear();
                    // Keying the query on the history row's TxnID means the memo updated is the
                    // one recorded by the earlier sync, not one found by number.
                    retQueryData.Add("TxnId", historyItem.TxnID);

                    // The reply is a name-value map kept in the shared HelpClass.retMessage; its
                    // Status entry decides which branch runs.
                    HelpClass.retMessage = QBDCreditMemo.Query_CreditMemo(retQueryData, "");
                    syncStatus = HelpClass.retMessage["Status"];

                    if (syncStatus == QBDCreditMemo.Success_Query)
                    {
                        // Both are shared instance fields, cleared here so values from an earlier
                        // record or pass do not leak into this request; overlapping calls would
                        // share them.
                        retUpdateData.Clear();
                        ItemInfo.Clear();

                        var TxnID = NameValueUtils.GetValue(HelpClass.retMessage, "TxnID");
                        // The EditSequence read here is sent back with the mod, and QuickBooks
                        // rejects a mod carrying a stale one, which is why a retry re-queries
                        // before modifying again.
                        var EditSequence = NameValueUtils.GetValue(HelpClass.retMessage, "EditSequence");

                        retUpdateData.Add("TxnId", TxnID);
                        retUpdateData.Add("EditSequence", EditSequence);

                        var retLines = new List<string>();
                        // Existing line IDs arrive as one comma-separated string; "B2,A1" becomes
                        // the sorted list ["A1","B2"], and an empty or blank value leaves the list
                        // empty.
                        var retLinesCollection = NameValueUtils.GetValue(HelpClass.retMessage, "TxnLineID");

                        if (!String.IsNullOrWhiteSpace(retLinesCollection))
                        {
                            retLines = retLinesCollection.Split(',').OrderBy(x => x)?.ToList() ?? new List<string>();
                        }

                        // Customer lookup details are taken from the same AR row that supplies the
                        // memo fields.
                        var apiCustomerInfo = new HelperClass.QB_ApiCustomerInfo(dr);

                        // On a match this fills CustomerRefID for the mod request; its log text is
                        // appended whether or not it matched.
                        QbCustomerResult customerResult = Instance.CheckCustomer(apiCustomerInfo, ref CustomerRefID, ref CustomerName, queryStrategy, true);

                        logString += customerResult.LogString;

                        if (!customerResult.IsMatch) // Customer is not found go to next Record
                        {
                            // No request is sent for this record; the failure is only logged and
                            // counted.
                            var errorMsg = $"Customer Error: {customerResult.ErrorMsg}";

                            // Avoid bug in QbXml.Dll where hostname is appended to the query
                            if (errorMsg.Contains("The hostname could not be parsed"))
                            {
                                // Adds the company file name so the stored error shows which file
                                // the failed connection used.
                                errorMsg += $", HostName: {HelpClass.QBCompanyFile}";
                            }

                            LogTrace("SyncCreditMemo", "CreditMemo Customer Error: " + customerResult.ErrorMsg, Settings.Default.LoggingLevel);
                            // The error log is keyed by transaction number and is saved with the
                            // rest of the batch at the end of the pass.
                            var log = QB_ErrorLog.Create(globalPM.PersistenceManager, Instance.QbCredential.CompanyCode, LoggingService.Instance, Settings.Default.LoggingLevel);

                            log.PkId = dr.TransactionNumber;
                            log.Operation = type;
                            log.SetError(errorMsg);
                            log.Date = DateTime.Now;
                            log.StoreName = dr.StoreName;
                            log.CustomerName = dr.CustomerFullName;
                            log.VendorName = String.Empty;
                            log.DocNumber = dr.TransactionNumber;

                            saveEntities.Add(log);
                            // Message boxes appear only in interactive runs; batch callers pass
                            // false.
                            if (showMessages) XtraMessageBox.Show(log.Error);
                            // These counters are instance fields that accumulate across calls, so
                            // they tally a whole run rather than this record.
                            _count_CustomerError++;
                        }
                        else
                        {
                            // Fills ItemInfo through ref with the credit memo lines, using the
                            // configured item name.
                            QbCheckResult result = Instance.ItemsARCMInfo(dr, ref ItemInfo, Instance.ConfigVM.ItemName);

                            logString += result.LogString;

                            if (!result.IsMatch) // Item is not found go to next Record
                            {
                                var errorMsg = $"Item Error: {result.ErrorMsg}";
                                // Avoid bug in QbXml.Dll where hostname is appended to the query
                                if (errorMsg.Contains("The hostname could not be parsed"))
                                {
                                    errorMsg += $", HostName: {HelpClass.QBCompanyFile}";
                                }

                                LogTrace("SyncCreditMemo", "CreditMemo Item Error: " + result.ErrorMsg, Settings.Default.LoggingLevel);
                                var log = QB_ErrorLog.Create(globalPM.PersistenceManager, Instance.QbCredential.CompanyCode, LoggingService.Instance, Settings.Default.LoggingLevel);
                                log.PkId = dr.TransactionNumber;
                                log.Operation = type;
                                log.SetError(errorMsg);
                                log.Date = DateTime.Now;
                                log.StoreName = dr.StoreName;
                                log.CustomerName = dr.CustomerFullName;
                                log.VendorName = String.Empty;
                                log.DocNumber = dr.TransactionNumber;

                                saveEntities.Add(log);
                                if (showMessages) XtraMessageBox.Show(log.Error);
                                _count_ItemError++;
                            }
                            else
                            {
                                // Customer is found - Update the Credit Memo in QB
                                retUpdateData.Add("CustomerRefID", CustomerRefID);
                                // The item lines travel to the mod request as a single string
                                // produced by ItemInfo.ToString.
                                retUpdateData.Add("ItemsInfo", ItemInfo.ToString());
                                // TxnDate is sent only when EndDate has a value; otherwise the
                                // memo's date is left out of the request.
                                if (dr.EndDate.HasValue)
                                    retUpdateData.Add("TxnDate", HelperClass.clsCommon.ConvertDate_QBFormat(dr.EndDate.Value.ToString()));
                                // DocNumber is built from the store name while Memo holds the
                                // transaction number, each passed through RemoveSpecialCharacters
                                // with its own rule name.
                                retUpdateData.Add("DocNumber", HelperClass.clsCommon.RemoveSpecialCharacters(dr.StoreName, "REFNUMBERSHORT"));
                                retUpdateData.Add("Memo", HelperClass.clsCommon.RemoveSpecialCharacters(dr.TransactionNumber, "Memo"));
                                // The sign is dropped, so charges of -25 and 25 both send 25, and
                                // null charges send 0.
                                retUpdateData.Add("TotalAmt", Math.Abs(dr.ArCharges.GetValueOrDefault()).ToString());

                                // The AR account is sent only when an account id is set and the
                                // deposit type matches either spelling of Accounts Receivable; the
                                // id check reads ConfigVM while the value sent comes from
                                // Instance.ConfigVM.
                                if (!String.IsNullOrWhiteSpace(ConfigVM.ArAccountId) && (Instance.ConfigVM.DepositType?.Equals("Accounts Receivable") == true || Instance.ConfigVM.DepositType?.Equals("AccountsReceivable") == true))
                                {
                                    retUpdateData.Add("ARAccountRefId", Instance.ConfigVM.ArAccountId);
                                }

                                // The old line IDs go with the new data so the mod request can
                                // refer to the lines already on the memo.
                                HelpClass.retMessage = QBDCreditMemo.Mod_CreditMemo(retUpdateData, retLines);

                                // Raw request and response XML are traced at the configured
                                // logging level for diagnosing failed mods.
                                LoggingService.Instance.LogTrace("SyncCreditMemo", "SyncCreditMemo_Update_Mod RAW REQUEST: " + QBDCreditMemo.QBRequest, Settings.Default.LoggingLevel);
                                LoggingService.Instance.LogTrace("SyncCreditMemo", "SyncCreditMemo_Update_Mod RAW RESPONSE: " + QBDCreditMemo.QBResponse, Settings.Default.LoggingLevel);

                                syncStatus = HelpClass.retMessage["Status"];

                                LogTrace("SyncCreditMemo", $"SyncCreditMemo_Update_Mod Status: {syncStatus}", Settings.Default.LoggingLevel);

                                if (syncStatus == QBDCreditMemo.Success_Mod)
                                {                                    
                                    // Success adds a new history row rather than editing
                                    // historyItem; its TxnID comes from the mod reply.
                                    var sHistory = QB_SyncHistory.Create(globalPM.PersistenceManager, Instance.QbCredential.CompanyCode, LoggingService.Instance, Settings.Default.LoggingLevel);
                                    sHistory.PkId = dr.TransactionNumber;
                                    sHistory.TxnID = NameValueUtils.GetValue(HelpClass.retMessage, "TxnID");
                                    sHistory.SyncToken = null;
                                    sHistory.Type = type;
                                    sHistory.SyncAmount = dr.ArCharges.GetValueOrDefault();
                                    sHistory.StoreName = dr.StoreName;
                                    sHistory.CustomerName = dr.CustomerFullName;
                                    sHistory.VendorName = String.Empty;
                                    sHistory.DocNumber = dr.TransactionNumber;
                                    sHistory.SyncDate = dr.EndDate;
                                    
                                    saveEntities.Add(sHistory);                                  

                                    // The last AR sync time moves to this record's end date in
                                    // memory; it is not added to saveEntities here.
                                    Instance.QbCredential.LastSyncArTime = dr.EndDate;

                                    if (showMessages) XtraMessageBox.Show($"{type} Sync Successful");
                                    _count_success++;

                                    // The view-model row is marked synced only when the caller
                                    // asks for it.
                                    if (updateVM)
                                        dr.IsSynced = true;
                                }
                                else
                                {
                                    // The failure message is built from the raw status string
                                    // returned by the mod call.
                                    var errorMsg = $"Sync Error: {syncStatus}";
                                    // Avoid bug in QbXml.Dll where hostname is appended to the query
                                    if (syncStatus.Contains("The hostname could not be parsed"))
                                    {
                                        errorMsg += $", HostName: {HelpClass.QBCompanyFile}";
                                    }

                                    QB_ErrorLog log = QB_ErrorLog.Create(globalPM.PersistenceManager, Instance.QbCredential.CompanyCode, LoggingService.Instance, Settings.Default.LoggingLevel);
                                    log.PkId = dr.TransactionNumber;
                                    log.Operation = type;
                                    log.SetError(errorMsg);
                                    log.Date = DateTime.Now;
                                    log.StoreName = dr.StoreName;
                                    log.CustomerName = dr.CustomerFullName;
                                    log.VendorName = String.Empty;
                                    log.DocNumber = dr.TransactionNumber;

                                    saveEntities.Add(log);                                    
                                    if (showMessages) XtraMessageBox.Show(log.Error);

                                    // A flagged bad-customer failure with a retry left starts a
                                    // new pass from the query, skipping the save and break below
                                    // and leaving the sync error count unchanged.
                                    if (CheckBadQbCustomerError(errorMsg, CustomerRefID) && retryCount > 0)
                                    {
                                        LogTrace("Sync CreditMemo", "Bad QB Customer Error Processes. Retrying Sync.", Settings.Default.LoggingLevel);
                                        retryCount--;
                                        continue;
                                    }

                                    // Counted only when no retry is taken.
                                    _count_SyncError++;
                                }
                            }
                        }                        
                    }
                    else
                    {
                        // A failed query only writes trace lines: no entity is created and no
                        // counter changes.
                        LoggingService.Instance.LogTrace("SyncCreditMemo", "SyncCreditMemo_Update: Query Status: " + syncStatus, Settings.Default.LoggingLevel);
                        LoggingService.Instance.LogTrace("SyncCreditMemo", "SyncCreditMemo_Update: Query RAW REQUEST: " + QBDCreditMemo.QBRequest, Settings.Default.LoggingLevel);
                        LoggingService.Instance.LogTrace("SyncCreditMemo", "SyncCreditMemo_Update: Query RAW RESPONSE: " + QBDCreditMemo.QBResponse, Settings.Default.LoggingLevel);
                    }

                    // The save runs only when something was collected; the connection state is
                    // refreshed first.
                    if (saveEntities.Count > 0)
                    {
                        globalPM.CheckIsConnected();
                        globalPM.SaveEntitesSafely(saveEntities, LoggingService.Instance, Settings.Default.LoggingLevel);
                    }
                }
                catch (Exception e)
                {
                    // The exception text is appended to the returned log and stored as an error
                    // log of its own.
                    LoggingService.Instance.LogException(e, globalPM.ExCoreInfo);

                    logString = $"{logString}{Environment.NewLine}SyncARCM Exception: {e.Message}";
                    QB_ErrorLog log = QB_ErrorLog.Create(globalPM.PersistenceManager, Instance.QbCredential.CompanyCode, LoggingService.Instance, Settings.Default.LoggingLevel);
                    log.PkId = dr.TransactionNumber;
                    log.Operation = type;
                    log.SetError($"Exception: {e.Message}");
                    log.Date = DateTime.Now;
                    log.StoreName = dr.StoreName;
                    log.CustomerName = dr.CustomerFullName;
                    log.VendorName = String.Empty;
                    log.DocNumber = dr.TransactionNumber;
                    // Saved immediately in its own list, because the batch save inside the try
                    // block is skipped when an exception is thrown.
                    globalPM.SaveEntitesSafely(new EntityList<Entity> { log }, LoggingService.Instance, Settings.Default.LoggingLevel);
                    if (showMessages) XtraMessageBox.Show(log.Error);
                    _count_Exception++;
                }

                // Reached after a normal pass and after the catch, so an exception never causes a
                // retry.
                break;
            }

            // Returns only the collected customer, item and exception log text; callers read the
            // success or failure outcome from the counters and saved entities.
            return logString;
        }
        #endregion
    }
}
