/*
 * Pushes an edit of an existing QuickBooks Desktop AR invoice and keeps an in-memory list of
 * QuickBooks customers current. SyncARInvoice_Update looks up the invoice by the TxnID stored on a
 * sync history record to get its EditSequence and line IDs. It then checks the customer with
 * CheckCustomer, builds the line string with BuildInvoiceInfo and sends a modify request. A
 * success queues a QB_SyncHistory row and a failure queues a QB_ErrorLog row; the queued rows are
 * saved together at the end of the pass. The shared fields retQueryData, retUpdateData, ItemInfo
 * and HelpClass.retMessage are reused between calls, and the _count_ fields tally outcomes.
 * LoadQBCustomersFull pages the company's customer rows, cleans their name fields, saves rows that
 * changed, and merges them into _qbCustomers.
 */
#pragma warning disable CS0109

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using DevExpress.XtraEditors;
using IdeaBlade.Persistence;
using IdeaBlade.Persistence.Rdb;
using QBDCls;
using EntityServices.ViewModels;
using EntityServices.Services;
using RT_QbDesktopLink.QBDesktopClasses.HelperClass;
using RT_QbDesktopLink.ViewModels;
using RT2_5.Models;
using RT2_5.Models.Unmapped.QbXml;
using RT_QbDesktopLink.Properties;
using RT_QbDesktopLink.QBDesktopClasses;
using RT2_5.Models.Adjustments;
using Settings = RT_QbDesktopLink.Properties.Settings;


namespace RT_QbDesktopLink
{
    public sealed partial class GlobalQB
    {
        #region SyncInvoice Tools

