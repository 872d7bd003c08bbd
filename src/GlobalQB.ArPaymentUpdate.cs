/*
 * Pushes an edit of an already-synced accounts-receivable payment to QuickBooks Desktop and
 * records the outcome. SyncPayment_Update looks up the existing payment by the TxnID held in the
 * given history item, resolves the customer and line items, fills the shared retUpdateData
 * collection and sends a modify request. A success adds a new sync history entry and moves the
 * credential's last AR sync time forward. Each failure adds an error log entry, and the entries of
 * one attempt are saved together at its end. The class-level counters, retQueryData,
 * retUpdateData, ItemInfo and HelpClass.retMessage are shared fields, and each call clears and
 * refills them before use.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using IdeaBlade.Persistence;
using QBDCls;
using RT2_5.Models;
using RT_QbDesktopLink.Properties;
using RT_QbDesktopLink.QBDesktopClasses;
using RT_QbDesktopLink.QBDesktopClasses.HelperClass;
using RT_QbDesktopLink.ViewModels;
using EntityServices.Services;
using EntityServices.ViewModels;
using libQBdll;

namespace RT_QbDesktopLink
{
    public sealed partial class GlobalQB
    {
        /// <summary>
        /// Returns only the customer-check log text. Outcomes reach the caller through the _count_
        /// fields, the saved log and history entities, optional message boxes and, when updateVM is
        /// true, dr.IsSynced.
        /// </summary>
        public string SyncPayment_Update(viewQuickBooksCustomerArViewModel dr, QB_SyncHistory historyItem, bool showMessages, bool updateVM)
        {
            string ret = string.Empty;
            GlobalPM _mgr = GlobalPM.Instance;
            PersistenceManager _pm = _mgr.PersistenceManager;
            var LoggingLevel = Settings.Default.LoggingLevel;

            // Starting name handed to CheckCustomer, which may rewrite it through ref. For "Ann"
            // and "Lee" it is "Ann Lee"; a null first name gives " Lee", since concatenating null
            // adds nothing.
            string CusNewName = dr.CustomerFirstName + " " + dr.CustomerLastName;
            string CustomerRefID = "";
            string Operation = "Payment Update";
            // Moved forward as the update is built, so the catch block can report how far the
            // attempt got before an exception.
            string logCheckpoint = "start";

            // Allows one extra pass of the loop below, and only after a bad-customer sync error.
            var retryLimit = 1;
            // Each pass ends at the break after the try/catch unless the retry branch uses
            // continue, so the body runs at most twice.
            while (true)
            {

                // The transaction number is used as PkId on every error log and sync history entry
                // written here.
                string _PKId = dr.TransactionNumber;
                try
                {
                    // Declared inside the loop, so a retried pass starts with an empty batch and
                    // drops anything queued by the failed pass.
                    EntityList<Entity> saveList = new EntityList<Entity>();
                    QueryStrategy _Qs = QueryStrategy.Normal;
                    // Reads go to the data source first only while the persistence manager is
                    // connected. The chosen strategy is passed on to CheckCustomer.
                    if (_mgr.IsConnected) { _Qs = QueryStrategy.DataSourceThenCache; }
                    // Cleared first so keys from an earlier query are not sent with this one.
                    retQueryData.Clear();
                    retQueryData.Add("TxnId", historyItem.TxnID);
                    QbMethodResult qrResult = QBDReceivePayments.Query_QBReceivePayments(retQueryData);
                    HelpClass.retMessage = qrResult?.dicResult ?? new NameValueCollection();
                    // No row for the stored TxnID means there is nothing to modify. The else
                    // branch only traces the raw request and writes no error log.
                    if (HelpClass.dtQBMaster.Rows.Count > 0)
                    {
                        // Both shared builders are reset so a previous payment's fields or items
                        // cannot leak into this request.
                        retUpdateData.Clear();
                        ItemInfo.Clear();
                        DataRow dtRow = HelpClass.dtQBMaster.Rows[0];
                        // The modify request is keyed by the TxnID and EditSequence read from the
                        // first returned row. A retry re-queries and so picks up a fresh
                        // EditSequence.
                        string TxnID = RowGetValue(dtRow, "TxnID");
                        string EditSequence = RowGetValue(dtRow, "EditSequence");
                        retUpdateData.Add("TxnId", TxnID);
                        retUpdateData.Add("EditSequence", EditSequence);

                        QBDesktopClasses.HelperClass.QB_ApiCustomerInfo customerInfo = new QBDesktopClasses.HelperClass.QB_ApiCustomerInfo(dr);
                        // Sets CustomerRefID through ref. That value is later sent as the customer
                        // reference and checked again when a sync error comes back.
                        QbCustomerResult custResult = GlobalQB.Instance.CheckCustomer(customerInfo, ref CustomerRefID, ref CusNewName, _Qs, true);
                        ret += custResult.LogString;
                        if (!custResult.IsMatch)
                        {
                            string errMsg = "Customer Error: " + custResult.ErrorMsg;
                            // The company file path is appended only for host-name parse failures,
                            // to show which file QuickBooks could not reach.
                            if (errMsg.Contains("The hostname could not be parsed")) { errMsg += ", HostName: " + HelpClass.QBCompanyFile; }
                            QB_ErrorLog ErrorLog = QB_ErrorLog.Create(_pm, GlobalQB.Instance.QbCredential.CompanyCode, LoggingService.Instance, LoggingLevel);
                            ErrorLog.PkId = _PKId;
                            ErrorLog.Operation = Operation;
                            ErrorLog.SetError(errMsg);
                            ErrorLog.Date = DateTime.Now;
                            ErrorLog.StoreName = dr.StoreName;
                            ErrorLog.CustomerName = dr.CustomerFullName;
                            ErrorLog.VendorName = string.Empty;
                            ErrorLog.DocNumber = dr.TransactionNumber;
                            saveList.Add(ErrorLog);
                            if (showMessages) XtraMessageBox.Show(errMsg);
                            _count_CustomerError++;
                        }
                        else
                        {
                            logCheckpoint = "checked customer";

                            // Fills ItemInfo through ref; its ToString() output becomes the
                            // ItemsInfo field of the request.
                            QbCheckResult itemResult = GlobalQB.Instance.BuildInvoiceInfo(dr, ref ItemInfo);
                            if (!itemResult.IsMatch)
                            {
                                string errMsg = "Item Error: " + itemResult.ErrorMsg;
                                if (errMsg.Contains("The hostname could not be parsed")) { errMsg += ", HostName: " + HelpClass.QBCompanyFile; }
                                QB_ErrorLog ErrorLog = QB_ErrorLog.Create(_pm, GlobalQB.Instance.QbCredential.CompanyCode, LoggingService.Instance, LoggingLevel);
                                ErrorLog.PkId = _PKId;
                                ErrorLog.Operation = Operation;
                                ErrorLog.SetError(errMsg);
                                ErrorLog.Date = DateTime.Now;
                                ErrorLog.StoreName = dr.StoreName;
                                ErrorLog.CustomerName = dr.CustomerFullName;
                                ErrorLog.VendorName = string.Empty;
                                ErrorLog.DocNumber = dr.TransactionNumber;
                                saveList.Add(ErrorLog);
                                if (showMessages) XtraMessageBox.Show(errMsg);
                                _count_ItemError++;
                            }
                            else
                            {
                                logCheckpoint = "checked invoice info";
                                retUpdateData.Add("CustomerRefID", CustomerRefID);
                                logCheckpoint = "set CustomerRefID";
                                retUpdateData.Add("ItemsInfo", ItemInfo.ToString());
                                logCheckpoint = "set ItemsInfo";
                                // Without an EndDate the update carries no TxnDate.
                                if (dr.EndDate.HasValue)
                                {
                                    retUpdateData.Add("TxnDate", QBDesktopClasses.HelperClass.clsCommon.ConvertDate_QBFormat(dr.EndDate.Value.ToString()));
                                    logCheckpoint = "Set TxnDate";
                                }
                                // DocNumber comes from the store name, with spaces removed and
                                // then filtered under the "REFNUMBERSHORT" rule. PrivateNote is
                                // built from the transaction number the same way under the "Memo"
                                // rule.
                                retUpdateData.Add("DocNumber", QBDesktopClasses.HelperClass.clsCommon.RemoveSpecialCharacters(dr.StoreName.Replace(" ", ""), "REFNUMBERSHORT"));
                                logCheckpoint = "set DocNumber";
                                retUpdateData.Add("PrivateNote", QBDesktopClasses.HelperClass.clsCommon.RemoveSpecialCharacters(dr.TransactionNumber.Replace(" ", ""), "Memo"));
                                logCheckpoint = "set PrivateNote";
                                // A null ArPayments is sent as "0".
                                retUpdateData.Add("TotalAmt", dr.ArPayments.GetValueOrDefault().ToString());
                                logCheckpoint = "set TotalAmt";

                                // The deposit account is added only when DepositId is non-blank
                                // and DepositType is exactly "Bank" or "Other Current Asset". The
                                // comparison is case-sensitive, and a null type counts as no
                                // match.
                                if (!string.IsNullOrWhiteSpace(GlobalQB.Instance.ConfigVM.DepositId) && ((GlobalQB.Instance.ConfigVM.DepositType?.Equals("Bank") ?? false) ||
                                    (GlobalQB.Instance.ConfigVM.DepositType?.Equals("Other Current Asset") ?? false)))
                                {
                                    retUpdateData.Add("DepositToAccountRef", GlobalQB.Instance.ConfigVM.DepositName);
                                    retUpdateData.Add("DepositToAccountRefId", GlobalQB.Instance.ConfigVM.DepositId);
                                }
                                // Only the AR spellings of DepositType qualify here, so at most
                                // one of the deposit and AR account references is ever added.
                                if (!string.IsNullOrWhiteSpace(ConfigVM.ArAccountId) && ((GlobalQB.Instance.ConfigVM.DepositType?.Equals("Accounts Receivable") ?? false) ||
                                    (GlobalQB.Instance.ConfigVM.DepositType?.Equals("AccountsReceivable") ?? false)))
                                {
                                    retUpdateData.Add("ARAccountRefId", GlobalQB.Instance.ConfigVM.ArAccountId);
                                }

                                //ReceivePayment
                                QBDCls.HelpClass.retMessage = libQBdll.QBDReceivePayments.Mod_QBReceiptPayments(retUpdateData);
                                // The raw request and response traces are written after the modify
                                // call, so they show what was actually exchanged.
                                logCheckpoint = "sent request";

                                //Raw Response
                                LoggingService.Instance.LogTrace("SyncPayment_Update", "Payment Update RAW REQUEST: " + QBDReceivePayments.QBRequest, Settings.Default.LoggingLevel);
                                LoggingService.Instance.LogTrace("SyncPayment_Update", "Payment Update RAW RESPONSE: " + QBDReceivePayments.QBResponse, Settings.Default.LoggingLevel);

                                string status = QBDCls.HelpClass.retMessage["Status"];
                                // A null status fails this check and falls through to the error
                                // branch, where the ?. test below guards against it.
                                if (status == libQBdll.QBDReceivePayments.Success_Mod)
                                {
                                    // A new history row is created rather than editing
                                    // historyItem. It takes the TxnID from the response, and
                                    // SyncAmount is 0 when ArPayments is null.
                                    QB_SyncHistory SyncHistory = QB_SyncHistory.Create(_pm, GlobalQB.Instance.QbCredential.CompanyCode, LoggingService.Instance, LoggingLevel);
                                    SyncHistory.PkId = _PKId;
                                    SyncHistory.TxnID = NameValueUtils.GetValue(HelpClass.retMessage, "TxnID");
                                    SyncHistory.SyncToken = null;
                                    SyncHistory.Type = Operation;
                                    SyncHistory.SyncAmount = dr.ArPayments.GetValueOrDefault();
                                    SyncHistory.StoreName = dr.StoreName;
                                    SyncHistory.CustomerName = dr.CustomerFullName;
                                    SyncHistory.VendorName = string.Empty;
                                    SyncHistory.DocNumber = dr.TransactionNumber;
                                    SyncHistory.SyncDate = dr.EndDate;
                                    saveList.Add(SyncHistory);
                                    // Set in memory here even when EndDate is null; it is not part
                                    // of saveList.
                                    GlobalQB.Instance.QbCredential.LastSyncArTime = dr.EndDate;
                                    if (showMessages) XtraMessageBox.Show(Operation + " Sync Successful.");
                                    _count_success++;
                                    if (updateVM) dr.IsSynced = true;
                                }
                                else
                                {
                                    string errMsg = "Sync Error: " + status;
                                    if (status?.Contains("The hostname could not be parsed") == true) { errMsg += ", HostName: " + HelpClass.QBCompanyFile; }

                                    QB_ErrorLog ErrorLog = QB_ErrorLog.Create(_pm, GlobalQB.Instance.QbCredential.CompanyCode, LoggingService.Instance, LoggingLevel);
                                    ErrorLog.PkId = _PKId;
                                    ErrorLog.Operation = Operation;
                                    ErrorLog.SetError(errMsg);
                                    ErrorLog.Date = DateTime.Now;
                                    ErrorLog.StoreName = dr.StoreName;
                                    ErrorLog.CustomerName = dr.CustomerFullName;
                                    ErrorLog.VendorName = string.Empty;
                                    ErrorLog.DocNumber = dr.TransactionNumber;
                                    if (showMessages) XtraMessageBox.Show(errMsg);
                                    // On the first bad-customer error the loop restarts from the
                                    // query. That attempt's error log is not queued and
                                    // _count_SyncError is not incremented. A second such error is
                                    // counted and logged.
                                    if (CheckBadQbCustomerError(errMsg, CustomerRefID) && retryLimit > 0)
                                    {
                                        LogTrace("Sync Payment", "Bad QB Customer Error Processes. Retrying Sync.", Settings.Default.LoggingLevel);
                                        retryLimit--;
                                        continue;
                                    }
                                    _count_SyncError++;
                                    saveList.Add(ErrorLog);
                                }
                            }
                        }
                    }
                    else
                    {
                        LoggingService.Instance.LogTrace("SyncPayment_Update", "SyncPayment_Update: Query RAW REQUEST: " + QBDReceivePayments.QBRequest, Settings.Default.LoggingLevel);
                    }
                    // Empty when no row was found, or when the only failure was the one being
                    // retried.
                    if (saveList.Count > 0)
                    {
                        _mgr.SaveEntitesSafely(saveList, LoggingService.Instance, Settings.Default.LoggingLevel);
                    }
                }
                catch (Exception ex)
                {
                    // The exception log is saved right away on its own, apart from the batch, and
                    // anything already queued in saveList is not saved.
                    LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                    // Traced so the log shows the step that failed; the checkpoint text is also
                    // shown in the message box below.
                    LogTrace("SyncPayment_Update", "Exception Checkpoint: " + logCheckpoint, Settings.Default.LoggingLevel);
                    QB_ErrorLog ErrorLog = QB_ErrorLog.Create(_mgr.PersistenceManager, GlobalQB.Instance.QbCredential.CompanyCode, LoggingService.Instance, Settings.Default.LoggingLevel);
                    ErrorLog.PkId = dr.TransactionNumber;
                    ErrorLog.Operation = Operation;
                    ErrorLog.SetError("Exception: " + ex.Message);
                    ErrorLog.Date = DateTime.Now;
                    ErrorLog.StoreName = dr.StoreName;
                    ErrorLog.CustomerName = dr.CustomerFullName;
                    ErrorLog.VendorName = string.Empty;
                    ErrorLog.DocNumber = dr.TransactionNumber;
                    _mgr.SaveEntitesSafely(new EntityList<Entity> { ErrorLog }, LoggingService.Instance, Settings.Default.LoggingLevel);
                    if (showMessages) XtraMessageBox.Show(ErrorLog.Error + Environment.NewLine + "checkpoint: " + logCheckpoint);
                    _count_Exception++;
                }
                // Reached by success, by every logged error and by the catch block, so only the
                // retry path repeats.
                break;
            }
            // After a retry this holds the customer log text of both passes, concatenated.
            return ret;
        }

    }
}
