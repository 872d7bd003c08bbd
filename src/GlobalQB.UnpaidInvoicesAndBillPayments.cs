/*
 * Imports unpaid invoices from QuickBooks Desktop into local QB_UnPaidInvoice records and, when
 * finance-charge syncing is enabled, turns finance-charge invoices into AR audit surcharges on the
 * matching local customer; it also queries bill payment checks and pushes local receiving payments
 * to QuickBooks. The invoice import first loads existing unpaid invoices, QB customer mappings,
 * local customers and invoice sync history, then opens a QB session, queries invoices modified in
 * the date range and adds or updates entities in one change list that is saved at the end. The
 * shared retData collection and HelpClass tables carry query parameters and results between these
 * methods and the QB query classes. Each method opens a session with StartQbSession before
 * querying and closes the QB connection in its catch block. For payments, the parameterless push
 * overload derives a start date and calls the ranged overload, which routes each payment by
 * PaymentType.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.Linq;
using DevExpress.XtraEditors;
using EntityServices;
using EntityServices.DTO;
using EntityServices.Services;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using IdeaBlade.Persistence.Rdb;
using QBDCls;
using QBDCls.QBClass;
using RT2_5.Models;
using RT_QbDesktopLink.Properties;

#endregion //Usings

namespace RT_QbDesktopLink
{
  /// <summary>
  /// This class is not built by the database tier or the EntityServices Tier and needs to be manually added to the RT_QbDesktopLink project after rebuilding the project in the future.
  /// Reasons this class is in the QB_DesktopLink project rather than the EntityService tier are:
  ///   1. Dependency on QBDCls class which is application specific.
  /// </summary>
  public sealed partial class GlobalQB
  {
    #region Unpaid Invoice methods
    
    /// <summary>
    /// Exceptions are caught and stored in result.Exception rather than thrown, so callers must
    /// check it; ProcessInfo always reports the save flag and the added and updated counts, which
    /// reflect progress up to any failure.
    /// </summary>
    public QbMethodResult GetQbUnPaidInvoices(DateTime startDate,
                                        DateTime endDate,
                                        bool showMessages)
    {
      QbMethodResult result = new QbMethodResult();
      var globalPM = GlobalPM.Instance;
      // Single change list: new invoices, modified invoices, and the AR audits and customers
      // produced by finance charges are all queued here and saved together by one SaveEntities
      // call after the loop.
      IdeaBlade.Persistence.EntityList<IdeaBlade.Persistence.Entity> entityList =
                                                                      new IdeaBlade.Persistence.EntityList<IdeaBlade.Persistence.Entity>
                                                                      ();
      EntityList<QB_UnPaidInvoice> rtQBUnPaidItems = new EntityList<QB_UnPaidInvoice>();
      List<QB_UnPaidInvoiceViewModel> viewUnPaidItems = new List<QB_UnPaidInvoiceViewModel>();
      List<QB_CustomerMasterViewModel> qbCustomerList = new List<QB_CustomerMasterViewModel>();
      EntityList<Customer> rtCustomerList = new EntityList<Customer>();
      List<QB_SyncHistoryViewModel> qbSyncHistory = new List<QB_SyncHistoryViewModel>();

      // addCt counts newly created invoices and upCt counts existing invoices whose RowState
      // became Modified; both end up in ProcessInfo.
      int addCt = 0;
      int upCt = 0;

      bool blnSaveResult = false;

      // Overwritten as the finance-charge path advances and written to the log in the catch block,
      // so the log shows how far that path got before an exception.
      string checkpoint = "Start";

      try
      {
        // A finance-charge invoice is recognised when its DocNumber starts with "FC" and its Memo
        // equals "Finance Charge" exactly, both compared case-sensitively.
        string strItemAbbrev = "FC";
        string strItemName = "Finance Charge";

        ReportProgress("Retrieving Unpaid Invoice Data");

        using (QB_UnPaidInvoiceService qBUnPaidItemService = new QB_UnPaidInvoiceService())

        {
          QB_UnPaidInvoiceSearchDTO criteria = new QB_UnPaidInvoiceSearchDTO(GlobalPM.Instance.CompanyCode);

          rtQBUnPaidItems =
            qBUnPaidItemService.SearchBy(GlobalPM.Instance.PersistenceManager, criteria,
                                         LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(),
                                         Settings.Default.LoggingLevel);

          // View models are searched by QuickBookDId below to decide between adding and updating;
          // the matching entity is then re-found in rtQBUnPaidItems for editing.
          if (rtQBUnPaidItems?.Count > 0)
          {
            foreach (QB_UnPaidInvoice invoice in rtQBUnPaidItems)
            {
              viewUnPaidItems.Add(new QB_UnPaidInvoiceViewModel(invoice));
            }
          }
        }

        using (QB_CustomerMasterService qbCustomerService = new QB_CustomerMasterService())
        {
          RdbQuery query = new RdbQuery(typeof(QB_CustomerMaster));

          var results =
            qbCustomerService.ToEntityList(globalPM.PersistenceManager, LoggingService.Instance,
                                           query, QueryStrategy.Normal, Settings.Default.LoggingLevel);

          if (results?.Count > 0)
          {
            foreach (QB_CustomerMaster qbCustomer in results)
            {
              qbCustomerList.Add(new QB_CustomerMasterViewModel(qbCustomer));
            }
          }

          // QB customer master entities are evicted from the persistence manager cache after being
          // copied, so only the view models are used for lookups.
          globalPM.PersistenceManager.RemoveEntities(results);
        }

        //add customer entity list to contain Customer record needed to resolve Bill entity record link but remove after with CustomerMaster import

        using (CustomerService customerService = new CustomerService())
        {
          // Customers stay as entities rather than view models because the finance-charge path
          // changes ARBalance and saves them; they are evicted only after the save.
          RdbQuery query = new RdbQuery(typeof(Customer));

          rtCustomerList =
            customerService.ToEntityList(globalPM.PersistenceManager, LoggingService.Instance,
                                         query, QueryStrategy.Normal, Settings.Default.LoggingLevel);
        }

        using (QB_SyncHistoryService synchistoryservice = new QB_SyncHistoryService())
        {
          RdbQuery query = new RdbQuery(typeof(QB_SyncHistory));

          // Only sync history rows of type "Invoice" are loaded; they identify invoices that were
          // already processed in an earlier run.
          query.AddClause(QB_SyncHistoryDataRow.TypeEntityColumn,
                          EntityQueryOp.EQ, "Invoice");

          var results =
            synchistoryservice.ToEntityList(globalPM.PersistenceManager, LoggingService.Instance,
                                            query, QueryStrategy.Normal, Settings.Default.LoggingLevel);

          if (results?.Count > 0)
          {
            foreach (QB_SyncHistory sh in results)
            {
              qbSyncHistory.Add(new QB_SyncHistoryViewModel(sh));
            }
          }

          globalPM.PersistenceManager.RemoveEntities(results);
        }

        // If the session cannot start, nothing is queried or saved and ProcessInfo reads
        // "SaveResult: False, New: 0, Updated: 0".
        if (StartQbSession("GetUnpaidInvoices"))
        {
          retData.Clear();
          // The range filters on modification time, not transaction date; both dates pass through
          // their default ToString text before conversion to the QB format.
          retData.Add("FromModifiedDate", HelpClass.ConvertDate_QBFormat(startDate.ToString()));
          retData.Add("ToModifiedDate", HelpClass.ConvertDate_QBFormat(endDate.ToString()));

          // start a stopwatch to track QB query time
          Stopwatch stopwatchQB_query = Stopwatch.StartNew();
          // The invoice rows read below come from HelpClass.dtQBMaster; retMessage holds the value
          // returned by the query call.
          HelpClass.retMessage = QBDInvoice.Retrieve_QBInvoiceUnPaid(retData);
          stopwatchQB_query.Stop();
          Instance.LogWarning("Retrieve Unpaid Invoices", LogLineUtil.Timing("Query", ref stopwatchQB_query, true),
                              Settings.Default.LoggingLevel);
          Instance.LogWarning("Retrieve Unpaid Invoices",
                              $"Invoice Count: {HelpClass.dtQBMaster?.Rows?.Count ?? 0}",
                              Settings.Default.LoggingLevel);

          if (showMessages)
          {
            // Modal box; processing waits until the user dismisses it.
            XtraMessageBox.Show($"Retrieved Invoice Count: {HelpClass.dtQBMaster.Rows.Count}");
          }

          if (HelpClass.dtQBMaster.Rows.Count > 0)
          {
            for (int i = 0; i < HelpClass.dtQBMaster.Rows.Count; i++)
            {
              ReportProgress($"Processing Unpaid Invoice {i}");

              DataRow r = HelpClass.dtQBMaster.Rows[i];

              // TxnID is the QB transaction identifier stored as QuickBookDId and used for every
              // match in this loop.
              String strQBId = RowGetValue(r, "TxnID");
              QB_UnPaidInvoiceViewModel foundInvoice =
                viewUnPaidItems.Find(x => x.QuickBookDId == strQBId);

              QB_UnPaidInvoice entity = null;
              if (foundInvoice == null)
              {
                //  add it
                entity = QB_UnPaidInvoice.Create(globalPM.PersistenceManager, globalPM.CompanyCode,
                                                 LoggingService.Instance, Settings.Default.LoggingLevel);
                entity.QuickBookDId = strQBId;

                entity.DocNumber = RowGetValue(r, "RefNumber");
                entity.TxnDate = RowGetValue(r, "TxnDate");
                entity.DueDate = RowGetValue(r, "DueDate");

                // A failed TryParse stores the default rather than failing: an empty TimeCreated
                // gives DateTime.MinValue, and an unparsable total_amount gives a TotalAmt of 0.
                DateTime timeCreated;
                DateTime.TryParse(RowGetValue(r, "TimeCreated"), out timeCreated);
                entity.CreateTime = timeCreated;
                DateTime timeModified;
                DateTime.TryParse(RowGetValue(r, "TimeModified"), out timeModified);
                entity.LastUpdatedTime = timeModified;

                entity.CustomerDID = RowGetValue(r, "CustomerListID");
                entity.Customer = RowGetValue(r, "CustomerFullName");

                decimal totalAmt;
                decimal.TryParse(RowGetValue(r, "total_amount"), out totalAmt);
                entity.TotalAmt = totalAmt;

                decimal balance;
                decimal.TryParse(RowGetValue(r, "BalanceRemaining"), out balance);
                entity.Balance = balance;
                entity.Memo = RowGetValue(r, "Memo");
                // New invoices start unprocessed so the finance-charge check below can handle them
                // in the same pass.
                entity.RtProcessed = false;

                entityList.Add(entity);

                addCt++;
              }
              else
              {
                // The view model only confirmed existence; the entity is fetched here so edits are
                // tracked by the persistence manager.
                entity = rtQBUnPaidItems.Find(x => x.QuickBookDId == strQBId);

                if (entity != null && !entity.IsNullEntity)
                {
                  entity.DocNumber = RowGetValue(r, "RefNumber");
                  entity.TxnDate = RowGetValue(r, "TxnDate");
                  entity.DueDate = RowGetValue(r, "DueDate");

                  DateTime timeCreated;
                  DateTime.TryParse(RowGetValue(r, "TimeCreated"), out timeCreated);
                  entity.CreateTime = timeCreated;
                  DateTime timeModified;
                  DateTime.TryParse(RowGetValue(r, "TimeModified"), out timeModified);
                  entity.LastUpdatedTime = timeModified;

                  entity.CustomerDID = RowGetValue(r, "CustomerListID");
                  entity.Customer = RowGetValue(r, "CustomerFullName");

                  decimal totalAmt;
                  decimal.TryParse(RowGetValue(r, "total_amount"), out totalAmt);
                  entity.TotalAmt = totalAmt;

                  decimal balance;
                  decimal.TryParse(RowGetValue(r, "BalanceRemaining"), out balance);
                  entity.Balance = balance;
                  entity.Memo = RowGetValue(r, "Memo");
                  // RtProcessed is nullable; null is normalised to false so the "== false" test in
                  // the finance-charge check matches it.
                  if (entity.RtProcessed == null)
                  {
                    entity.RtProcessed = false;
                  }

                  // Only invoices whose RowState is Modified after the assignments are queued and
                  // counted as updates; others can still be queued later by the finance-charge
                  // path.
                  if (entity.RowState == DataRowState.Modified)
                  {
                    entityList.Add(entity);
                    upCt++;
                  }
                }
              }

              //update our settings with the latest update time for next QB query
              //  use the latest UnPaidInvoice update time even if it didn't result in an QB_Item entityList
              UpdateLastUnpaidSynctime(entity.LastUpdatedTime.HasValue
                                         ? entity.LastUpdatedTime.Value.Date
                                         : DateTime.Now);

              // Runs only when the setting is on, the invoice has a customer ID and it is not yet
              // marked processed.
              if (QbCredential.SyncFinanceCharges
                  && entity != null && !entity.IsNullEntity
                  && entity.RtProcessed == false
                  && !string.IsNullOrWhiteSpace(entity.CustomerDID))
              {
                //check for this invoice in the qb_synchistory of previous processed qb invoices
                //exist, then update entity rt_processed to true
                //no, then proceed
                var processedInvoice = qbSyncHistory
                                       .FirstOrDefault(f => f.TxnID.Equals(entity.QuickBookDId));

                // Already in sync history: mark processed, queue the save, and continue to the
                // next row, skipping any AR surcharge so the charge is not applied twice.
                if (processedInvoice != null)
                {
                  entity.RtProcessed = true;

                  //add entity to changelist if not exists
                  if (!entityList.Contains(entity))
                  {
                    entityList.Add(entity);
                  }

                  continue;
                }

                // Finance-charge invoices with no mapped customer or no local customer stay
                // unprocessed and are examined again on the next run; all other invoices fall to
                // the else branch below.
                if (entity.DocNumber.StartsWith(strItemAbbrev)
                    && entity.Memo.Equals(strItemName))
                {
                  QB_CustomerMasterViewModel qbCustomer =
                    qbCustomerList.FirstOrDefault(f => f.CustomerDId.Equals(entity.CustomerDID));

                  // An RtCustomerCode of zero or less means the QB customer has no linked local
                  // customer, so no surcharge is created.
                  if (qbCustomer != null && qbCustomer.RtCustomerCode > 0)
                  {
                    //retrieve rt2 customer
                    checkpoint = "qbCustomer not null and has RtCustomerCode";

                    var custEntity =
                      rtCustomerList.FirstOrDefault(f => f.CustomerCode.Equals(qbCustomer.RtCustomerCode));
                    checkpoint = "tried to pull Customer Entity";

                    if (custEntity != null && !custEntity.IsNullEntity)
                    {
                      checkpoint = "Customer Entity is not null";

                      // The charge uses the invoice total, not the remaining balance; a null total
                      // becomes 0.
                      decimal financeChargeAmt = entity.TotalAmt.GetValueOrDefault();

                      //use static method to create the AR Audit record (RT Surcharge to this Customer).
                      //  note: it will always be a Surcharge and will always impact customer's AR Balance
                      var arParams =
                        new ArAuditParams(globalPM.PersistenceManager, custEntity,
                                          LoggingService.Instance, globalPM.ExCoreInfo)
                        {
                          ChargeAmount = financeChargeAmt,
                          PaymentAmount = decimal.Zero,
                          InvGroupId = _invGroupId,
                          WorkstationId = _workstationId,
                          EmployeeId = _employeeId,
                          ArNonTransType = 2
                        };

                      checkpoint = "created ArAuditParams";

                      // The audit's ResultingBalance becomes the customer's new ARBalance; the
                      // Contains checks keep one queue entry per entity, so a customer with two
                      // finance-charge invoices in one batch is queued once, holding the balance
                      // set by the later audit.
                      var arAudit = ArAuditUtility.CreateArAuditRecord(arParams);

                      checkpoint = "created ArAudit";

                      //set customer ARBalance from presaved ArAudit
                      custEntity.ARBalance = arAudit.ResultingBalance;

                      //save changes in changelist
                      if (!entityList.Contains(arAudit))
                      {
                        entityList.Add(arAudit);
                      }

                      if (!entityList.Contains(custEntity))
                      {
                        entityList.Add(custEntity);
                      }

                      entity.RtProcessed = true;
                      if (!entityList.Contains(entity))
                      {
                        entityList.Add(entity);
                      }
                    }
                  }
                }
                else
                {
                  // Non-finance-charge invoices are marked processed without any AR change so they
                  // are not examined again.
                  entity.RtProcessed = true;
                  if (!entityList.Contains(entity))
                  {
                    entityList.Add(entity);
                  }
                }
              }
            }

            // One save covers everything queued; when the query returned no rows no save happens
            // and blnSaveResult stays false.
            blnSaveResult = SaveEntities(entityList, "Items", false);
          }
        }

        // Closed here on the normal path; the catch block closes it on failure.
        QBDConnection.Close_QBConnection();

        // Loaded invoices and customers are evicted from the cache once the save has been
        // attempted.
        GlobalPM.Instance.PersistenceManager.RemoveEntities(rtQBUnPaidItems);
        GlobalPM.Instance.PersistenceManager.RemoveEntities(rtCustomerList);
      }
      catch (Exception ex)
      {
        QBDConnection.Close_QBConnection();

        LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);

        LogWarning("GetQbUnpaidInvoices", $"GetQbUnPaidInvoices Exception Checkpoint: {checkpoint}", Settings.Default.LoggingLevel );
        
        result.Exception = ex;
      }

      // For example, 3 new invoices, 2 modified invoices and a successful save give "SaveResult:
      // True, New: 3, Updated: 2".
      result.ProcessInfo = $"SaveResult: {blnSaveResult}, New: {addCt}, Updated: {upCt}";

      return result;
    }
    

    #endregion //Unpaid Invoice methods


    #region BillPayments

    /// <summary>
    /// Queries bill payment checks modified in the range and only logs the outcome; exceptions are
    /// logged and not rethrown.
    /// </summary>
    public void GetQbBillPayments(DateTime startDate,
                                  DateTime endDate)
    {
      try
      {
        if (StartQbSession("GetBillPayments"))
        {
          retData.Clear();
          retData.Add("FromModifiedDate", HelpClass.ConvertDate_QBFormat(startDate.ToString()));
          retData.Add("ToModifiedDate", HelpClass.ConvertDate_QBFormat(endDate.ToString()));

          var retValue = QBDBillPaymentCheck.Run_Query(retData);
          // A null query result leaves retMessage as an empty collection rather than null.
          HelpClass.retMessage = retValue?.dicResult ?? new NameValueCollection();

          // Raw request and response text are logged at trace level only.
          LoggingService.Instance.LogTrace("GetQbBillPayments",
                                           $"Query BillPayments RAW REQUEST: {QBDBillPaymentCheck.QBRequest}",
                                           Settings.Default.LoggingLevel);
          LoggingService.Instance.LogTrace("GetQbBillPayments",
                                           $"Query BillPayments RAW RESPONSE: {QBDBillPaymentCheck.QBResponse}",
                                           Settings.Default.LoggingLevel);
          LoggingService.Instance.LogTrace("GetQbBillPayments",
                                           $"Query BillPayments Checkpoint: {retValue?.Checkpoint}",
                                           Settings.Default.LoggingLevel);

          // Logs 0 when the bill payment table or its rows are null.
          LoggingService.Instance.LogTrace("GetQbBillPayments",
                                           $"Query BillPayments Rows: {HelpClass.dtBillPay?.Rows?.Count ?? 0}",
                                           Settings.Default.LoggingLevel);
        }

        QBDConnection.Close_QBConnection();
      }
      catch (Exception ex)
      {
        QBDConnection.Close_QBConnection();

        LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
      }
    }

    /// <summary>
    /// Derives the push range: the start defaults to one month before today, and if the first
    /// payment from an unfiltered search has a ModifyDate, it becomes 14 days before that date; the
    /// end is always the current time.
    /// </summary>
    public void PushQbBillPaymentsStart(bool showMessages)
    {
      try
      {
        DateTime? modTime = null;
        DateTime StartDate = DateTime.Today.AddMonths(-1);

        using (viewQuickBooksReceivingPaymentService recpaymentsvc = new viewQuickBooksReceivingPaymentService())
        {
          viewQuickBooksReceivingPaymentSearchDTO criteria = new viewQuickBooksReceivingPaymentSearchDTO();
          var payments = recpaymentsvc.SearchBy(GlobalPM.Instance.PersistenceManager, criteria,
                                                       LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(),
                                                       Settings.Default.LoggingLevel);

          // Which payment is first depends on the order the search returns, because the criteria
          // set no filter.
          modTime = payments?.FirstOrDefault()?.ModifyDate;
        }

        if (modTime != null)
        {
          // For example, a ModifyDate on day D gives a start of D minus 14 days.
          StartDate = ((DateTime)modTime).AddDays(-14);
        }

        PushQbBillPaymentsStart(StartDate, DateTime.Now, showMessages);
      }
      catch (Exception ex)
      {
        QBDConnection.Close_QBConnection();

        LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
      }
    }
    /// <summary>
    /// Loads receiving payments whose PaymentTimeStamp falls in the range and pushes each to
    /// QuickBooks in one session; exceptions are logged and not rethrown.
    /// </summary>
    public void PushQbBillPaymentsStart(DateTime startDate, DateTime endDate, bool showMessages)
    {
      var globalPM = GlobalPM.Instance;
      try
      {
        // This strategy is passed only to the per-payment push methods: DataSourceThenCache when
        // connected, otherwise Normal. The payment search below always uses Normal.
        QueryStrategy queryStrategy = QueryStrategy.Normal;

        globalPM.CheckIsConnected();

        if (globalPM.IsConnected)
        {
          queryStrategy = QueryStrategy.DataSourceThenCache;
        }

        ReportProgress("Retrieving Bill Payment Data");

        List<viewQuickBooksReceivingPaymentViewModel> entities =
          new List<viewQuickBooksReceivingPaymentViewModel>();

        using (viewQuickBooksReceivingPaymentService viewQbBillPaymentService = new viewQuickBooksReceivingPaymentService())
        {
          viewQuickBooksReceivingPaymentSearchDTO criteria = new viewQuickBooksReceivingPaymentSearchDTO
          {
            PaymentTimeStamp_start = startDate,
            PaymentTimeStamp_end = endDate
          };

          var payments =
            viewQbBillPaymentService.SearchBy(globalPM.PersistenceManager, criteria, LoggingService.Instance,
                                              QueryStrategy.Normal, Settings.Default.LoggingLevel);

          foreach (viewQuickBooksReceivingPayment qbill in payments)
          {
            entities.Add(new viewQuickBooksReceivingPaymentViewModel(qbill));
          }
        }

        if (entities?.Count > 0)
        {
          // A session is opened only when at least one payment is found; with an empty range
          // neither open nor close happens on the normal path.
          if (StartQbSession("PushBillPayments"))
          {
            int counter = 0;
            foreach (var entity in entities)
            {
              counter++;
              ReportProgress($"Processing Bill Payment {counter}");

              // PaymentType 0 is pushed as a check and 1 as a credit; any other value is skipped
              // without logging.
              if (entity.PaymentType == 0)
              {
                PushQbBillPayment_Check(entity, queryStrategy, showMessages);
              }
              else if (entity.PaymentType == 1)
              {
                PushQbBillPayment_Credit(entity, queryStrategy, showMessages);
              }
            }
          }

          QBDConnection.Close_QBConnection();
        }
      }
      catch (Exception ex)
      {
        QBDConnection.Close_QBConnection();

        LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
      }
    }
    #endregion //BillPayments
  }
}
