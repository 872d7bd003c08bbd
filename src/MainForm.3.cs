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
using DevExpress.XtraEditors;
using RT_QbDesktopLink.QBDesktopClasses;
using EntityServices.Services;
using EntityServices.ViewModels;
using EntityServices.Repositories;
using EntityServices.Utilities;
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
        private QBD_Config qbCredential;
        private QBD_ConfigViewModel _configVM;
        #endregion

        #region BackgroundWorkers...
        private System.ComponentModel.BackgroundWorker bgwQbSync;
        #endregion

        #region AccountInfoJournal...
        //adding the store comment for journals to attribute QB sync errors
        private QbCheckResult AccountInfoJournal(viewQuickBooksStoreDailySummaryViewModel dr, ref StringBuilder ItemInfos)
        {
            // Builds the journal lines for one store's daily summary by appending to ItemInfos.
            // Each line is "Side=Account=Store=Amount", and lines are joined with "^". Nothing is
            // appended for an account whose configured name is blank. IsMatch is set only when
            // every section ran without throwing. On an exception, the lines appended so far stay
            // in ItemInfos.
            QbCheckResult t = new QbCheckResult();
            try
            {
                // Amounts are always written unsigned, with no thousands separator. Only the
                // Debit/Credit word carries the sign. For example, a COGS of -1234.5 becomes
                // "Credit=...=1234.50".
                string credit = "Credit";
                string debit = "Debit";
                #region ...Do COGS...
                if (!string.IsNullOrWhiteSpace(_configVM.CogsAccountName))
                {
                    // A null cost counts as zero and posts as a Debit of 0.00. Tax is the only
                    // section that skips a zero amount.
                    decimal cogsAmt = Math.Abs((dr.CostOfGoodsSold == null ? 0 : dr.CostOfGoodsSold.Value));
                    string cogsDebitCredit = ((dr.CostOfGoodsSold == null ? 0 : dr.CostOfGoodsSold.Value) < 0 ? credit : debit);
                    // The "^" separator goes only between lines, so the first appended line has no
                    // leading "^".
                    if (ItemInfos.ToString() == "")
                        ItemInfos.Append(cogsDebitCredit + "=" + _configVM.CogsAccountName + "=" + dr.StoreName + "=" + cogsAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                    else
                        ItemInfos.Append("^" + cogsDebitCredit + "=" + _configVM.CogsAccountName + "=" + dr.StoreName + "=" + cogsAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                }
                #endregion
                #region ...Do Inventory Asset...
                if (!string.IsNullOrWhiteSpace(_configVM.InventoryAssetAccountName))
                {
                    // Posts the same cost as COGS on the opposite side, so these two lines always
                    // balance each other. A positive 50.00 gives Debit COGS and Credit Inventory
                    // Asset.
                    decimal assetRetailAmt = Math.Abs((dr.CostOfGoodsSold == null ? 0 : dr.CostOfGoodsSold.Value));
                    string assetRetailDebitCredit = ((dr.CostOfGoodsSold == null ? 0 : dr.CostOfGoodsSold.Value) < 0 ? debit : credit);
                    if (ItemInfos.ToString() == "")
                        ItemInfos.Append(assetRetailDebitCredit + "=" + _configVM.InventoryAssetAccountName + "=" + dr.StoreName + "=" + assetRetailAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                    else
                        ItemInfos.Append("^" + assetRetailDebitCredit + "=" + _configVM.InventoryAssetAccountName + "=" + dr.StoreName + "=" + assetRetailAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                }
                #endregion
                #region ...Do Merchandise Subtotal...
                if (!string.IsNullOrWhiteSpace(_configVM.SubTotalAccountName))
                {
                    decimal subTotalAmt = Math.Abs((dr.TransactionSubTotal == null ? 0 : dr.TransactionSubTotal.Value));
                    // A positive subtotal is a Credit, which is the reverse of COGS. A negative
                    // subtotal, such as a returns-heavy day, flips it to a Debit.
                    string subTotalDebitCredit = ((dr.TransactionSubTotal == null ? 0 : dr.TransactionSubTotal.Value) < 0 ? debit : credit);
                    if (ItemInfos.ToString() == "")
                        ItemInfos.Append(subTotalDebitCredit + "=" + _configVM.SubTotalAccountName + "=" + dr.StoreName + "=" + subTotalAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                    else
                        ItemInfos.Append("^" + subTotalDebitCredit + "=" + _configVM.SubTotalAccountName + "=" + dr.StoreName + "=" + subTotalAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                }
                #endregion
                #region ...Do Sales Tax...
                // Tax is computed before the account check because the zero test needs it. A zero
                // or null tax adds no line at all.
                decimal taxAmt = Math.Abs((dr.Tax == null ? 0 : dr.Tax.Value));
                if (!string.IsNullOrWhiteSpace(_configVM.TaxCollectedAccountName) && (taxAmt > 0.00M))
                {
                    string taxDebitCredit = ((dr.Tax == null ? 0 : dr.Tax.Value) < 0 ? debit : credit);
                    if (ItemInfos.ToString() == "")
                        ItemInfos.Append(taxDebitCredit + "=" + _configVM.TaxCollectedAccountName + "=" + dr.StoreName + "=" + taxAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                    else
                        ItemInfos.Append("^" + taxDebitCredit + "=" + _configVM.TaxCollectedAccountName + "=" + dr.StoreName + "=" + taxAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                }
                #endregion
                #region ...Do Merchandise Sales Assets...
                if (!string.IsNullOrWhiteSpace(_configVM.MerchandiseSalesAccountName))
                {
                    // The debit side is subtotal plus tax, taken with their signs before the
                    // absolute value. For example, a subtotal of 100.00 and tax of 8.25 give Debit
                    // 108.25. This balances the separate subtotal and tax credits.
                    decimal merchandiseSalesAmt = Math.Abs((((dr.TransactionSubTotal == null ? 0 : dr.TransactionSubTotal.Value) + (dr.Tax == null ? 0 : dr.Tax.Value))));
                    string merchandiseSalesDebitCredit = ((((dr.TransactionSubTotal == null ? 0 : dr.TransactionSubTotal.Value) + (dr.Tax == null ? 0 : dr.Tax.Value))) < 0 ? credit : debit);
                    if (ItemInfos.ToString() == "")
                        ItemInfos.Append(merchandiseSalesDebitCredit + "=" + _configVM.MerchandiseSalesAccountName + "=" + dr.StoreName + "=" + merchandiseSalesAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                    else
                        ItemInfos.Append("^" + merchandiseSalesDebitCredit + "=" + _configVM.MerchandiseSalesAccountName + "=" + dr.StoreName + "=" + merchandiseSalesAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                }
                #endregion
                #region ...Do Accounts Receivable...
                // The test uses the tender account Ids, but the lines use the account Names. A
                // tender pair with Ids set and Names blank still writes lines with an empty
                // account field.
                if (!string.IsNullOrWhiteSpace(_configVM.TendersAccountId) && !string.IsNullOrWhiteSpace(_configVM.TendersCounterAccountId))
                {
                    // This leg and the counter leg below use the same unsigned amount on opposite
                    // sides, so the pair always nets to zero.
                    decimal arAmt = Math.Abs(dr.TendersCollected);
                    string reverseDebitCredit = (dr.TendersCollected < 0 ? credit : debit);
                    if (ItemInfos.ToString() == "")
                        ItemInfos.Append(reverseDebitCredit + "=" + _configVM.TendersAccountName + "=" + dr.StoreName + "=" + arAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                    else
                        ItemInfos.Append("^" + reverseDebitCredit + "=" + _configVM.TendersAccountName + "=" + dr.StoreName + "=" + arAmt.ToString("N2").Replace(",", "").Replace("-", ""));

                    decimal toAmt = Math.Abs(dr.TendersCollected);
                    string toDebitCredit = (dr.TendersCollected < 0 ? debit : credit);
                    if (ItemInfos.ToString() == "")
                        ItemInfos.Append(toDebitCredit + "=" + _configVM.TendersCounterAccountName + "=" + dr.StoreName + "=" + toAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                    else
                        ItemInfos.Append("^" + toDebitCredit + "=" + _configVM.TendersCounterAccountName + "=" + dr.StoreName + "=" + toAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                    LogTrace("Store Summary", "Tender Summary Added To Sync", Properties.Settings.Default.LoggingLevel);
                }
                else if (!string.IsNullOrWhiteSpace(_configVM.CashCreditAccountId) && !string.IsNullOrWhiteSpace(_configVM.CashDebitAccountId))
                {
                    // Credit and debit totals are summed only over entries that have the matching
                    // account name. If those totals differ, the whole breakdown is skipped and
                    // only a trace is logged. The journal still reports IsMatch.
                    decimal sumTenderCredit = dr.TendersBreakdown.Where(w => !string.IsNullOrWhiteSpace(w.CreditAccountName)).Sum(s => s.Amount);
                    decimal sumTenderDebit = dr.TendersBreakdown.Where(w => !string.IsNullOrWhiteSpace(w.DebitAccountName)).Sum(s => s.Amount);
                    if (sumTenderCredit == sumTenderDebit)
                    {
                        // Entries are grouped by account name so that each account gets one summed
                        // line. A group that nets to zero still writes a 0.00 line.
                        var groupedCredits = dr.TendersBreakdown.Where(w => !string.IsNullOrWhiteSpace(w.CreditAccountName)).GroupBy(g => g.CreditAccountName).ToDictionary(x => x.Key, y => y.Sum(s => s.Amount));
                        foreach (var ac in groupedCredits)
                        {
                            decimal creditAmt = Math.Abs(ac.Value);
                            // In the credit loop, a negative sum flips to Debit. In the debit
                            // loop, only a strictly positive sum is a Debit, so a sum of zero is
                            // written as Credit.
                            string creditDebitCredit = (ac.Value < 0 ? debit : credit);
                            if (ItemInfos.ToString() == "")
                                ItemInfos.Append(creditDebitCredit + "=" + ac.Key + "=" + dr.StoreName + "=" + creditAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                            else
                                ItemInfos.Append("^" + creditDebitCredit + "=" + ac.Key + "=" + dr.StoreName + "=" + creditAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                            LogTrace("Store Summary", "Credit for " + ac.Key + " Added To Sync", Properties.Settings.Default.LoggingLevel);
                        }

                        var groupedDebits = dr.TendersBreakdown.Where(w => !string.IsNullOrWhiteSpace(w.DebitAccountName)).GroupBy(g => g.DebitAccountName).ToDictionary(x => x.Key, y => y.Sum(s => s.Amount));
                        foreach (var ad in groupedDebits)
                        {
                            decimal debitAmt = Math.Abs(ad.Value);
                            string debitDebitCredit = (ad.Value > 0 ? debit : credit);
                            if (ItemInfos.ToString() == "")
                                ItemInfos.Append(debitDebitCredit + "=" + ad.Key + "=" + dr.StoreName + "=" + debitAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                            else
                                ItemInfos.Append("^" + debitDebitCredit + "=" + ad.Key + "=" + dr.StoreName + "=" + debitAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                            LogTrace("Store Summary", "Debit for " + ad.Key + " Added To Sync", Properties.Settings.Default.LoggingLevel);
                        }
                    }
                    else
                    {
                        LogTrace("Store Summary", string.Format("Cannot add Tender Breakdown, Credits {0} do not match Debits {1}", sumTenderCredit, sumTenderDebit), Properties.Settings.Default.LoggingLevel);
                    }

                }

                #endregion
                // This is reached even when the tender breakdown was skipped, so IsMatch does not
                // prove the journal balances.
                t.IsMatch = true;
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, Properties.Settings.Default.LoggingLevel);
                // The exception text is added to both the running log and the error message, so
                // the caller can report which store failed.
                t.LogString = t.LogString + Environment.NewLine + "AccountInfoJournal Exception: " + ex.Message;
                t.ErrorMsg = "AccountInfoJournal Exception: " + ex.Message;
            }
            return t;
        }
        #endregion

        /// <summary>
        /// Pushes customer AR activity (payments, voids, invoices and credit memos) from the last
        /// sync point to accounting. It then deletes customer master rows that have no link on
        /// either side. It always returns an empty string. Failures are recorded as a "Get AR"
        /// error log row, not thrown.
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
                // The end date is tomorrow, so dateStart <= dateEnd holds unless the last sync
                // time is later than tomorrow.
                DateTime dateEnd = DateTime.Now.AddDays(1);
                bool doSync = false;
                LogTrace("Sync AR", string.Format("QB AR Sync startDate: {0}, dateEnd: {1}", dateStart, dateEnd), Properties.Settings.Default.LoggingLevel);

                if (dateStart <= dateEnd)
                {
                    doSync = true;
                }

                if (doSync)
                {
                    // The accounting customer list is refreshed before any AR document is sent.
                    GlobalQB.Instance.RetrieveQBCustomers(false);
                    GlobalPM.Instance.CheckIsConnected();
                    LogTrace("Sync AR", "QB AR Sync Start", Properties.Settings.Default.LoggingLevel);
                    List<viewQuickBooksCustomerArViewModel> viewQuickBooksCustomerAr = new List<viewQuickBooksCustomerArViewModel>();
                    using (viewQuickBooksCustomerArService vqbs = new viewQuickBooksCustomerArService())
                    {
                        GlobalPM.Instance.CheckIsConnected();
                        var barSearchParams = new viewQuickBooksCustomerArSearchDTO(0);
                        // Each query reaches back 7 days before the start, so recent activity is
                        // re-read on every run. Avoiding duplicates depends on the Sync calls.
                        barSearchParams.DateRangeStart = dateStart.AddDays(-7);
                        var barResults = vqbs.SearchBy(pm, barSearchParams, LoggingService.Instance, QueryStrategy.DataSourceThenCache, logLevel);
                        LogTrace("Sync AR", string.Format("QB AR On Sales Count: {0}", barResults.Count), Properties.Settings.Default.LoggingLevel);
                        foreach (var bar in barResults)
                        {
                            viewQuickBooksCustomerAr.Add(new viewQuickBooksCustomerArViewModel(bar));
                        }
                        // The fetched view rows are removed from the persistence manager's cache
                        // after being copied into view models, so repeated runs do not collect
                        // them.
                        pm.RemoveEntities(barResults);
                    }
                    using (viewQuickBooksCustomerArSalesOrderService barso = new viewQuickBooksCustomerArSalesOrderService())
                    {
                        GlobalPM.Instance.CheckIsConnected();
                        var barSearchParams = new viewQuickBooksCustomerArSearchDTO(0);
                        barSearchParams.DateRangeStart = dateStart.AddDays(-7);
                        var barsoResults = barso.SearchBy(pm, barSearchParams, LoggingService.Instance, QueryStrategy.DataSourceThenCache, logLevel);
                        LogTrace("Sync AR", string.Format("QB AR On Sales Order Count: {0}", barsoResults.Count), Properties.Settings.Default.LoggingLevel);
                        foreach (var barso_result in barsoResults)
                        {
                            viewQuickBooksCustomerAr.Add(new viewQuickBooksCustomerArViewModel(barso_result));
                        }
                        pm.RemoveEntities(barsoResults);
                    }
                    using (viewQuickBooksCustomerArVoidsService barv = new viewQuickBooksCustomerArVoidsService())
                    {
                        GlobalPM.Instance.CheckIsConnected();
                        var barSearchParams = new viewQuickBooksCustomerArVoidsSearchDTO(0);
                        barSearchParams.DateRangeStart = dateStart.AddDays(-7);
                        var barvResults = barv.SearchBy(pm, barSearchParams, LoggingService.Instance, QueryStrategy.DataSourceThenCache, logLevel);
                        LogTrace("Sync AR", string.Format("QB AR Voids Count: {0}", barvResults.Count), Properties.Settings.Default.LoggingLevel);
                        foreach (var barv_result in barvResults)
                        {
                            viewQuickBooksCustomerAr.Add(new viewQuickBooksCustomerArViewModel(barv_result));
                        }
                        pm.RemoveEntities(barvResults);
                    }
                    LogTrace("Sync AR", string.Format("QB AR Sync Record Count: {0}", viewQuickBooksCustomerAr.Count), Properties.Settings.Default.LoggingLevel);
                    if (viewQuickBooksCustomerAr.Count > 0)
                    {
                        Stopwatch sw = new Stopwatch();
                        // When the session fails to open, nothing is synced and the credential is
                        // not saved. The connection is still closed below.
                        if (GlobalQB.Instance.StartQbSession("SyncPaymentsProcessStart"))
                        {
                            sw.Restart();
                            int i = 0;
                            int c = viewQuickBooksCustomerAr.Count;
                            foreach (var ar in viewQuickBooksCustomerAr)
                            {
                                i++;
                                bgwQbSync.ReportProgress(0, $"Starting AR Sync {i} of {c}");
                                // Rows are routed by the first rule that matches. A positive
                                // payment is a payment. A negative payment is a void. Negative
                                // charges are a credit memo. Otherwise, a Return, or an Exchange
                                // with negative charges, becomes a credit memo, and everything
                                // else becomes an invoice. That Exchange test can never be true
                                // here, because negative charges were caught by the branch above.
                                if (ar.ArPayments > 0.00M)
                                {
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
                                    // TransactionType is dereferenced directly, so a null type
                                    // throws and ends the whole batch through the outer catch.
                                    if (ar.TransactionType.Equals("Return") || (ar.TransactionType.Equals("Exchange") && ar.ArCharges < 0.00M))
                                    {
                                        GlobalQB.Instance.SyncARCM(ar, false, false, true);
                                    }
                                    else
                                    {
                                        GlobalQB.Instance.SyncARInvoice(ar, false, false, true);
                                    }
                                }
                                // After 45 seconds the accounting connection is closed and
                                // reopened, and the timer restarts. This check runs only between
                                // rows, so a long single row is not cut short.
                                if (sw.Elapsed.TotalSeconds > 45)
                                {
                                    QBDCls.QBDConnection.Close_QBConnection();
                                    GlobalQB.Instance.StartQbSession("SyncPaymentsProcessStart Refresh");
                                    sw.Stop();
                                    sw.Restart();
                                }
                            }
                            // The credential is saved only when its row is Modified. That state
                            // comes from the Sync calls, which is presumably where the last AR
                            // sync time is set.
                            if (qbCredential.RowState == DataRowState.Modified)
                            {
                                GlobalPM.Instance.CheckIsConnected();                           
                                GlobalPM.Instance.SaveEntitesSafely(new EntityList<Entity> { qbCredential }, LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
                            }
                            LogTrace("Sync AR", "QB AR Sync Complete", Properties.Settings.Default.LoggingLevel);
                            sw.Stop();
                        }
                        QBDCls.QBDConnection.Close_QBConnection();
                    }
                    using (QB_CustomerMasterService totalsService = new QB_CustomerMasterService())
                    {
                        // This selects customer master rows with an empty customer Id and a
                        // QuickBook Id of 0. It runs whenever a sync was attempted, even when
                        // there were no AR rows.
                        RdbQuery ttlsQry = new RdbQuery(typeof(QB_CustomerMaster));
                        ttlsQry.AddClause(QB_CustomerMasterDataRow.CustomerDIdEntityColumn, EntityQueryOp.EQ, "");
                        ttlsQry.AddClause(QB_CustomerMasterDataRow.QuickBookIdEntityColumn, EntityQueryOp.EQ, 0);
                        EntityList<QB_CustomerMaster> ttls = GlobalPM.Instance.PersistenceManager.GetEntities<QB_CustomerMaster>(ttlsQry, QueryStrategy.DataSourceThenCache);
                        if (ttls?.Count > 0)
                        {
                            // Rows are taken off the list before each delete, so the loop always
                            // shrinks the list and ends even if a delete fails.
                            while (ttls.Count > 0)
                            {
                                var ttl = ttls[0];
                                ttls.RemoveAt(0);
                                PmUtilities.DeleteEntity(ttl, "Deleting Invalid QB Customer From DB", LoggingService.Instance, GlobalPM.Instance.ExCoreInfo);
                            }
                            // All deletes are committed in one save. The argument 3 is passed
                            // through unchanged, and only the Ok flag is logged.
                            var pmSaveResult = GlobalPM.Instance.SaveChanges(3);
                            LogTrace("Bad QB Customer Cleanup", $"Delete Bad Customers Save Result: {pmSaveResult?.Ok ?? false}", Properties.Settings.Default.LoggingLevel);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The accounting connection is closed first, so a failure never leaves the session
                // open before the error row is written.
                QBDConnection.Close_QBConnection();
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                QB_ErrorLog newEL = QB_ErrorLog.Create(GlobalPM.Instance.PersistenceManager, qbCredential.CompanyCode, LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
                newEL.PkId = "Get AR";
                newEL.Operation = "Get AR";
                newEL.SetError("Exception: " + ex.Message);
                newEL.Date = DateTime.Now;
                newEL.StoreName = "Get AR";
                newEL.CustomerName = "Get AR";
                newEL.VendorName = string.Empty;
                newEL.DocNumber = "Get AR";
                GlobalPM.Instance.SaveEntitesSafely(new EntityList<Entity> { newEL }, LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
            }
            return ret;
        }
    }
}