        /// <summary>
        /// The returned string holds only the customer check log text; every other outcome shows up
        /// in the _count_ fields, the saved entities and optional message boxes. The loop normally
        /// runs once. It repeats only through the continue in the modify-failure branch, and
        /// maxRetries of 1 limits that to one extra pass.
        /// </summary>
        public string SyncARInvoice_Update(viewQuickBooksCustomerArViewModel dr, QB_SyncHistory historyItem, bool showMessages, bool updateVM)
        {
            var output = string.Empty;
            var pm = GlobalPM.Instance;
            var db = pm.PersistenceManager;
            var logLevel = Properties.Settings.Default.LoggingLevel;
            // The combined name is passed by ref to CheckCustomer, so it may be reassigned there
            // before later use.
            var customerName = dr.CustomerFirstName + " " + dr.CustomerLastName;
            var customerRefId = string.Empty;
            var operationType = "Invoice Update";
            var checkpoint = "start";
            var rtId = dr.TransactionNumber;
            LogTrace("SyncInvoice", "SyncInvoice_Update: Starting Update Process", Properties.Settings.Default.LoggingLevel);
            var maxRetries = 1;
            // Log and history entities are queued here and saved in one batch near the end of the
            // pass instead of one at a time.
            var saveEntList = new EntityList<Entity>();

            while (true)
            {
                try
                {

                    // The strategy is handed to CheckCustomer. When the persistence manager is
                    // connected it reads the data source before the cache; otherwise it uses
                    // Normal.
                    var queryStrategy = QueryStrategy.Normal;
                    if (pm.IsConnected)
                    {
                        queryStrategy = QueryStrategy.DataSourceThenCache;
                    }
                    // The query request is built in a shared dictionary, so it is cleared first.
                    // The reply replaces HelpClass.retMessage, which the modify call overwrites
                    // again later.
                    retQueryData.Clear();
                    retQueryData.Add("TxnId", historyItem.TxnID);
                    HelpClass.retMessage = QBDInvoice.Query_Invoice(retQueryData);
                    var status = HelpClass.retMessage["Status"];

                    // Any status other than Success_Query only writes trace lines below. No error
                    // log entity is created, and checkpoint stays "start" for the trace.
                    if (status == QBDInvoice.Success_Query)
                    {
                        // These are cleared inside the loop so a retry starts fresh;
                        // BuildInvoiceInfo appends to ItemInfo, and without the Clear a second
                        // pass would repeat every line.
                        retUpdateData.Clear();
                        ItemInfo.Clear();
                        var qbTxnId = NameValueUtils.GetValue(HelpClass.retMessage, "TxnID");
                        var editSeq = NameValueUtils.GetValue(HelpClass.retMessage, "EditSequence");
                        // QuickBooks Desktop requires the current EditSequence on a modify
                        // request, which is why the invoice is queried before every modify
                        // attempt, including a retry.
                        retUpdateData.Add("TxnID", qbTxnId);
                        retUpdateData.Add("EditSequence", editSeq);
                        var txnLineIds = new List<string>();
                        var txnLineStr = NameValueUtils.GetValue(HelpClass.retMessage, "TxnLineID");
                        if (!string.IsNullOrWhiteSpace(txnLineStr))
                        {
                            // The line IDs arrive as one comma-separated value and are sorted as
                            // strings, so "12,3" becomes the list "12", "3". A blank value leaves
                            // the list empty.
                            txnLineIds = txnLineStr.Split(',').OrderBy(x => x).Select(x => x).ToList();
                        }

                        var msg = "Retrieved QB Invoice Info" + Environment.NewLine
                                                              + "TxnId: " + qbTxnId + Environment.NewLine
                                                              + "EditSequence: " + editSeq + Environment.NewLine
                                                              + $"TxnLineId Count: {txnLineIds?.Count ?? -1}";
                        LogTrace("SyncInvoice", "SyncInvoice_Update: " + msg, Properties.Settings.Default.LoggingLevel);

                        checkpoint = "Retrieved QB Record Info";

                        var ci = new RT_QbDesktopLink.QBDesktopClasses.HelperClass.QB_ApiCustomerInfo(dr);
                        // customerRefId comes back by ref and is later sent as CustomerRefID, so
                        // it must be filled before the update request is built.
                        var customerResult = Instance.CheckCustomer(ci, ref customerRefId, ref customerName, queryStrategy, true);
                        // Only the customer check contributes to the returned log text.
                        output += customerResult.LogString;

                        // A customer mismatch queues an error log and stops here, so no modify
                        // request is sent for this invoice.
                        if (!customerResult.IsMatch)
                        {
                            var qbError = "Customer Error: " + customerResult.ErrorMsg;
                            // For host name parse failures the company file path is appended to
                            // help trace which file was being opened.
                            if (qbError.Contains("The hostname could not be parsed"))
                            {
                                qbError += ", HostName: " + HelpClass.QBCompanyFile;
                            }

                            checkpoint = qbError;
                            var log = QB_ErrorLog.Create(GlobalPM.Instance.PersistenceManager, Instance.QbCredential.CompanyCode, EntityServices.Services.LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
                            log.PkId = dr.TransactionNumber;
                            log.Operation = operationType;
                            log.SetError(qbError);
                            log.Date = DateTime.Now;
                            log.StoreName = dr.StoreName;
                            log.CustomerName = dr.CustomerFullName;
                            log.VendorName = string.Empty;
                            log.DocNumber = dr.TransactionNumber;
                            saveEntList.Add(log);
                            if (showMessages) XtraMessageBox.Show(log.Error);
                            _count_CustomerError++;
                        }
                        else
                        {
                            checkpoint = "Matched Customer";
                            // ItemInfo is passed by ref and filled with "Id=Amount" pairs joined
                            // by '^'. Because it was cleared above, it holds only this invoice's
                            // lines.
                            var itemResult = Instance.BuildInvoiceInfo(dr, ref ItemInfo);

                            if (!itemResult.IsMatch)
                            {
                                var qbError = "Item Error: " + itemResult.ErrorMsg;
                                if (qbError.Contains("The hostname could not be parsed"))
                                {
                                    qbError += ", HostName: " + HelpClass.QBCompanyFile;
                                }

                                checkpoint = qbError;
                                var log = QB_ErrorLog.Create(db, Instance.QbCredential.CompanyCode, EntityServices.Services.LoggingService.Instance, logLevel);
                                log.PkId = rtId;
                                log.Operation = operationType;
                                log.SetError(qbError);
                                log.Date = DateTime.Now;
                                log.StoreName = dr.StoreName;
                                log.CustomerName = dr.CustomerFullName;
                                log.VendorName = string.Empty;
                                log.DocNumber = dr.TransactionNumber;
                                saveEntList.Add(log);
                                if (showMessages) XtraMessageBox.Show(qbError);
                                _count_ItemError++;
                            }
                            else
                            {
                                checkpoint = "Checked Line Item Info";
                                // CustomerRefID is the value CheckCustomer returned by ref.
                                retUpdateData.Add("CustomerRefID", customerRefId);
                                retUpdateData.Add("ItemsInfo", ItemInfo.ToString());

                                // TxnDate is sent only when EndDate has a value. DueDate also
                                // needs the ArDue30Days setting and is EndDate plus 30 days.
                                if (dr.EndDate != null)
                                {
                                    retUpdateData.Add("TxnDate", RT_QbDesktopLink.QBDesktopClasses.HelperClass.clsCommon.ConvertDate_QBFormat(dr.EndDate.Value.ToString()));
                                    if (Properties.Settings.Default.ArDue30Days)
                                    {
                                        retUpdateData.Add("DueDate", RT_QbDesktopLink.QBDesktopClasses.HelperClass.clsCommon.ConvertDate_QBFormat(dr.EndDate.Value.AddDays(30).ToString()));
                                    }
                                }

                                // DocNumber is taken from the store name and Memo from the
                                // transaction number. Each is filtered by RemoveSpecialCharacters
                                // using a mode key.
                                retUpdateData.Add("DocNumber", RT_QbDesktopLink.QBDesktopClasses.HelperClass.clsCommon.RemoveSpecialCharacters(dr.StoreName, "REFNUMBERSHORT"));
                                retUpdateData.Add("Memo", RT_QbDesktopLink.QBDesktopClasses.HelperClass.clsCommon.RemoveSpecialCharacters(dr.TransactionNumber, "Memo"));

                                if (!string.IsNullOrWhiteSpace(ConfigVM.ArAccountId))
                                {
                                    retUpdateData.Add("ARAccountRefId", Instance.ConfigVM.ArAccountId);
                                }

                                // Terms are sent only when the customer check returned any.
                                if (!string.IsNullOrWhiteSpace(customerResult.QbTerms))
                                {
                                    retUpdateData.Add("Terms", RT_QbDesktopLink.QBDesktopClasses.HelperClass.clsCommon.RemoveSpecialCharacters(customerResult.QbTerms, "Memo"));
                                }

                                // The sorted line IDs go along with the update data, and the reply
                                // replaces the query reply in HelpClass.retMessage.
                                HelpClass.retMessage = QBDInvoice.Mod_Invoice(retUpdateData, txnLineIds);

                                checkpoint = "sent request";
                                status = HelpClass.retMessage["Status"];

                                if (status == QBDInvoice.Success_Mod)
                                {
                                    checkpoint = "Sync Success";

                                    // The history row takes its TxnID from the modify reply.
                                    // SyncAmount falls back to 0 when ArPayments is null, and
                                    // SyncDate is the invoice EndDate.
                                    var histRec = QB_SyncHistory.Create(db, Instance.QbCredential.CompanyCode, EntityServices.Services.LoggingService.Instance, logLevel);
                                    histRec.PkId = rtId;
                                    histRec.TxnID = NameValueUtils.GetValue(HelpClass.retMessage, "TxnID");
                                    histRec.SyncToken = null;
                                    histRec.Type = operationType;
                                    histRec.SyncAmount = dr.ArPayments ?? 0;
                                    histRec.StoreName = dr.StoreName;
                                    histRec.CustomerName = dr.CustomerFullName;
                                    histRec.VendorName = string.Empty;
                                    histRec.DocNumber = dr.TransactionNumber;
                                    histRec.SyncDate = dr.EndDate;
                                    saveEntList.Add(histRec);
                                    // The credential's last AR sync time moves to this invoice's
                                    // EndDate; this object is not added to saveEntList.
                                    Instance.QbCredential.LastSyncArTime = dr.EndDate;

                                    if (showMessages) XtraMessageBox.Show(operationType + " Sync Successful.");
                                    _count_success++;
                                    // The view model is flagged as synced only when the caller
                                    // asks for it.
                                    if (updateVM) dr.IsSynced = true;
                                }
                                else
                                {
                                    // The status and raw request are traced before the error log
                                    // is built, so both reach the trace even on the retry path.
                                    LogTrace("SyncInvoice", "SyncInvoice_Update: Mod Status: " + status, Properties.Settings.Default.LoggingLevel);
                                    LogTrace("SyncInvoice", "SyncInvoice_Update: Mod RAW REQUEST: " + QBDInvoice.QBRequest, Properties.Settings.Default.LoggingLevel);
                                    var errorMessage = "Sync Error: " + status;
                                    if (status.Contains("The hostname could not be parsed"))
                                    {
                                        errorMessage += ", HostName: " + HelpClass.QBCompanyFile;
                                    }

                                    checkpoint = errorMessage;
                                    var qbErr = QB_ErrorLog.Create(db, Instance.QbCredential.CompanyCode, EntityServices.Services.LoggingService.Instance, logLevel);
                                    qbErr.PkId = rtId;
                                    qbErr.Operation = operationType;
                                    qbErr.SetError(errorMessage);
                                    qbErr.Date = DateTime.Now;
                                    qbErr.StoreName = dr.StoreName;
                                    qbErr.CustomerName = dr.CustomerFullName;
                                    qbErr.VendorName = string.Empty;
                                    qbErr.DocNumber = dr.TransactionNumber;
                                    if (showMessages) XtraMessageBox.Show(errorMessage);
                                    // When CheckBadQbCustomerError accepts the message and a retry
                                    // remains, the pass restarts at the invoice query. qbErr was
                                    // built but is not queued, and no error count is added for
                                    // that pass.
                                    if (Instance.CheckBadQbCustomerError(errorMessage, customerRefId) && maxRetries > 0)
                                    {
                                        LogTrace("Sync Invoice", "Bad QB Customer Error Processes. Retrying Sync.", Properties.Settings.Default.LoggingLevel);
                                        maxRetries--;
                                        continue;
                                    }

                                    // This is reached on a modify failure with no retry left or a
                                    // rejected customer error; only then is the failure counted
                                    // and queued.
                                    _count_SyncError++;
                                    saveEntList.Add(qbErr);
                                }
                            }
                        }
                    }
                    else
                    {
                        LoggingService.Instance.LogTrace("SyncInvoice", "SyncInvoice_Update: Query Status: " + status, Properties.Settings.Default.LoggingLevel);
                        LoggingService.Instance.LogTrace("SyncInvoice", "SyncInvoice_Update: Query RAW REQUEST: " + QBDInvoice.QBRequest, Properties.Settings.Default.LoggingLevel);
                    }

                    // A non-success checkpoint is traced so the trace shows how far the pass got.
                    if (checkpoint != "Sync Success")
                    {
                        LogTrace("SyncInvoice", "SyncInvoice_Update Checkpoint Completed: " + checkpoint, Properties.Settings.Default.LoggingLevel);
                    }
                    // The queued entities are saved in one call. The customer and item error
                    // branches fall through to here as well.
                    if (saveEntList.Count > 0)
                    {
                        GlobalPM.Instance.SaveEntitesSafely(saveEntList, LoggingService.Instance, Settings.Default.LoggingLevel);
                    }
                    break; // Exit loop.
                }
                catch (Exception ex)
                {
                    // Any exception ends the call without a retry. Only the new exception log is
                    // saved here; entities already queued in saveEntList are not saved by this
                    // path.
                    LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                    LogTrace("SyncInvoice", "SyncInvoice_Update Exception Checkpoint: " + checkpoint, Properties.Settings.Default.LoggingLevel);
                    var log = QB_ErrorLog.Create(pm.PersistenceManager, Instance.QbCredential.CompanyCode, EntityServices.Services.LoggingService.Instance, Settings.Default.LoggingLevel);
                    log.PkId = dr.TransactionNumber;
                    log.Operation = operationType;
                    log.SetError("Exception: " + ex.Message);
                    log.Date = DateTime.Now;
                    log.StoreName = dr.StoreName;
                    log.CustomerName = dr.CustomerFullName;
                    log.VendorName = string.Empty;
                    log.DocNumber = dr.TransactionNumber;
                    GlobalPM.Instance.SaveEntitesSafely(new EntityList<Entity> { log }, LoggingService.Instance, Settings.Default.LoggingLevel);

                    // The message box also shows the last checkpoint reached before the exception.
                    if (showMessages) XtraMessageBox.Show(log.Error + Environment.NewLine + "checkpoint: " + checkpoint);
                    _count_Exception++;
                    break; // Kick out of loop.
                }
            }

            return output;
        }

        /// <summary>
        /// Deserializes the XML in ArInvoiceBlob into QbArInvoice and appends one "Id=Amount" pair
        /// per ArInvoiceInfo entry, separating pairs with '^'. For example, entries A with amount
        /// 1234.5 and B with amount 10 give "A=1,234.50^B=10.00" under a culture that uses ',' for
        /// grouping, because N2 follows the current culture. A blank blob, or one with no entries,
        /// appends nothing and still reports IsMatch true. A deserialization error leaves IsMatch
        /// unset and fills ErrorMsg.
        /// </summary>
        public QbCheckResult BuildInvoiceInfo(viewQuickBooksCustomerArViewModel dr, ref StringBuilder ItemInfos)
        {
            var qb = new QbCheckResult();

            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(QbArInvoice));
                QbArInvoice arInvoice = null;

                if (!string.IsNullOrWhiteSpace(dr.ArInvoiceBlob))
                {
                    using (TextReader reader = new StringReader(dr.ArInvoiceBlob))
                    {
                        arInvoice = (QbArInvoice)ser.Deserialize(reader);
                    }
                    if (arInvoice != null && arInvoice.ArInvoiceInfo != null && arInvoice.ArInvoiceInfo.Length > 0)
                    {
                        foreach (var inf in arInvoice.ArInvoiceInfo.ToList())
                        {
                            // The separator is chosen from the whole builder's contents, so a
                            // builder that already holds text gets a leading '^' before its first
                            // new pair.
                            if (ItemInfos.ToString() == "")
                            {
                                ItemInfos.Append(inf.Id + "=" + inf.Amount.ToString("N2"));
                            }
                            else
                            {
                                ItemInfos.Append("^" + inf.Id + "=" + inf.Amount.ToString("N2"));
                            }
                        }
                    }
                }

                qb.IsMatch = true;
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                qb.LogString = qb.LogString + Environment.NewLine + "AccountInfoJournal Exception: " + ex.Message;
                qb.ErrorMsg = "AccountInfoJournal Exception: " + ex.Message;
            }

