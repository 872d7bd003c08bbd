/*
 * Reads recent accounts-receivable rows from three database views (sales, sales orders and voids)
 * into one view-model list, then pushes each row to QuickBooks Desktop as a payment, a payment
 * void, a credit memo or an invoice. It runs on the background worker, reporting progress for each
 * row and reopening the QuickBooks session once it has been open for more than 45 seconds. After
 * the push it saves the shared credential if the sync calls modified it, then deletes customer
 * master rows that have an empty customer id and a zero QuickBooks id. An exception closes the
 * QuickBooks connection, logs the error and saves an error-log entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Data;
using System.Diagnostics;
using IdeaBlade.Persistence;
using IdeaBlade.Persistence.Rdb;
using RT_QbDesktopLink.QBDesktopClasses;
using EntityServices.Services;
using EntityServices.ViewModels;
using EntityServices.DTO;
using RT2_5.Models;
using QBDCls;
using RT2_5.CoreUi;
using RT_QbDesktopLink.ViewModels;

namespace RT_QbDesktopLink
{
    public partial class MainForm : DevExpress.XtraEditors.XtraForm
    {
        #region Class Fields/Variables...
        /// <summary>
        /// Provides the last AR sync time, the create date and the company code. It is dereferenced
        /// without a null check in both the try block and the catch block, so it must be loaded
        /// before the sync runs.
        /// </summary>
        private QBD_Config qbCredential;
        private QBD_ConfigViewModel _configVM;
        #endregion

        #region BackgroundWorkers...
        /// <summary>
        /// ReportProgress is called once per AR row with 0 percent and a status text, so this
        /// worker needs WorkerReportsProgress enabled.
        /// </summary>
        private System.ComponentModel.BackgroundWorker bgwQbSync;
        #endregion

        /// <summary>
        /// The returned string is never reassigned, so callers always get an empty string, whether
        /// the sync succeeds, is skipped or fails.
        /// </summary>
        private string SyncPaymentsProcessStart()
        {
            string ret = string.Empty;
            PersistenceManager pm = GlobalPM.Instance.PersistenceManager;
            string logLevel = Properties.Settings.Default.LoggingLevel;
            long companyCode = GlobalPM.Instance.CompanyCode;
            try
            {
                //defaulting 11/1/2021 as the go-live date
                DateTime rtReleaseDate = new DateTime(2021, 11, 1);
                //the dateStart is just a failsafe, after the QB start date it will work!
                DateTime dateStart = (qbCredential.LastSyncArTime ?? (qbCredential.CreateDate > rtReleaseDate ? qbCredential.CreateDate : rtReleaseDate));
                // The end bound is one day ahead of now. The sync is skipped only when the start
                // time is later than that. For example, a last sync time three days in the future
                // makes doSync false, and neither the push nor the customer cleanup runs.
                DateTime dateEnd = DateTime.Now.AddDays(1);
                bool doSync = false;
                LogTrace("Sync AR", string.Format("QB AR Sync startDate: {0}, dateEnd: {1}", dateStart, dateEnd), Properties.Settings.Default.LoggingLevel);

                if (dateStart <= dateEnd)
                {
                    doSync = true;
                }

                if (doSync)
                {
                    // QuickBooks customers are retrieved before any AR rows are queried. The
                    // connection check is then repeated before each view query.
                    GlobalQB.Instance.RetrieveQBCustomers(false);
                    GlobalPM.Instance.CheckIsConnected();
                    LogTrace("Sync AR", "QB AR Sync Start", Properties.Settings.Default.LoggingLevel);
                    List<viewQuickBooksCustomerArViewModel> arViewModels = new List<viewQuickBooksCustomerArViewModel>();
                    using (viewQuickBooksCustomerArService arService = new viewQuickBooksCustomerArService())
                    {
                        GlobalPM.Instance.CheckIsConnected();
                        var arSearch = new viewQuickBooksCustomerArSearchDTO(0);
                        // Each of the three searches starts seven days before dateStart, so rows
                        // near the previous sync boundary are fetched again. For example, a last
                        // sync at noon on day 10 queries from noon on day 3.
                        arSearch.DateRangeStart = dateStart.AddDays(-7);
                        var arRows = arService.SearchBy(pm, arSearch, LoggingService.Instance, QueryStrategy.DataSourceThenCache, logLevel);
                        LogTrace("Sync AR", string.Format("QB AR On Sales Count: {0}", arRows.Count), Properties.Settings.Default.LoggingLevel);
                        foreach (var arRow in arRows)
                        {
                            arViewModels.Add(new viewQuickBooksCustomerArViewModel(arRow));
                        }
                        // The fetched entities are removed from the persistence manager once they
                        // are copied into view models. The next DataSourceThenCache query
                        // therefore does not also find these rows in the cache.
                        pm.RemoveEntities(arRows);
                    }
                    using (viewQuickBooksCustomerArSalesOrderService salesOrderService = new viewQuickBooksCustomerArSalesOrderService())
                    {
                        GlobalPM.Instance.CheckIsConnected();
                        var arSearch = new viewQuickBooksCustomerArSearchDTO(0);
                        arSearch.DateRangeStart = dateStart.AddDays(-7);
                        var salesOrderRows = salesOrderService.SearchBy(pm, arSearch, LoggingService.Instance, QueryStrategy.DataSourceThenCache, logLevel);
                        LogTrace("Sync AR", string.Format("QB AR On Sales Order Count: {0}", salesOrderRows.Count), Properties.Settings.Default.LoggingLevel);
                        foreach (var salesOrderRow in salesOrderRows)
                        {
                            arViewModels.Add(new viewQuickBooksCustomerArViewModel(salesOrderRow));
                        }
                        pm.RemoveEntities(salesOrderRows);
                    }
                    using (viewQuickBooksCustomerArVoidsService voidsService = new viewQuickBooksCustomerArVoidsService())
                    {
                        GlobalPM.Instance.CheckIsConnected();
                        var arSearch = new viewQuickBooksCustomerArVoidsSearchDTO(0);
                        arSearch.DateRangeStart = dateStart.AddDays(-7);
                        var voidRows = voidsService.SearchBy(pm, arSearch, LoggingService.Instance, QueryStrategy.DataSourceThenCache, logLevel);
                        LogTrace("Sync AR", string.Format("QB AR Voids Count: {0}", voidRows.Count), Properties.Settings.Default.LoggingLevel);
                        foreach (var voidRow in voidRows)
                        {
                            arViewModels.Add(new viewQuickBooksCustomerArViewModel(voidRow));
                        }
                        pm.RemoveEntities(voidRows);
                    }
                    LogTrace("Sync AR", string.Format("QB AR Sync Record Count: {0}", arViewModels.Count), Properties.Settings.Default.LoggingLevel);
                    // With no rows, no QuickBooks session is opened and the credential is not
                    // saved, but the customer cleanup below still runs.
                    if (arViewModels.Count > 0)
                    {
                        Stopwatch sw = new Stopwatch();
                        // If the session fails to start, the loop is skipped, but the connection
                        // is still closed at the end of this block.
                        if (GlobalQB.Instance.StartQbSession("SyncPaymentsProcessStart"))
                        {
                            sw.Restart();
                            int i = 0;
                            int c = arViewModels.Count;
                            foreach (var ar in arViewModels)
                            {
                                i++;
                                bgwQbSync.ReportProgress(0, $"Starting AR Sync {i} of {c}");
                                // The order of these tests decides the document type. Positive
                                // payments become a payment, negative payments become a payment
                                // void and negative charges become a credit memo. For the
                                // remaining rows, Return transactions become a credit memo and
                                // everything else becomes an invoice. For example, ArPayments 0
                                // and ArCharges -25 goes to SyncARCM, while ArPayments 0 and
                                // ArCharges 40 with type Sale goes to SyncARInvoice.
                                if (ar.ArPayments > 0.00M)
                                {
                                    // An exception from any sync call jumps to the catch block.
                                    // The remaining rows are left for a later run, and the
                                    // credential is not saved.
                                    GlobalQB.Instance.SyncPayment(ar, false,false,true);
                                }
                                else if (ar.ArPayments < 0.00M)
                                {
                                    GlobalQB.Instance.SyncPayment_Void(ar, false, false);
                                }
                                else if (ar.ArCharges < 0.00M)
                                {
                                    GlobalQB.Instance.SyncARCM(ar, false,false,true);
                                }
                                else
                                {
                                    if (ar.TransactionType.Equals("Return") || (ar.TransactionType.Equals("Exchange") && ar.ArCharges < 0.00M))
                                    {
                                        GlobalQB.Instance.SyncARCM(ar, false, false, true);
                                    }
                                    else
                                    {
                                        GlobalQB.Instance.SyncARInvoice(ar, false, false, true);
                                    }
                                }
                                // After more than 45 seconds, the connection is closed and a new
                                // session is started. Restarting the stopwatch makes the next
                                // 45-second window count from the reopen.
                                if (sw.Elapsed.TotalSeconds > 45)
                                {
                                    QBDCls.QBDConnection.Close_QBConnection();
                                    GlobalQB.Instance.StartQbSession("SyncPaymentsProcessStart Refresh");
                                    sw.Stop();
                                    sw.Restart();
                                }
                            }
                            // The credential is saved only when its row is Modified. That state
                            // comes from the Sync calls, which set the last AR sync time.
                            if (qbCredential.RowState == DataRowState.Modified)
                            {
                                GlobalPM.Instance.CheckIsConnected();                           
                                GlobalPM.Instance.SaveEntitesSafely(new EntityList<Entity> { qbCredential }, LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
                            }
                            LogTrace("Sync AR", "QB AR Sync Complete", Properties.Settings.Default.LoggingLevel);
                            sw.Stop();
                        }
                        // Closes the QuickBooks connection whether or not the session started.
                        QBDCls.QBDConnection.Close_QBConnection();
                    }
                    // The cleanup runs whenever the date check allowed a sync, including runs
                    // where no AR rows were found.
                    using (QB_CustomerMasterService customerService = new QB_CustomerMasterService())
                    {
                        RdbQuery invalidCustomerQuery = new RdbQuery(typeof(QB_CustomerMaster));
                        // The query matches customer master rows whose customer id is an empty
                        // string and whose QuickBooks id is 0.
                        invalidCustomerQuery.AddClause(QB_CustomerMasterDataRow.CustomerDIdEntityColumn, EntityQueryOp.EQ, "");
                        invalidCustomerQuery.AddClause(QB_CustomerMasterDataRow.QuickBookIdEntityColumn, EntityQueryOp.EQ, 0);
                        EntityList<QB_CustomerMaster> invalidCustomers = GlobalPM.Instance.PersistenceManager.GetEntities<QB_CustomerMaster>(invalidCustomerQuery, QueryStrategy.DataSourceThenCache);
                        if (invalidCustomers?.Count > 0)
                        {
                            // Entities are taken from the front of the list and removed from it
                            // before each delete, so the loop ends when the list is empty.
                            while (invalidCustomers.Count > 0)
                            {
                                var invalidCustomer = invalidCustomers[0];
                                invalidCustomers.RemoveAt(0);
                                PmUtilities.DeleteEntity(invalidCustomer, "Deleting Invalid QB Customer From DB", LoggingService.Instance, GlobalPM.Instance.ExCoreInfo);
                            }
                            // All deletes are committed in one save of up to 3 attempts, and only
                            // the Ok flag is logged.
                            var pmSaveResult = GlobalPM.Instance.SaveChanges(3);
                            LogTrace("Bad QB Customer Cleanup", $"Delete Bad Customers Save Result: {pmSaveResult?.Ok ?? false}", Properties.Settings.Default.LoggingLevel);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The QuickBooks connection is closed first, so an exception in the middle of the
                // loop does not leave the session open.
                QBDConnection.Close_QBConnection();
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                // Every descriptive field is filled with the same fixed label, so this entry
                // records only the exception message and the time of the failure.
                QB_ErrorLog errorLog = QB_ErrorLog.Create(GlobalPM.Instance.PersistenceManager, qbCredential.CompanyCode, LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
                errorLog.PkId = "Get AR";
                errorLog.Operation = "Get AR";
                errorLog.SetError("Exception: " + ex.Message);
                errorLog.Date = DateTime.Now;
                errorLog.StoreName = "Get AR";
                errorLog.CustomerName = "Get AR";
                errorLog.VendorName = string.Empty;
                errorLog.DocNumber = "Get AR";
                GlobalPM.Instance.SaveEntitesSafely(new EntityList<Entity> { errorLog }, LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
            }
            return ret;
        }
    }
}
