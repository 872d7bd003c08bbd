/*
 * Voids a QuickBooks Desktop receive-payment that an earlier sync already sent, working from one
 * accounts-receivable view-model row whose transaction number carries a " (Void)" suffix. It first
 * checks the sync history: it stops if the void itself is already recorded, and otherwise needs
 * the original payment's history row to get that payment's QuickBooks TxnID. It then queries that
 * payment, checks the customer, builds the item lines and sends a modify request that sets the
 * total to zero. Each outcome is written as a sync-history or error-log entity and tallied in the
 * class's counters, and one retry is allowed when a sync error is judged a bad-customer error.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using EntityServices.DTO;
using EntityServices.Services;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using QBDCls;
using RT_QbDesktopLink.Properties;
using RT_QbDesktopLink.QBDesktopClasses;
using RT_QbDesktopLink.QBDesktopClasses.HelperClass;
using RT_QbDesktopLink.ViewModels;
using RT2_5.Models;
using QBCustomerResult = RT_QbDesktopLink.QBDesktopClasses.QbCustomerResult;


namespace RT_QbDesktopLink
{
    public sealed partial class GlobalQB
    {
        /// <summary>
        /// Returns the customer-check log text gathered across passes. The text is empty when the
        /// void was already synced, when the original payment has no history, or when QuickBooks
        /// returns no row for it. showMessages turns on a message box for each outcome, and
        /// updateVM lets a success mark dr as synced.
        /// </summary>
        public string SyncPayment_Void(viewQuickBooksCustomerArViewModel dr,  bool showMessages, bool updateVM)
        {
            var txtlog = string.Empty;
            GlobalPM pm = RT_QbDesktopLink.GlobalPM.Instance;
            PersistenceManager manager = pm.PersistenceManager;
            var loggingLevel = Settings.Default.LoggingLevel;
            // The voided payment's key drops the " (Void)" suffix, so "1042 (Void)" becomes "1042".
            // This value finds the payment's history and is used for DocNumber, the private note
            // and the exception log.
            var pkId = dr.TransactionNumber.Replace(" (Void)", "");

            // Passed by ref to CheckCustomer together with customerRefId. CheckCustomer fills
            // customerRefId, which is later sent as CustomerRefID and also given to the
            // bad-customer check.
            var customerDisplay = dr.CustomerFirstName + " " + dr.CustomerLastName;
            var customerRefId = string.Empty;

            var dispType = "Payment Void";
            // checkpoint advances as the request is assembled, so the catch can log and show how
            // far a failed pass got.
            var checkpoint = "start";
            var methodName = "SyncPayment_Void";
            // Allows exactly one retry: a bad-customer sync error decrements it and restarts the
            // loop, and every other path reaches the break after the try.
            int retriesLeft = 1;
            while (true)
            {
                // The full transaction number, suffix included, is the key of the void's own sync
                // history and of the logs written inside the loop.
                var transactionNumber = dr.TransactionNumber;
                try
                {
                    QB_SyncHistory syncRow = null;


                    using (QB_SyncHistoryService historyService = new QB_SyncHistoryService())
                    {
                        RT_QbDesktopLink.GlobalPM.Instance.CheckIsConnected();
                        var filter = new QB_SyncHistorySearchDTO(GlobalQB.Instance.QbCredential.CompanyCode);
                        filter.Type = dispType;
                        filter.PkId = transactionNumber;
                        // A void already recorded is not sent again; the payment to void is found by
                        // the history row its own sync wrote.
                        if (historyService.SearchBy(manager, filter, EntityServices.Services.LoggingService.Instance, IdeaBlade.Persistence.QueryStrategy.Normal, loggingLevel)?.Any() == true) break;
                        filter.Type = "Payment";
                        filter.PkId = pkId;

                        // If several Payment rows match, the first one is used. A null result from
                        // SearchBy also leaves syncRow null.
                        syncRow = historyService.SearchBy(manager, filter, EntityServices.Services.LoggingService.Instance, IdeaBlade.Persistence.QueryStrategy.Normal, loggingLevel)?.FirstOrDefault();


                    }
                    // Both a null row and the persistence layer's null entity mean the original
                    // payment was never synced.
                    if (syncRow != null && !syncRow.IsNullEntity)
                    {

                        // Entities produced in this pass are gathered here and saved together when
                        // the pass ends. A retry starts a new list, so nothing from the abandoned
                        // pass is saved.
                        var entityList = new IdeaBlade.Persistence.EntityList<IdeaBlade.Persistence.Entity>();
                        QueryStrategy qs = IdeaBlade.Persistence.QueryStrategy.Normal;

                        // When connected, the customer lookup in CheckCustomer uses
                        // DataSourceThenCache; otherwise it uses the Normal strategy.
                        if (pm.IsConnected)
                        {
                            qs = IdeaBlade.Persistence.QueryStrategy.DataSourceThenCache;

                        }
                        // retQueryData, retUpdateData and ItemInfo are class fields reused across
                        // calls, so they are cleared before being filled for this request.
                        retQueryData.Clear();
                        retQueryData.Add("TxnId", syncRow.TxnID);
                        var result = libQBdll.QBDReceivePayments.Query_QBReceivePayments(retQueryData);
                        // A null query result leaves retMessage as an empty collection rather than
                        // null.
                        HelpClass.retMessage = result?.dicResult ?? new NameValueCollection();
                        // The payment to modify is read from the first row of
                        // HelpClass.dtQBMaster. Its TxnID and EditSequence identify the current
                        // version of the QuickBooks transaction, which the modify request must
                        // carry.
                        if (HelpClass.dtQBMaster.Rows.Count > 0)
                        {
                            retUpdateData.Clear();
                            ItemInfo.Clear();

                            var row = HelpClass.dtQBMaster.Rows[0];
                            var TxnID = RowGetValue(row, "TxnID");
                            var EditSequence = RowGetValue(row, "EditSequence");
                            retUpdateData.Add("TxnId", TxnID);
                            retUpdateData.Add("EditSequence", EditSequence);
                            RT_QbDesktopLink.QBDesktopClasses.HelperClass.QB_ApiCustomerInfo CustomerInfo = new RT_QbDesktopLink.QBDesktopClasses.HelperClass.QB_ApiCustomerInfo(dr);
                            var customerCheckResult = GlobalQB.Instance.CheckCustomer(CustomerInfo, ref customerRefId, ref customerDisplay, qs, true);
                            txtlog += customerCheckResult.LogString;
                            // On a customer mismatch no request is sent: an error log is queued
                            // and the customer-error counter rises.
                            if (!customerCheckResult.IsMatch)
                            {


                                var msg = "Customer Error: " + customerCheckResult.ErrorMsg;

                                // For this message the company file in HelpClass.QBCompanyFile is
                                // appended to the error text.
                                if (msg.Contains("The hostname could not be parsed"))
                                {
                                    msg += ", HostName: " + HelpClass.QBCompanyFile;
                                }

                                var errorLog = QB_ErrorLog.Create(manager, GlobalQB.Instance.QbCredential.CompanyCode, EntityServices.Services.LoggingService.Instance, loggingLevel);
                                errorLog.PkId = transactionNumber;
                                errorLog.Operation = dispType;
                                errorLog.SetError(msg);
                                errorLog.Date = DateTime.Now;
                                errorLog.StoreName = dr.StoreName;
                                errorLog.CustomerName = dr.CustomerFullName;
                                errorLog.VendorName = string.Empty;
                                errorLog.DocNumber = pkId;

                                entityList.Add(errorLog);

                                if (showMessages) XtraMessageBox.Show(msg);
                                _count_CustomerError++;
                            }
                            else
                            {
                                checkpoint = "checked customer";

                                // BuildInvoiceInfo fills ItemInfo by ref, and its text becomes the
                                // ItemsInfo field. It must succeed before any field beyond TxnId
                                // and EditSequence is added.
                                var rInvoice = GlobalQB.Instance.BuildInvoiceInfo(dr, ref ItemInfo);


                                if (!rInvoice.IsMatch)
                                {
                                    var msg = "Item Error: " + rInvoice.ErrorMsg;

                                    if (msg.Contains("The hostname could not be parsed"))
                                    {
                                        msg += ", HostName: " + HelpClass.QBCompanyFile;
                                    }

                                    var errorLog = QB_ErrorLog.Create(manager, GlobalQB.Instance.QbCredential.CompanyCode, EntityServices.Services.LoggingService.Instance, loggingLevel);
                                    errorLog.PkId = transactionNumber;
                                    errorLog.Operation = dispType;
                                    errorLog.SetError(msg);
                                    errorLog.Date = DateTime.Now;
                                    errorLog.StoreName = dr.StoreName;
                                    errorLog.CustomerName = dr.CustomerFullName;
                                    errorLog.VendorName = string.Empty;
                                    errorLog.DocNumber = pkId;

                                    entityList.Add(errorLog);

                                    if (showMessages) XtraMessageBox.Show(msg);
                                    _count_ItemError++;
                                }
                                else
                                {
                                    checkpoint = "checked invoice info";

                                    retUpdateData.Add("CustomerRefID", customerRefId);
                                    checkpoint = "set CustomerRefID";

                                    retUpdateData.Add("ItemsInfo", ItemInfo.ToString());
                                    checkpoint = "set ItemsInfo";
                                    // TxnDate is sent only when EndDate has a value; otherwise the
                                    // request carries no date.
                                    if (dr.EndDate.HasValue)
                                    {

                                        retUpdateData.Add("TxnDate", clsCommon.ConvertDate_QBFormat(dr.EndDate.Value.ToString()));
                                        checkpoint = "Set TxnDate";
                                    }

                                    // The request's DocNumber comes from the store name with
                                    // spaces removed, whereas the history and error rows use pkId
                                    // as their DocNumber.
                                    retUpdateData.Add("DocNumber", clsCommon.RemoveSpecialCharacters(dr.StoreName.Replace(" ", ""), "REFNUMBERSHORT"));
                                    checkpoint = "set DocNumber";
                                    retUpdateData.Add("PrivateNote", clsCommon.RemoveSpecialCharacters(pkId.Replace(" ", ""), "Memo"));
                                    checkpoint = "set PrivateNote";



                                    // The void is sent as a modify that sets the payment total to
                                    // zero, matching the SyncAmount of zero recorded on success.
                                    retUpdateData.Add("TotalAmt", decimal.Zero.ToString());
                                    checkpoint = "set TotalAmt";

                                    // The deposit account is added only when a deposit id is set
                                    // and the type is Bank or Other Current Asset. When neither
                                    // this condition nor the receivable one below holds, no
                                    // account field is sent.
                                    if (!string.IsNullOrWhiteSpace(Instance.ConfigVM.DepositId) && (Instance.ConfigVM.DepositType?.Equals("Bank") == true || Instance.ConfigVM.DepositType?.Equals("Other Current Asset") == true))
                                    {
                                        retUpdateData.Add("DepositToAccountRef", Instance.ConfigVM.DepositName);
                                        retUpdateData.Add("DepositToAccountRefId", Instance.ConfigVM.DepositId);

                                    }
                                    // For an Accounts Receivable deposit type, in either spelling,
                                    // the modify request carries the receivable account instead.
                                    if (!string.IsNullOrWhiteSpace(this.ConfigVM.ArAccountId) && (Instance.ConfigVM.DepositType?.Equals("Accounts Receivable") == true || Instance.ConfigVM.DepositType?.Equals("AccountsReceivable") == true))
                                    {
                                        retUpdateData.Add("ARAccountRefId", Instance.ConfigVM.ArAccountId);
                                    }
                                    HelpClass.retMessage = libQBdll.QBDReceivePayments.Mod_QBReceiptPayments(retUpdateData);
                                    checkpoint = "sent request";
                                    // The raw request and response of the modify call are traced
                                    // after sending, whatever the outcome.
                                    EntityServices.Services.LoggingService.Instance.LogTrace(methodName, "Payment Update RAW REQUEST: " + libQBdll.QBDReceivePayments.QBRequest, Settings.Default.LoggingLevel);
                                    EntityServices.Services.LoggingService.Instance.LogTrace(methodName, "Payment Update RAW RESPONSE: " + libQBdll.QBDReceivePayments.QBResponse, Settings.Default.LoggingLevel);
                                    var status = HelpClass.retMessage["Status"];


                                    // Success is decided by comparing Status with the library's
                                    // modify-success value.
                                    if (status == libQBdll.QBDReceivePayments.Success_Mod)
                                    {
                                        // This row is keyed by the full transaction number and
                                        // typed Payment Void. It is what the check at the top of
                                        // the loop finds on later runs, so the void is not sent
                                        // twice.
                                        var syncHistory = QB_SyncHistory.Create(manager, GlobalQB.Instance.QbCredential.CompanyCode, EntityServices.Services.LoggingService.Instance, loggingLevel);
                                        syncHistory.PkId = transactionNumber;
                                        syncHistory.TxnID = HelpClass.retMessage.GetValue("TxnID");
                                        syncHistory.SyncToken = null;
                                        syncHistory.Type = dispType;
                                        syncHistory.SyncAmount = decimal.Zero;
                                        syncHistory.StoreName = dr.StoreName;
                                        syncHistory.CustomerName = dr.CustomerFullName;
                                        syncHistory.VendorName = string.Empty;
                                        syncHistory.DocNumber = pkId;
                                        syncHistory.SyncDate = dr.EndDate;
                                        entityList.Add(syncHistory);
                                        // LastSyncArTime takes the row's EndDate, which may be
                                        // null.
                                        GlobalQB.Instance.QbCredential.LastSyncArTime = dr.EndDate;
                                        if (showMessages) XtraMessageBox.Show(dispType + " Sync Successful.");
                                        _count_success++;
                                        if (updateVM) dr.IsSynced = true;
                                    }
                                    else
                                    {
                                        var msg = "Sync Error: " + status;

                                        // If Status is absent, status is null and this throws,
                                        // which sends control to the catch.
                                        if (status.Contains("The hostname could not be parsed"))
                                        {
                                            msg += ", HostName: " + HelpClass.QBCompanyFile;
                                        }

                                        var errorLog = QB_ErrorLog.Create(manager, GlobalQB.Instance.QbCredential.CompanyCode, EntityServices.Services.LoggingService.Instance, loggingLevel);
                                        errorLog.PkId = transactionNumber;
                                        errorLog.Operation = dispType;
                                        errorLog.SetError(msg);
                                        errorLog.Date = DateTime.Now;
                                        errorLog.StoreName = dr.StoreName;
                                        errorLog.CustomerName = dr.CustomerFullName;
                                        errorLog.VendorName = string.Empty;
                                        errorLog.DocNumber = pkId;
                                        if (showMessages) XtraMessageBox.Show(msg);
                                        // When CheckBadQbCustomerError returns true and a retry
                                        // remains, the loop restarts from the history lookup. This
                                        // pass's error log is never added, and the sync-error
                                        // count is not raised. txtlog keeps the text from the
                                        // earlier pass.
                                        if (CheckBadQbCustomerError(msg, customerRefId) && retriesLeft > 0)
                                        {
                                            LogTrace("Sync Payment", "Bad QB Customer Error Processes. Retrying Sync.",Settings.Default.LoggingLevel);

                                            retriesLeft -= 1;
                                            continue;
                                        }
                                        _count_SyncError++;
                                        entityList.Add(errorLog);
                                    }
                                }


                            }
                        }
                        else
                        {
                            // QuickBooks returned no row for the TxnID, so only the raw request is
                            // traced and no error log is written.
                            EntityServices.Services.LoggingService.Instance.LogTrace(methodName, "SyncPayment_Update: Query RAW REQUEST: " + libQBdll.QBDReceivePayments.QBRequest, Settings.Default.LoggingLevel);
                        }


                        // The save runs only when something was queued. The already-synced break
                        // leaves the loop before this point and saves nothing.
                        if (entityList.Count > 0)
                        {

                            pm.SaveEntitesSafely(entityList, EntityServices.Services.LoggingService.Instance, Settings.Default.LoggingLevel);
                        }
                    }
                    else
                    {
                         // With no history for the original payment there is nothing to void, so
                         // only a trace is written and no error log is created.
                         EntityServices.Services.LoggingService.Instance.LogTrace(methodName, "SyncPayment_Update: No Original Payment Synced", Settings.Default.LoggingLevel);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception ends the loop without a retry. It is logged with the last
                    // checkpoint, saved at once as its own error log, and counted.
                    EntityServices.Services.LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                    LogTrace(methodName, "Exception Checkpoint: " + checkpoint, Settings.Default.LoggingLevel);
                    var errorLog = QB_ErrorLog.Create(pm.PersistenceManager, GlobalQB.Instance.QbCredential.CompanyCode, EntityServices.Services.LoggingService.Instance, Settings.Default.LoggingLevel);
                    // This log's PkId is pkId, without the suffix, while the error logs inside the
                    // try use the full transaction number.
                    errorLog.PkId = pkId;
                    errorLog.Operation = dispType;
                    errorLog.SetError("Exception: " + ex.Message);
                    errorLog.Date = DateTime.Now;
                    errorLog.StoreName = dr.StoreName;
                    errorLog.CustomerName = dr.CustomerFullName;
                    errorLog.VendorName = string.Empty;
                    errorLog.DocNumber = pkId;
                    pm.SaveEntitesSafely(new IdeaBlade.Persistence.EntityList<IdeaBlade.Persistence.Entity>() { errorLog }, EntityServices.Services.LoggingService.Instance, Settings.Default.LoggingLevel);
                    if (showMessages) XtraMessageBox.Show(errorLog.Error + Environment.NewLine + "checkpoint: " + checkpoint);
                    _count_Exception++;
                }
                // Every pass reaches this break except a retry, which skips it with continue.
                break;
            }

            return txtlog;
        }

    }
}