            return qb;
        }

        /// <summary>
        /// Appends a single line of the form itemId, then '=', an empty field, "=1=", the amount
        /// and "=NON", with no separator from earlier text, so the caller handles joining. A null
        /// or zero ArCharges gives 0.00.
        /// </summary>
        public QbCheckResult ItemsARInfo(viewQuickBooksCustomerArViewModel dr, ref StringBuilder ItemInfos, string qbItemId)
        {
            var qb = new QbCheckResult();

            try
            {
                var ARChargeValue = dr.ArCharges != null && dr.ArCharges != 0.00M ? dr.ArCharges.GetValueOrDefault() : 0.00M;
                string Sales = "NON";

                // Commas and the minus sign are stripped after N2 formatting, and the sign is put
                // back below. For example, -1234.5 becomes "-1,234.50", then "1234.50", then
                // "-1234.50".
                string AmountStr = ARChargeValue.ToString("N2").Replace(",", "").Replace("-", "");

                if (ARChargeValue < 0.00M)
                {
                    AmountStr = "-" + AmountStr;
                }

                ItemInfos.Append(qbItemId + "==1=" + AmountStr + "=" + Sales);

                qb.IsMatch = true;
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                qb.LogString = qb.LogString + Environment.NewLine + "ItemsARInfo Exception: " + ex.Message;
                qb.ErrorMsg = "ItemsARInfo Exception: " + ex.Message;
            }

            return qb;
        }

