/*
 * Syncs one accounts-receivable row to QuickBooks Desktop as an invoice. SyncARInvoice first looks
 * in the local sync history, then asks QuickBooks for a matching invoice near the row's end date.
 * Only when neither finds one does it resolve the customer and items and add the invoice. Each
 * outcome becomes a QB_SyncHistory or QB_ErrorLog entity and bumps one of the shared counters. The
 * shared fields retQueryData, retData, ItemInfo and QBDCls.HelpClass.retMessage are cleared or
 * overwritten along the way, so calls must not overlap.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using EntityServices.DTO;
using EntityServices.Services;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using RT2_5.Models;
using RT_QbDesktopLink.Properties;
using QBD = RT_QbDesktopLink.QBDesktopClasses;

namespace RT_QbDesktopLink
{
  public sealed partial class GlobalQB
  {
    /// <summary>
    /// Returns the text gathered from the customer and item checks plus any exception message, or
    /// an empty string when the row stops at the history check. When updateAlreadySynced is true, a
    /// history hit is handed to SyncARInvoice_Update instead of being reported. When updateVM is
    /// false, dr.IsSynced is left untouched after a successful add.
    /// </summary>
    public string SyncARInvoice(viewQuickBooksCustomerArViewModel dr, bool showMessages, bool updateAlreadySynced = false, bool updateVM = true) {
      string strMessage = string.Empty;
      const string transactionType = "Invoice";
      GlobalPM globalPM = GlobalPM.Instance;
      string customerName = $"{dr.CustomerFirstName} {dr.CustomerLastName}";
      string customerRefID = string.Empty;
      // Holds the name of the last step reached; the catch block logs it so a failure can be
      // placed without a stack trace.
      string checkpoint = "start";

      // Allows one retry: a bad-customer add error drops this from 1 to 0 and continues, and the
      // second pass cannot retry because the retry check needs iteration > 0. Every other path
      // leaves the loop through a break, so there are at most two passes.
      int iteration = 1;

      while (iteration >= 0) {

        try {
          // Entities collected during this pass; they are written in one save at the end of the
          // pass.
          EntityList<Entity> saveList = new EntityList<Entity>();
          var queryStrategy = QueryStrategy.Normal;

          // Connected sessions read the data source before the cache; otherwise the default Normal
          // strategy is used.
          if (globalPM.IsConnected) {
            queryStrategy = QueryStrategy.DataSourceThenCache;
          }

          //----------------------------------------------------------------------------
          // Check if Transaction was already imported into QuickBooks
          //----------------------------------------------------------------------------
          var transID = dr.TransactionNumber;

          using (var service = new QB_SyncHistoryService()) {
            globalPM.CheckIsConnected();
            // Looks up history by company, the "Invoice" type and the exact transaction number.
            var criteria = new QB_SyncHistorySearchDTO(Instance.QbCredential.CompanyCode) {
              Type = transactionType,
              PkId = transID
            };
            var histItems = service.SearchBy(globalPM.PersistenceManager, criteria, LoggingService.Instance, queryStrategy, Settings.Default.LoggingLevel);
            // Any history row counts as already synced. The break skips the save at the end, so
            // nothing new is written for this row.
            if (histItems != null && histItems.Any()) {
              if (updateAlreadySynced) {
                // Only the first match is passed on for updating; a null entity is ignored and the
                // row still counts as already synced.
                var sh = histItems.FirstOrDefault();
                if (sh != null && !sh.IsNullEntity)
                  SyncARInvoice_Update(dr, sh, showMessages, updateVM);
              }
              else {
                if (showMessages)
                  XtraMessageBox.Show($"{transactionType} Already Synced");
              }

              _count_alreadySynced++;
              break;
            }
            //----------------------------------------------------------------------------
            //  Backward Compatibility with Quaters
            //----------------------------------------------------------------------------
            if (transID.EndsWith("a")) {
              // For a number ending in "a", e.g. "1234a", a history row under "1234" also counts
              // as synced, but only when its SyncAmount equals dr.ArCharges. This path never calls
              // the update method.
              var criteria2 = new QB_SyncHistorySearchDTO(QbCredential.CompanyCode) {
                Type = transactionType,
                PkId = transID.Substring(0, transID.Length - 1),
                SyncAmount = dr.ArCharges
              };
              var histItems2 = service.SearchBy(globalPM.PersistenceManager, criteria2, LoggingService.Instance, queryStrategy, Settings.Default.LoggingLevel);
              if (histItems2 != null && histItems2.Any()) {
                if (showMessages)
                  XtraMessageBox.Show($"{transactionType} Already Synced");
                _count_alreadySynced++;
                break;
              }
            }
          }

          checkpoint = $"checked sync history table";

          #region Query QBD Data
          // Cleared because the dictionary is shared across calls. The window is the end date plus
          // or minus 15 minutes, e.g. 10:00 gives 09:45 to 10:15. A null EndDate throws here and
          // ends in the catch block.
          retQueryData.Clear();
          retQueryData.Add("TxnDateRangeFilter_From", QBDesktopClasses.HelperClass.clsCommon.ConvertDate_QBFormat(dr.EndDate.Value.AddMinutes(-15).ToString()));
          retQueryData.Add("TxnDateRangeFilter_To", QBDesktopClasses.HelperClass.clsCommon.ConvertDate_QBFormat(dr.EndDate.Value.AddMinutes(15).ToString()));

          #endregion



          #region Check if Invoice/Receipt was already imported into QuickBooks

          // The response replaces the shared retMessage, and its "Status" entry chooses among the
          // three branches below.
          QBDCls.HelpClass.retMessage = QBDCls.QBDInvoice.Query_Invoice(retQueryData, transID);

          checkpoint = $"query invoice done";

          string queryResultStatus = QBDCls.HelpClass.retMessage["Status"];


          // QuickBooks already holds the invoice, so a local history row is written with the
          // returned TxnID. Later runs then stop at the history check without querying QuickBooks.
          if (queryResultStatus == QBDCls.QBDInvoice.Success_Find) {
            if (showMessages)
              XtraMessageBox.Show($"{transactionType} Already Synced");
            #region Log Success Msg
            LogTrace("Sync Invoice", $"Transaction '{transID}' already synced. Creating History record.", Settings.Default.LoggingLevel);
            #endregion
            QB_SyncHistory syncHistory = QB_SyncHistory.Create(globalPM.PersistenceManager, Instance.QbCredential.CompanyCode, LoggingService.Instance, Settings.Default.LoggingLevel);
            syncHistory.PkId = dr.TransactionNumber;
            syncHistory.TxnID = NameValueUtils.GetValue(QBDCls.HelpClass.retMessage, "TxnID");
            syncHistory.SyncToken = default;
            syncHistory.Type = transactionType;
            // A null charge amount is recorded as 0.
            syncHistory.SyncAmount = (dr.ArCharges ?? default);
            syncHistory.StoreName = dr.StoreName;
            syncHistory.CustomerName = dr.CustomerFullName;
            syncHistory.VendorName = string.Empty;
            syncHistory.DocNumber = dr.TransactionNumber;
            syncHistory.SyncDate = dr.EndDate;
            saveList.Add(syncHistory);
            _count_alreadySynced++;
          }
          else if (!string.IsNullOrWhiteSpace(queryResultStatus) && queryResultStatus.StartsWith(QBDCls.QBDInvoice.ErrorPrefix) && !queryResultStatus.Equals(QBDCls.QBDInvoice.Query_NoMatch)) {
            #region Log Error Msg
            // Reached only for statuses that start with the error prefix and are not the no-match
            // status. The failure is logged and saved, and no add is attempted.
            LoggingService.Instance.LogTrace(nameof(QBDCls.SyncInvoice), $"SyncInvoice_Update: Query Status: {queryResultStatus}", Settings.Default.LoggingLevel);
            LoggingService.Instance.LogTrace(nameof(QBDCls.SyncInvoice), $"SyncInvoice_Update: Query RAW REQUEST: {QBDCls.QBDInvoice.QBRequest}", Settings.Default.LoggingLevel);
            #endregion

            string qryError = $"Query {queryResultStatus}";
            LogTrace("Sync InvoiceZ", $"Transaction '{transID}' Query Error: {queryResultStatus}", Settings.Default.LoggingLevel);
            QB_ErrorLog er = QB_ErrorLog.Create(globalPM.PersistenceManager, Instance.QbCredential.CompanyCode, LoggingService.Instance, Settings.Default.LoggingLevel);
            er.PkId = transID;
            er.Operation = transactionType;
            er.SetError(qryError);
            er.Date = DateTime.Now;
            er.StoreName = dr.StoreName;
            er.CustomerName = dr.CustomerFullName;
            er.VendorName = string.Empty;
            er.DocNumber = dr.TransactionNumber;
            saveList.Add(er);
            if (showMessages)
              XtraMessageBox.Show(qryError);

            _count_CustomerError++;

          }
          else {
            // Covers the no-match status, an empty status and any status without the error prefix;
            // all of them go on to add the invoice.
            checkpoint = $"query invoice result checked";

            /***** Not Synced to QuickBooks *****/
            // Sync to QuickBooks
            string message = $"This {transactionType} for amount {dr.ArCharges} is not recorded as synced. Sync Now?";
            // Defaults to Yes so that silent runs sync without asking.
            DialogResult answer = DialogResult.Yes;
            if (showMessages) {
              answer = XtraMessageBox.Show(message, "Confirm", MessageBoxButtons.YesNo);
            }
            checkpoint = $"checked showMessages";
            if (answer == DialogResult.Yes) {
              // Both request holders are shared; clearing them keeps entries from an earlier call
              // or pass out of this request.
              retData.Clear();

              ItemInfo.Clear();

              var apiCustomerInfo = new QBD.HelperClass.QB_ApiCustomerInfo(dr);

              // Fills customerRefID, and may replace customerName, through the ref parameters;
              // customerRefID is later sent as CustomerRefID and passed to the retry check.
              QBD.QbCustomerResult custResult = Instance.CheckCustomer(apiCustomerInfo, ref customerRefID, ref customerName, queryStrategy, true);

              strMessage += custResult.LogString;

              if (!custResult.IsMatch) {
                LogTrace("Sync Invoice", $"Transaction '{transID}' Customer Error: {custResult.ErrorMsg}", Settings.Default.LoggingLevel);

                var errorString = $"Customer Error: {custResult.ErrorMsg}";
                // When the hostname cannot be parsed, the company file setting is appended to the
                // error so the saved message shows which file was used.
                if (errorString.Contains("The hostname could not be parsed")) {
                  errorString = $"{errorString}, HostName: {QBDCls.HelpClass.QBCompanyFile}";
                }

                QB_ErrorLog er = QB_ErrorLog.Create(globalPM.PersistenceManager, Instance.QbCredential.CompanyCode, LoggingService.Instance, Settings.Default.LoggingLevel);
                er.PkId = dr.TransactionNumber;
                er.Operation = transactionType;
                er.SetError(errorString);
                er.Date = DateTime.Now;
                er.StoreName = dr.StoreName;
                er.CustomerName = dr.CustomerFullName;
                er.VendorName = string.Empty;
                er.DocNumber = dr.TransactionNumber;
                saveList.Add(er);
                if (showMessages)
                  XtraMessageBox.Show(er.Error);
                _count_CustomerError++;
                checkpoint = $"created customer error entity";
              }
              else {
                checkpoint = $"checked customer matching";

                // Fills ItemInfo through ref from the row and the configured item id; its ToString
                // result is sent as ItemsInfo.
                QBD.QbCheckResult result_ItemsInfo = Instance.ItemsARInfo(dr, ref ItemInfo, Instance.QbCredential.ItemId);

                strMessage += result_ItemsInfo.LogString;
                if (!result_ItemsInfo.IsMatch) {
                  string errorString = $"Item Error: {result_ItemsInfo.ErrorMsg}";

                  LogTrace("Sync Invoice", $"Transaction '{transID}' {errorString}", Settings.Default.LoggingLevel);

                  if (errorString.Contains("The hostname could not be parsed")) {
                    errorString = $"{errorString}, HostName: {QBDCls.HelpClass.QBCompanyFile}";
                  }

                  QB_ErrorLog er = QB_ErrorLog.Create(globalPM.PersistenceManager, Instance.QbCredential.CompanyCode, LoggingService.Instance, Settings.Default.LoggingLevel);
                  er.PkId = dr.TransactionNumber;
                  er.Operation = transactionType;
                  er.SetError(errorString);
                  er.Date = DateTime.Now;
                  er.StoreName = dr.StoreName;
                  er.CustomerName = dr.CustomerFullName;
                  er.VendorName = string.Empty;
                  er.DocNumber = dr.TransactionNumber;
                  saveList.Add(er);
                  if (showMessages)
                    XtraMessageBox.Show(er.Error);

                  _count_ItemError++;
                  checkpoint = $"created item error entity";
                }
                else {
                  checkpoint = $"checked item matching";
                  retData.Add("CustomerRefID", customerRefID);
                  retData.Add("ItemsInfo", ItemInfo.ToString());
                  // A DueDate is sent only when the ArDue30Days setting is on, and it is the end
                  // date plus 30 days.
                  if (dr.EndDate.HasValue) {
                    retData.Add("TxnDate", QBDesktopClasses.HelperClass.clsCommon.ConvertDate_QBFormat(dr.EndDate.ToString()));
                    if (Settings.Default.ArDue30Days) {
                      retData.Add("DueDate", QBDesktopClasses.HelperClass.clsCommon.ConvertDate_QBFormat(dr.EndDate.Value.AddDays(30).ToString()));
                    }
                  }
                  // DocNumber and Memo both come from the transaction number, passed through the
                  // same cleaner with different mode names.
                  retData.Add("DocNumber", QBDesktopClasses.HelperClass.clsCommon.RemoveSpecialCharacters(dr.TransactionNumber, "REFNUMBERSHORT"));
                  retData.Add("Memo", QBDesktopClasses.HelperClass.clsCommon.RemoveSpecialCharacters(dr.TransactionNumber, "Memo"));
                  LogTrace("Sync Invoice", $"ARAccountRefId: {ConfigVM?.ArAccountId ?? string.Empty}", Settings.Default.LoggingLevel);

                  // The AR account is sent only when one is configured; the customer's terms below
                  // follow the same rule.
                  if (!string.IsNullOrWhiteSpace(ConfigVM.ArAccountId)) {
                    retData.Add("ARAccountRefId", Instance.ConfigVM.ArAccountId);
                  }

                  if (!string.IsNullOrWhiteSpace(custResult.QbTerms)) {
                    retData.Add("Terms", QBDesktopClasses.HelperClass.clsCommon.RemoveSpecialCharacters(custResult.QbTerms, "Memo"));
                  }
                  checkpoint = $"built request params";
                  // The add response replaces retMessage, so the TxnID read below comes from this
                  // add and not from the earlier query.
                  QBDCls.HelpClass.retMessage = QBDCls.QBDInvoice.Add_QBInvoice(retData);

                  checkpoint = $"request processed";
                  string addStatus = QBDCls.HelpClass.retMessage["Status"];

                  // A captured exception is logged only; the status string alone decides success.
                  if (QBDCls.QBDInvoice.QbException != null)
                    LoggingService.Instance.LogException(QBDCls.QBDInvoice.QbException, GlobalPM.Instance.ExCoreInfo);
                  checkpoint = $"checked for response exception";
                  // Success is recognised only by the exact status "Add Invoice"; any other text
                  // is treated as a sync error.
                  if (addStatus == "Add Invoice") {

                    LogTrace("Sync Invoice", $"Transaction '{transID}' Successfully Synced", Settings.Default.LoggingLevel);
                    QB_SyncHistory syncHistory = QB_SyncHistory.Create(globalPM.PersistenceManager, Instance.QbCredential.CompanyCode, LoggingService.Instance, Settings.Default.LoggingLevel);
                    syncHistory.PkId = dr.TransactionNumber;
                    syncHistory.TxnID = NameValueUtils.GetValue(QBDCls.HelpClass.retMessage, "TxnID");
                    syncHistory.SyncToken = default;
                    syncHistory.Type = transactionType;
                    syncHistory.SyncAmount = (dr.ArCharges ?? default);
                    syncHistory.StoreName = dr.StoreName;
                    syncHistory.CustomerName = dr.CustomerFullName;
                    syncHistory.VendorName = string.Empty;
                    syncHistory.DocNumber = dr.TransactionNumber;
                    syncHistory.SyncDate = dr.EndDate;
                    saveList.Add(syncHistory);
                    // Moves the credential's last AR sync time to this row's end date.
                    Instance.QbCredential.LastSyncArTime = dr.EndDate;
                    if (showMessages)
                      XtraMessageBox.Show($"{transactionType} Sync Successful");
                    _count_success++;
                    if (updateVM)
                      dr.IsSynced = true;
                    checkpoint = $"created sync history entity";
                  }
                  else {
                    LoggingService.Instance.LogTrace(nameof(QBDCls.SyncInvoice), $"Sync Invoice RAW Request: {QBDCls.QBDInvoice.QBRequest}", Settings.Default.LoggingLevel);
                    LoggingService.Instance.LogTrace(nameof(QBDCls.SyncInvoice), $"Sync Invoice RAW Response: {QBDCls.QBDInvoice.QBResponse}", Settings.Default.LoggingLevel);
                    LoggingService.Instance.LogTrace(nameof(QBDCls.SyncInvoice), $"Sync Invoice Status: {addStatus}", Settings.Default.LoggingLevel);


                    string errorString = $"Sync Error: {addStatus}";

                    LogTrace("Sync Invoice", $"Transaction '{transID}' {errorString}", Settings.Default.LoggingLevel);

                    if (addStatus.Contains("The hostname could not be parsed")) {
                      errorString = $"{errorString}, HostName: {QBDCls.HelpClass.QBCompanyFile}";
                    }

                    QB_ErrorLog er = QB_ErrorLog.Create(globalPM.PersistenceManager, Instance.QbCredential.CompanyCode, LoggingService.Instance, Settings.Default.LoggingLevel);
                    er.PkId = dr.TransactionNumber;
                    er.Operation = transactionType;
                    er.SetError(errorString);
                    er.Date = DateTime.Now;
                    er.StoreName = dr.StoreName;
                    er.CustomerName = dr.CustomerFullName;
                    er.VendorName = string.Empty;
                    er.DocNumber = dr.TransactionNumber;
                    if (showMessages)
                      XtraMessageBox.Show(er.Error);
                    saveList.Add(er);
                    _count_SyncError++;
                    // When the error is judged a bad QuickBooks customer and a retry remains, the
                    // loop starts over. The continue skips the save at the end, so this pass's
                    // error entry is not saved. The new pass checks history and queries QuickBooks
                    // again before adding.
                    if (CheckBadQbCustomerError(errorString, customerRefID) && iteration > 0) {
                      LogTrace("Sync Invoice", "Bad QB Customer Error Processes. Retrying Sync.", Settings.Default.LoggingLevel);
                      iteration--;
                      continue;
                    }

                    checkpoint = $"created sync error entity";
                  }
                }
              }

            }
          }

          #endregion

          // Saves only when an entity was added; an empty list is not sent to the save call.
          if (saveList.Count > 0)
            globalPM.SaveEntitesSafely(saveList, LoggingService.Instance, Settings.Default.LoggingLevel);
        }
        catch (Exception ex) {

          // Any exception from the steps above lands here. The error entry is saved on its own
          // list right away, so entities already placed in saveList during this pass are not
          // saved.
          LogDebug(nameof(QBDCls.SyncInvoice), $"SyncInvoice Exception Checkpoint: {checkpoint}", Settings.Default.LoggingLevel);
          LoggingService.Instance.LogException(ex, globalPM.ExCoreInfo);
          strMessage += $@"{Environment.NewLine}SyncARInvoice Exception: {ex.Message}";
          QB_ErrorLog er = QB_ErrorLog.Create(globalPM.PersistenceManager, Instance.QbCredential.CompanyCode, LoggingService.Instance, Settings.Default.LoggingLevel);
          er.PkId = dr.TransactionNumber;
          er.Operation = transactionType;
          er.SetError($"Exception: {ex.Message}");
          er.Date = DateTime.Now;
          er.StoreName = dr.StoreName;
          er.CustomerName = dr.CustomerFullName;
          er.VendorName = string.Empty;
          er.DocNumber = dr.TransactionNumber;
          globalPM.SaveEntitesSafely(new EntityList<Entity> { er}, LoggingService.Instance, Settings.Default.LoggingLevel);
          if (showMessages)
            XtraMessageBox.Show(er.Error);
          _count_Exception++;
        }

        // Ends the loop after any pass that did not take the retry continue.
        break;
      }

      return strMessage;
    }

  }
}
