/*
 * Pulls received payments from QuickBooks Desktop for a modified-date window, stores them as
 * QB_Payment records, and applies each unprocessed payment to the matching RT customer's AR
 * balance. GetQbPayments first loads three lookups: the QB customer map, the RT customers and
 * recent "Payment" sync histories. It then opens a QuickBooks session and reads the query result
 * from the shared HelpClass.dtQBMaster table. Each row is matched to a stored payment by TxnID and
 * either created or updated, then posted to AR at most once through the RtProcessed flag.
 * GetQbUnPaidInvoices picks a start time from the stored credential and hands off to its overload.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.Linq;
using EntityServices.DTO;
using EntityServices.Services;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using IdeaBlade.Persistence.Rdb;
using libQBdll;
using QBDCls;
using RT2_5.Models;
// ReSharper disable FieldCanBeMadeReadOnly.Local
// ReSharper disable LocalizableElement
// ReSharper disable InconsistentNaming
// ReSharper disable SuggestVarOrType_BuiltInTypes

namespace RT_QbDesktopLink
{
    #region (class) GlobalQB

    public sealed partial class GlobalQB
    {
        #region (method) GetQbPayments

        /// <summary>
        /// Returns nothing and does not rethrow: failures are written to the logs, and the
        /// QuickBooks connection is closed on both the normal and the exception path. Rows are
        /// processed in the order the result table holds them, and all changes are committed by one
        /// gpm.SaveChanges call after the loop.
        /// </summary>
        public void GetQbPayments(DateTime startDate, DateTime endDate)
        {
            // Tag passed to every LogTrace and LogWarning call in this method, so all of its trace
            // lines can be grouped together.
            const string __METHOD = "SyncGetPaments";

            GlobalPM gpm = GlobalPM.Instance;

            EntityList<Entity> saveEntities = new EntityList<Entity>();

            List<QB_CustomerMasterViewModel> customerMasterList = new List<QB_CustomerMasterViewModel>();
            EntityList<Customer> customerList = new EntityList<Customer>();
            List<QB_SyncHistoryViewModel> syncHistoryList = new List<QB_SyncHistoryViewModel>();

            // Diagnostic counters, written to the trace log after the loop. Only the first failing
            // condition in the skip chain near the end of the loop increments a skip counter, so
            // each skipped row is counted once there.
            int entityNullCount = 0;
            int entityNullEntityCount = 0;
            int rtProcessIsNullCount = 0;
            int rtProcessedCount = 0;
            int blankCustomerCount = 0;
            int qbCustomerNotFound = 0;
            int rtCustomerNotFound = 0;
            int paymentsAddedCount = 0;
            int paymentsUpdatedCount = 0;
            int syncHistoryCount = 0;
            int processedCount = 0;

            try
            {
                ReportProgress("Retrieving Payment Data");
                LogTrace(__METHOD, "Starting Retrieve Data", Properties.Settings.Default.LoggingLevel);

                using (QB_CustomerMasterService _service = new QB_CustomerMasterService())
                {
                    RdbQuery _query = new RdbQuery(typeof(QB_CustomerMaster));
                    // The QB customer map holds the link from a QuickBooks CustomerDId to an
                    // RtCustomerCode. It is copied into view models, and only those copies are
                    // read later.
                    EntityList<QB_CustomerMaster> _qbCustomers = _service.ToEntityList(gpm.PersistenceManager, LoggingService.Instance, _query,
                        QueryStrategy.Normal, Properties.Settings.Default.LoggingLevel);

                    // The null-conditional comparison is false when the list is null, so a null
                    // result simply leaves customerMasterList empty.
                    if (_qbCustomers?.Count > 0)
                        foreach (QB_CustomerMaster q in _qbCustomers)
                        {
                            customerMasterList.Add(new QB_CustomerMasterViewModel(q));
                        }
                    // The entities are dropped from the persistence manager once copied, and the
                    // loop below works only from customerMasterList.
                    gpm.PersistenceManager.RemoveEntities(_qbCustomers);
                }
                LogTrace(__METHOD, $"QB Customers Retrieved: {customerMasterList.Count()}", Properties.Settings.Default.LoggingLevel);

                using (CustomerService _service = new CustomerService())
                {
                    RdbQuery _query = new RdbQuery(typeof(Customer));
                    // RT customers stay attached to the persistence manager because matched
                    // customers get their ARBalance changed and saved. They are removed only after
                    // the save.
                    customerList = _service.ToEntityList(gpm.PersistenceManager, LoggingService.Instance, _query,
                        QueryStrategy.Normal, Properties.Settings.Default.LoggingLevel);
                }
                LogTrace(__METHOD, $"RT Customers Retrieved: {customerList.Count()}", Properties.Settings.Default.LoggingLevel);

                using (QB_SyncHistoryService _service = new QB_SyncHistoryService())
                {
                    // ReSharper disable once UseObjectOrCollectionInitializer
                    RdbQuery _query = new RdbQuery(typeof(QB_SyncHistory));
                    // Only "Payment" histories are loaded, and only those with a SyncDate on or
                    // after one calendar month before startDate. These are used below to recognize
                    // payments that already have a matching history record.
                    _query.AddClause(QB_SyncHistoryDataRow.TypeEntityColumn, EntityQueryOp.EQ, "Payment");
                    _query.AddClause(QB_SyncHistoryDataRow.SyncDateEntityColumn, EntityQueryOp.GE, startDate.AddMonths(-1));

                    var _histories = _service.ToEntityList(gpm.PersistenceManager, LoggingService.Instance, _query,
                        QueryStrategy.Normal, Properties.Settings.Default.LoggingLevel);

                    if (_histories?.Count > 0)
                        foreach (QB_SyncHistory h in _histories)
                        {
                            syncHistoryList.Add(new QB_SyncHistoryViewModel(h));
                        }
                    // As with the customer map, only the view-model copies in syncHistoryList are
                    // used after this point.
                    gpm.PersistenceManager.RemoveEntities(_histories);
                }

                // Without RT customers no payment could be applied to an AR balance, so the
                // QuickBooks session is never started. Close_QBConnection further down still runs.
                if(customerList.Count == 0)
                    LogTrace(__METHOD, "No RT Customers Retrieved. Cannot Continue.", Properties.Settings.Default.LoggingLevel);
                else if (StartQbSession("GetPayments"))
                    
                {
                    LogTrace(__METHOD, "QB Session Started", Properties.Settings.Default.LoggingLevel);

                    retData.Clear();
                    // The window is applied to the QuickBooks modified date, with both ends
                    // converted by HelpClass.ConvertDate_QBFormat from the default DateTime
                    // string.
                    retData.Add("FromModifiedDate", HelpClass.ConvertDate_QBFormat(startDate.ToString()));
                    retData.Add("ToModifiedDate", HelpClass.ConvertDate_QBFormat(endDate.ToString()));
                    var retVal = QBDReceivePayments.Query_QBReceivePayments(retData);
                    // HelpClass.retMessage is always given a non-null collection, falling back to
                    // an empty one when the query returned no result.
                    HelpClass.retMessage = retVal?.dicResult ?? new NameValueCollection();

                    if (retVal?.Exception != null)
                    {
                        // A query exception is only logged as a warning. The method still goes on
                        // to read HelpClass.dtQBMaster.
                        LogWarning(__METHOD, "Query Payments Exception: " + retVal.Exception.Message, Properties.Settings.Default.LoggingLevel);
                    }

                    // The rest of this branch treats the static HelpClass.dtQBMaster table as the
                    // query's result set.
                    LogTrace(__METHOD, $"QB Payments Retrieved: {HelpClass.dtQBMaster.Rows.Count}", Properties.Settings.Default.LoggingLevel);

                    if(HelpClass.dtQBMaster.Rows.Count > 0)
                    {
                        EntityList<QB_Payment> paymentList = new EntityList<QB_Payment>();
                        List<QB_PaymentViewModel> paymentViewModelList = new List<QB_PaymentViewModel>();

                        //
                        // Get the EXISTING payments from the RT database.
                        //             Better than doing an entityList query since we can set a start date.
                        //
                        // This is necessary because in the loop below we need to 
                        //             mark a Payment Record as "RtProcessed=True" so that it won't be switched back
                        //             to processing again on subsequent loops through this process.
                        //
                        using (QB_PaymentService _service = new QB_PaymentService())
                        {
                            GlobalPM.Instance.CheckIsConnected();

                            // The search covers the company's payments with a create date from one
                            // month before startDate. Stored payments outside this search are not
                            // in paymentViewModelList, so a row for one of them is not matched
                            // below and goes down the new-record path.
                            QB_PaymentSearchDTO _searchParams = new QB_PaymentSearchDTO(gpm.CompanyCode)
                            {
                                CreateDate_start = startDate.AddMonths(-1)
                            };

                            paymentList = _service.SearchBy(GlobalPM.Instance.PersistenceManager, 
                                _searchParams, LoggingService.Instance,
                                GlobalPM.Instance.GetQueryStrategy(), Properties.Settings.Default.LoggingLevel);

                            // Matching is done against these view models only. Entities created
                            // inside the loop are not added here, so each row is compared only
                            // with records loaded before the loop.
                            foreach(QB_Payment p in paymentList)
                                paymentViewModelList.Add(new QB_PaymentViewModel(p));
                        }

                        for (int x = 0; x < HelpClass.dtQBMaster.Rows.Count; x++)
                        {
                            // The progress index is zero-based, so the first row reports
                            // "Processing Payment 0".
                            ReportProgress($"Processing Payment {x}");

                            DataRow row = HelpClass.dtQBMaster.Rows[x];

                            string paymentDid = RowGetValue(row, "TxnID");
                            string docNumber = RowGetValue(row, "RefNumber");
                            string memo = RowGetValue(row, "Memo");

                            // TxnID is the key that links a QuickBooks payment row to a stored
                            // QB_Payment through QuickBooksDId.
                            QB_PaymentViewModel existingPayment = paymentViewModelList.Find(f => f.QuickBooksDId == paymentDid);

                            QB_Payment entity = null;

                            if (existingPayment == null)
                            {
                                // New-record path. RtProcessed starts as false so the posting step
                                // further down picks the payment up on this same pass.
                                entity = QB_Payment.Create(gpm.PersistenceManager, gpm.CompanyCode, LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
                                entity.QuickBooksDId = paymentDid;
                                entity.DocNumber = docNumber;
                                entity.TxnDate = RowGetValue(row, "TxnDate");

                                string sDueDate = RowGetValue(row, "DueDate");
                                // DueDate is stored as a string. The raw value is kept only when
                                // it parses as a DateTime, and otherwise today's short date string
                                // is used. TxnDate is stored as-is with no check.
                                if (DateTime.TryParse(sDueDate, out _))
                                {
                                    entity.DueDate = sDueDate;
                                }
                                else
                                {
                                    entity.DueDate = DateTime.Today.ToShortDateString();
                                }

                                // A missing or unparseable TimeCreated falls back to the local
                                // current time. TimeModified does the same below.
                                if (DateTime.TryParse(RowGetValue(row, "TimeCreated"), out DateTime dtCreate))
                                    entity.CreateTime = dtCreate;
                                else
                                    entity.CreateTime = DateTime.Now;

                                if (DateTime.TryParse(RowGetValue(row, "TimeModified"), out DateTime dtModified))
                                    entity.LastUpdatedTime = dtModified;
                                else
                                    entity.LastUpdatedTime = DateTime.Now;

                                entity.CustomerDId = RowGetValue(row, "CustomerListID");
                                entity.Customer = RowGetValue(row, "CustomerFullName");
                                // A failed parse leaves the amount at 0. For example, an empty
                                // total_amount gives TotalAmt 0, and that 0 becomes the
                                // PaymentAmount if the payment is posted to AR.
                                decimal.TryParse(RowGetValue(row, "total_amount"), out decimal totalAmount);
                                entity.TotalAmt = totalAmount;
                                decimal.TryParse(RowGetValue(row, "BalanceRemaining"), out decimal balance);
                                entity.Balance = balance;
                                entity.Memo = memo;
                                entity.RtProcessed = false;

                                saveEntities.Add(entity);
                                paymentsAddedCount++;

                                // Called once for every added row with that row's LastUpdatedTime.
                                UpdateLastPaymentSyncTime(entity.LastUpdatedTime);
                            }
                            else
                            {
                                // The view model only confirmed that a match exists. The entity to
                                // change is fetched from paymentList by the same TxnID.
                                entity = paymentList.Find(f => f.QuickBooksDId == paymentDid);

                                // If no usable entity is found, the row is neither updated nor
                                // counted as updated. It then lands in one of the skip counters.
                                if (entity != null && !entity.IsNullEntity)
                                {
                                    entity.DocNumber = docNumber;
                                    entity.TxnDate = RowGetValue(row, "TxnDate");

                                    string sDueDate = RowGetValue(row, "DueDate");
                                    if (DateTime.TryParse(sDueDate, out _))
                                    {
                                        entity.DueDate = sDueDate;
                                    }
                                    else
                                    {
                                        entity.DueDate = DateTime.Today.ToShortDateString();
                                    }

                                    if (DateTime.TryParse(RowGetValue(row, "TimeCreated"), out DateTime dtCreate))
                                        entity.CreateTime = dtCreate;
                                    else
                                        entity.CreateTime = DateTime.Now;

                                    if (DateTime.TryParse(RowGetValue(row, "TimeModified"), out DateTime dtModified))
                                        entity.LastUpdatedTime = dtModified;
                                    else
                                        entity.LastUpdatedTime = DateTime.Now;

                                    entity.CustomerDId = RowGetValue(row, "CustomerListID");
                                    entity.Customer = RowGetValue(row, "CustomerFullName");
                                    decimal.TryParse(RowGetValue(row, "total_amount"), out decimal totalAmount);
                                    entity.TotalAmt = totalAmount;
                                    decimal.TryParse(RowGetValue(row, "BalanceRemaining"), out decimal balance);
                                    entity.Balance = balance;
                                    entity.Memo = memo;

                                    // A stored null is normalized to false so that the existing
                                    // payment can still be posted by the step below.
                                    if (!entity.RtProcessed.HasValue)
                                        entity.RtProcessed = false;

                                    // The fields were reassigned above, but the entity is added to
                                    // saveEntities only when its RowState shows a change.
                                    // paymentsUpdatedCount still counts every matched row.
                                    if (entity.RowState == DataRowState.Modified)
                                    {
                                        saveEntities.Add(entity);
                                    }
                                    paymentsUpdatedCount++;

                                    UpdateLastPaymentSyncTime(entity.LastUpdatedTime);
                                }
                            }

                            // Process everything that hasn't been already processed, not synced again.

                            if (entity != null && !entity.IsNullEntity && entity.RtProcessed == false
                                && !string.IsNullOrWhiteSpace(entity.CustomerDId))
                            {
                                //
                                // We want to mark this either way as true so they won't be processed the next time thru.
                                //
                                QB_SyncHistoryViewModel memoHistory = syncHistoryList.FirstOrDefault(f => f.PkId.Equals(entity.Memo) &&
                                                                                                        f.SyncAmount.Equals(entity.TotalAmt));

                                // A row reaches this point only if its entity exists, is not a
                                // null entity, has RtProcessed false and has a non-blank
                                // CustomerDId. A sync history whose PkId equals the payment's Memo
                                // and whose SyncAmount equals its TotalAmt marks the payment as
                                // processed without creating an AR audit.
                                if (memoHistory != null)
                                {
                                    ++syncHistoryCount;
                                    entity.RtProcessed = true;

                                    if(!saveEntities.Contains(entity))
                                        saveEntities.Add(entity);
                                }
                                else
                                {
                                    // Posting needs two hops: from the QuickBooks CustomerDId to
                                    // the map entry's RtCustomerCode, then from that code to the
                                    // RT Customer.
                                    var qbCustomer = customerMasterList.FirstOrDefault(f => f.CustomerDId.Equals(entity.CustomerDId));

                                    // A missing map entry, a null RtCustomerCode and a code of 0
                                    // or less are all counted as qbCustomerNotFound. In each case
                                    // the payment stays unprocessed, so a later run can try it
                                    // again.
                                    if (qbCustomer != null && qbCustomer.RtCustomerCode != null && qbCustomer.RtCustomerCode > 0)
                                    {
                                        var rtCustomer = customerList?.FirstOrDefault(f => f.CustomerCode.Equals(qbCustomer.RtCustomerCode));

                                        if (rtCustomer != null && !rtCustomer.IsNullEntity)
                                        {
                                            decimal total = entity.TotalAmt;

                                            // The audit is built against the RT customer, with the
                                            // payment's TotalAmt as PaymentAmount and this
                                            // instance's inventory group, workstation and employee
                                            // ids.
                                            ArAuditParams auditParams = new ArAuditParams(gpm.PersistenceManager, rtCustomer, LoggingService.Instance, gpm.ExCoreInfo)
                                            {
                                                PaymentAmount = total,
                                                InvGroupId = this._invGroupId,
                                                WorkstationId = this._workstationId,
                                                EmployeeId = this._employeeId,
                                                ArNonTransType = 1
                                            };

                                            ArAudit arAudit = ArAuditUtility.CreateArAuditRecord(auditParams);
                                            // The customer's ARBalance is overwritten with the
                                            // ResultingBalance computed by the audit record, not
                                            // adjusted here by the amount.
                                            rtCustomer.ARBalance = arAudit.ResultingBalance;

                                            if (!saveEntities.Contains(arAudit))
                                                saveEntities.Add(arAudit);
                                            if (!saveEntities.Contains(rtCustomer))
                                                saveEntities.Add(rtCustomer);

                                            // Setting RtProcessed to true makes the gate above
                                            // reject this payment on any later run, so it is
                                            // applied to AR only once. It is set only after the
                                            // audit and the balance change are in place.
                                            entity.RtProcessed = true;

                                            // The Contains checks keep each entity in saveEntities
                                            // once, even though a payment may already have been
                                            // added in the create or update step.
                                            if (!saveEntities.Contains(entity))
                                                saveEntities.Add(entity);

                                            processedCount++;
                                        }
                                        else
                                        {
                                            ++rtCustomerNotFound;
                                        }
                                    }
                                    else
                                    {
                                        ++qbCustomerNotFound;
                                    }
                                }
                            }
                            else
                            {
                                // The checks run in the same order as the gate's conditions, so
                                // each skipped row is counted under its first failing condition
                                // only.
                                if (entity == null)
                                    ++entityNullCount;
                                else if (entity.IsNullEntity)
                                    ++entityNullEntityCount;
                                else if (entity.RtProcessed == null)
                                    ++rtProcessIsNullCount;
                                else if (entity.RtProcessed == true)
                                    ++rtProcessedCount;
                                else if (string.IsNullOrWhiteSpace(entity.CustomerDId))
                                    ++blankCustomerCount;
                            }
                        }

                        LogTrace(__METHOD, $"QB Payments Added To DB: {paymentsAddedCount}", Properties.Settings.Default.LoggingLevel);
                        LogTrace(__METHOD, $"QB Payments Updated In DB: {paymentsUpdatedCount}", Properties.Settings.Default.LoggingLevel);
                        LogTrace(__METHOD, $"QB Payments Processed: {processedCount}", Properties.Settings.Default.LoggingLevel);
                        LogTrace(__METHOD, $"QB Payments Entity Is Null Count: {entityNullCount}", Properties.Settings.Default.LoggingLevel);
                        LogTrace(__METHOD, $"QB Payments Entity Is Null Entity Count: {entityNullEntityCount}", Properties.Settings.Default.LoggingLevel);
                        LogTrace(__METHOD, $"QB Payments RtProcessed Is Null Count: {rtProcessIsNullCount}", Properties.Settings.Default.LoggingLevel);
                        LogTrace(__METHOD, $"QB Payments RtProcessed Is True Count: {rtProcessedCount}", Properties.Settings.Default.LoggingLevel);
                        LogTrace(__METHOD, $"QB Payments CustomerDId Is Blank Count: {blankCustomerCount}", Properties.Settings.Default.LoggingLevel);
                        LogTrace(__METHOD, $"QB Payments History Is Not Null Count: {syncHistoryCount}", Properties.Settings.Default.LoggingLevel);
                        LogTrace(__METHOD, $"QB Payments QBCustomer Not Found Count: {qbCustomerNotFound}", Properties.Settings.Default.LoggingLevel);
                        LogTrace(__METHOD, $"QB Payments RtCustomer Not Found Count: {rtCustomerNotFound}", Properties.Settings.Default.LoggingLevel);
                        
                        // One save commits everything changed in the loop. A failed save shows up
                        // only as Ok false in the trace line below, and no exception is raised.
                        SaveResult _saveResults = gpm.SaveChanges(3);
                        
                        LogTrace(__METHOD, $"QB Payments SaveResult Ok: {_saveResults?.Ok ?? false}", Properties.Settings.Default.LoggingLevel);
                    }
                    else
                    {
                        // With no rows returned, the raw request text, the checkpoint and the row
                        // count are traced to help diagnose the empty result.
                        LoggingService.Instance.LogTrace(__METHOD, "Query Payments RAW REQUEST: " + QBDReceivePayments.QBRequest,
                            Properties.Settings.Default.LoggingLevel);

                        LoggingService.Instance.LogTrace(__METHOD, "Query Payments Checkpoint: " + retVal?.Checkpoint,
                            Properties.Settings.Default.LoggingLevel);

                        LoggingService.Instance.LogTrace(__METHOD, $"Query Payments Rows: {HelpClass.dtQBMaster?.Rows?.Count ?? 0}",
                            Properties.Settings.Default.LoggingLevel);
                    }
                }

                // Runs after every path that did not throw, including when customerList was empty
                // or StartQbSession returned false.
                QBDConnection.Close_QBConnection();
                // RT customers are removed from the persistence manager only after the save, so
                // ARBalance changes made in the loop are still attached when SaveChanges runs.
                gpm.PersistenceManager.RemoveEntities(customerList);
            }
            catch (Exception e)
            {
                // The connection is closed here as well, so an exception at any step still
                // releases the QuickBooks session.
                QBDConnection.Close_QBConnection();
                HelpClass.WriteErrorLogs("SyncGetPaments - SubMethod - " + e.Message);
                LoggingService.Instance.LogException(e, GlobalPM.Instance.ExCoreInfo);
            }
        }

        #endregion

        #region (method) GetQbUnPaidInvoices

        /// <summary>
        /// Entry point that needs no dates. The end of the range is always the current time.
        /// </summary>
        public QbMethodResult GetQbUnPaidInvoices(bool showMessages)
        {
            QbMethodResult rslt = new QbMethodResult();
            GlobalPM gpm = GlobalPM.Instance;
            try
            {
                // With no stored LastUnpaidInvoiceTime, the start falls back to now. The range
                // then runs from now to a second, slightly later DateTime.Now read.
                DateTime sStart = this.QbCredential.LastUnpaidInvoiceTime ?? DateTime.Now;
                rslt = GetQbUnPaidInvoices(sStart, DateTime.Now, showMessages);
            }
            catch (Exception e)
            {
                QBDConnection.Close_QBConnection();
                LoggingService.Instance.LogException(e, GlobalPM.Instance.ExCoreInfo);
                // The exception is stored on the result instead of being rethrown, so callers must
                // check rslt.Exception. On success the result comes entirely from the overload.
                rslt.Exception = e;
            }

            return rslt;
        }

        #endregion
    }
    #endregion
}