        /// <summary>
        /// Builds the same single-line format as ItemsARInfo, but the sign is dropped and not
        /// restored, so -1234.5 is written as "1234.50". Its exception text uses the "ItemsARInfo"
        /// label, so log entries from the two methods look alike.
        /// </summary>
        public QbCheckResult ItemsARCMInfo(viewQuickBooksCustomerArViewModel dr, ref StringBuilder ItemInfos, string qbItemId)
        {
            var qb = new QbCheckResult();

            try
            {
                var ARChargeValue = dr.ArCharges != null && dr.ArCharges != 0.00M ? dr.ArCharges.GetValueOrDefault() : 0.00M;
                string Sales = "NON";

                ItemInfos.Append(qbItemId + "==1=" + ARChargeValue.ToString("N2").Replace(",", "").Replace("-", "") + "=" + Sales);

                qb.IsMatch = true;
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                qb.LogString = qb.LogString + Environment.NewLine + "ItemsARInfo Exception: " + ex.Message;
                qb.ErrorMsg = "ItemsARInfo Exception: " + ex.Message;
            }

            return qb;
        }
        #endregion End of SyncInvoice Tools

        #region QbLogic

        /// <summary>
        /// Creates _qbCustomers on first use and loads the current company's QB_CustomerMaster rows
        /// in pages of 10000 using the given strategy. The newest cached ModifyDate limits the load
        /// to newer rows only when that date exists and is later than DateUtility.MinCompareDate,
        /// and _qbCustomers already has entries. With no cached rows the date is null, the lifted
        /// comparison is false, and the full set is loaded. Exceptions are caught and traced with
        /// the last checkpoint, and the final count trace runs either way.
        /// </summary>
        public void LoadQBCustomersFull(PersistenceManager pm, QueryStrategy strategy)
        {
            var checkpoint = "Start";
            try
            {
                var entityCol = new EntityList<Entity>();
                var allQbData = new EntityList<QB_CustomerMaster>();

                if (_qbCustomers == null)
                {
                    _qbCustomers = new List<QB_CustomerMasterViewModel>();
                }

                checkpoint = "Stage 1";
                using (var service = new QB_CustomerMasterService())
                {
                    checkpoint = "Building Query";
                    // This query object, for the current company's customers, is run once over
                    // the cache to find the newest ModifyDate already loaded, then reused with the
                    // date clause for the paged load below.
                    var query = new RdbQuery(typeof(QB_CustomerMaster));
                    query.AddClause(QB_CustomerMaster.CompanyCodeEntityColumn, EntityQueryOp.EQ, GlobalPM.Instance.CompanyCode);
                    var cachedCustomers = service.ToEntityList(pm, LoggingService.Instance, query, QueryStrategy.CacheOnly, Settings.Default.LoggingLevel);
                    // The first read, without the date clause, is used only to find the newest
                    // ModifyDate; with no rows the value stays null.
                    DateTime? lastImportedQbTime = cachedCustomers?.Count > 0 ? cachedCustomers.Max(m => m.ModifyDate) : (DateTime?)null;

                    if (lastImportedQbTime > DateUtility.MinCompareDate && _qbCustomers.Count > 0)
                    {
                        query.AddClause(QB_CustomerMaster.ModifyDateEntityColumn, EntityQueryOp.GT, lastImportedQbTime);
                    }

                    // Load in QB Paged Query for Init Loading of Program
                    checkpoint = "Building Paged Query";
                    var pagedQry = new PagedRdbQuery(query) { PageSize = 10000, PagesShouldOverlap = true };

                    checkpoint = "Pulling Paged Query Pages";
                    // Rows from every page are gathered into one list before any processing.
                    allQbData.AddRange(service.ToEntityListPaged(pm, LoggingService.Instance, pagedQry, strategy, Settings.Default.LoggingLevel));

                    // Start Formating or Updating QbCustomer data, accept data fixing '&and '
                    if (allQbData?.Count > 0)
                    {
                        checkpoint = "Loop Customers Start";
                        foreach (var item in allQbData.ToList())
                        {
                            checkpoint = "Checking Escape Characters";
                            // Each name field is passed through NameRemoveSpecialChar and written
                            // back to the entity, which can mark the row as Modified.
                            item.GivenName = RT_QbDesktopLink.QBDesktopClasses.HelperClass.clsCommon.NameRemoveSpecialChar(item.GivenName);
                            item.FamilyName = RT_QbDesktopLink.QBDesktopClasses.HelperClass.clsCommon.NameRemoveSpecialChar(item.FamilyName);
                            item.CompanyName = RT_QbDesktopLink.QBDesktopClasses.HelperClass.clsCommon.NameRemoveSpecialChar(item.CompanyName);
                            item.DisplayName = RT_QbDesktopLink.QBDesktopClasses.HelperClass.clsCommon.NameRemoveSpecialChar(item.DisplayName);
                            // Rows reporting Modified after the cleanup are queued for saving, and
                            // the Contains check keeps each row in the queue once.
                            if (item.RowState == DataRowState.Modified && !entityCol.Contains(item))
                            {
                                entityCol.Add(item); // Save changes to find and replace
                            }

                            checkpoint = "Check Existing";
                            // View models are matched to rows by CustomerDId, so a row already in
                            // the list is updated in place instead of being added again.
                            var existing = _qbCustomers.FirstOrDefault(f => f.CustomerDId.Equals(item.CustomerDId));
                            if (existing == null)
                            {
                                checkpoint = "Adding New VM";
                                existing = new QB_CustomerMasterViewModel(item);
                                // A new view model whose GivenName starts with "- " has its email
                                // and phone blanked and RtCustomerCode set to null. Existing view
                                // models do not get this step.
                                if (existing.GivenName?.StartsWith("- ") == true)
                                {
                                    existing.PrimaryEmailAddr = "";
                                    existing.PrimaryPhone = "";
                                    existing.RtCustomerCode = null;
                                }

                                _qbCustomers.Add(existing);
                            }
                            else
                            {
                                checkpoint = "Update Existing";
                                existing.UpdateFields(item);
                            }
                        }
                    }
                }

                checkpoint = "Saving Changes";
                // Only rows the cleanup changed are saved, in one batch after the paged load is
                // finished.
                if (entityCol.Count > 0)
                {
                    LogTrace("LoadQbCustomerFull", $"Fixing '&' for {entityCol.Count} QB Customers", Properties.Settings.Default.LoggingLevel);
                    GlobalPM.Instance.SaveEntitesSafely(entityCol, LoggingService.Instance, Settings.Default.LoggingLevel);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                LoggingService.Instance.LogTrace("LoadQbCustomersFull", "Exception Checkpoint: " + checkpoint, Settings.Default.LoggingLevel);
            }

            // The count is traced even after an exception, reflecting whatever was merged before
            // it occurred.
            LogTrace("LoadQbCustomersFull", $"Load Existing Customers, Count: {_qbCustomers.Count}", Settings.Default.LoggingLevel);
        }
        #endregion End of QbLogic
    }
}
