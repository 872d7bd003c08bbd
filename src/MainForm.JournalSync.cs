/*
 * Pulls per-store daily summaries and tender records for the window from the last sync point to
 * the end of yesterday. It merges them by store name and calendar day, then posts each merged row
 * to QuickBooks as a journal entry by calling SyncJournal inside one QuickBooks session. Each
 * store-day group of tenders yields seven totals: six named tender types plus a remainder bucket,
 * each carrying debit and credit accounts from _configVM. Groups with no matching summary become
 * new summary view models. Any exception closes the QuickBooks connection and is saved as a
 * QB_ErrorLog entity.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using EntityServices.DTO;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using QBDCls;
using RT2_5.Models;
using RT_QbDesktopLink.Properties;
using RT_QbDesktopLink.ViewModels;
using EntityServices.Services;

#endregion

namespace RT_QbDesktopLink
{
    public partial class MainForm : XtraForm
    {
        /// <summary>
        /// Builds one journal entry per store and day from the daily summary view and the tender
        /// view, then sends them all to QuickBooks in one session. It returns logString unchanged,
        /// so callers always get an empty string; failures are logged rather than thrown.
        /// </summary>
        public string StartProcessJournal()
        {
            string logString = string.Empty;

            PersistenceManager pm = GlobalPM.Instance.PersistenceManager;

            string loggingLevel = Settings.Default.LoggingLevel;

            long companyCode = GlobalPM.Instance.CompanyCode;

            // Everything below sits in this try, so a failure in any query or QuickBooks call ends
            // the run in the catch block. The next condition lets the sync go ahead only when all
            // five default account ids hold a value other than blank or "0". If any one is
            // missing, the whole method does nothing and logs nothing.
            try
            {
                //Check that default accounts are set before syncing invoices
                if (!(string.IsNullOrWhiteSpace(qbCredential.CogsAccountId) || qbCredential.CogsAccountId.Equals("0")
                    || string.IsNullOrWhiteSpace(qbCredential.InventoryAssetAccountId) || qbCredential.InventoryAssetAccountId.Equals("0")
                    || string.IsNullOrWhiteSpace(qbCredential.SubTotalAccountId) || qbCredential.SubTotalAccountId.Equals("0")
                    || string.IsNullOrWhiteSpace(qbCredential.TaxCollectedAccountId) || qbCredential.TaxCollectedAccountId.Equals("0")
                    || string.IsNullOrWhiteSpace(qbCredential.MerchandiseSalesAccountId) || qbCredential.MerchandiseSalesAccountId.Equals("0")))
                {
                    //Start journal sync from 11/01/2021
                    DateTime journalStartDate = new DateTime(2021, 11, 01);

                    //Sync from last sync time or 11/01/2021 or account create date
                    DateTime syncTime = qbCredential.LastSyncInvoiceTime ?? (qbCredential.CreateDate > journalStartDate ? qbCredential.CreateDate : journalStartDate);

                    //Sync to the end of the previous day
                    DateTime endDate = DateTime.Today.AddMilliseconds(-1);

                    bool startSync = false;

                    // syncTime is LastSyncInvoiceTime when it is set; otherwise it is the later of
                    // the account CreateDate and the fixed start date. endDate is one millisecond
                    // before today's midnight, so a run on any day covers up to 23:59:59.999 of
                    // the previous day.
                    LogTrace("SyncJournal", "QB LastSyncInvoiceTime: " + syncTime.ToString("G"), Settings.Default.LoggingLevel);

                    // Three checks must all pass: syncTime not after endDate, the local hour at 5
                    // or later, and syncTime not falling on today. Example: last sync yesterday
                    // 06:00 and now 07:30, so the sync runs; the same sync time at 04:00 skips
                    // until the next call after 5 o'clock.
                    if (((syncTime <= endDate && DateTime.Now.Hour >= 5) && syncTime.Date != DateTime.Today))
                    {
                        startSync = true;
                    }

                    if (startSync)
                    {
                        LogTrace("SyncJournal", "Beginning Sync of Invoices", Settings.Default.LoggingLevel);

                        // The connection is checked again before each service query below, because
                        // the queries run one after another against the data source.
                        GlobalPM.Instance.CheckIsConnected();

                        List<viewQuickBooksStoreDailySummaryViewModel> storeDailySummaryViewModels = new List<viewQuickBooksStoreDailySummaryViewModel>();

                        using (var storeDailySummaryService = new viewQuickBooksStoreDailySummaryService())
                        {
                            GlobalPM.Instance.CheckIsConnected();

                            viewQuickBooksStoreDailySummarySearchDTO viewQuickBooksStoreDailySummarySearchDTO = new viewQuickBooksStoreDailySummarySearchDTO(companyCode);

                            // Truncating the start to its date makes the query cover the whole
                            // first day, even when the last sync stopped partway through it.
                            viewQuickBooksStoreDailySummarySearchDTO.DateRangeStart = syncTime.Date;

                            viewQuickBooksStoreDailySummarySearchDTO.DateRangeEnd = endDate;

                            // DataSourceThenCache asks the data source first, so rows changed
                            // since an earlier run are read fresh.
                            EntityList<viewQuickBooksStoreDailySummary> viewQuickBooksStoreDailySummaries = storeDailySummaryService.SearchBy(pm, viewQuickBooksStoreDailySummarySearchDTO, LoggingService.Instance, QueryStrategy.DataSourceThenCache, Settings.Default.LoggingLevel);

                            foreach (viewQuickBooksStoreDailySummary storeDailySummary in viewQuickBooksStoreDailySummaries)
                            {
                                // Later steps read only the view models in this list, because the
                                // entity list itself is removed from the persistence manager right
                                // after this loop.
                                storeDailySummaryViewModels.Add(new viewQuickBooksStoreDailySummaryViewModel(storeDailySummary));
                            }

                            //Remove entities to prevent out of memory exceptions
                            pm.RemoveEntities(viewQuickBooksStoreDailySummaries);
                        }

                        using (var quickBooksTenderService = new viewQuickBooksTenderService())
                        {
                            GlobalPM.Instance.CheckIsConnected();
                            
                            viewQuickBooksTenderSearchDTO viewQuickBooksTenderSearchDTO = new viewQuickBooksTenderSearchDTO(companyCode);
                            
                            viewQuickBooksTenderSearchDTO.DateRangeStart = syncTime.Date;
                            
                            viewQuickBooksTenderSearchDTO.DateRangeEnd = endDate;

                            // Tender rows use the same date window as the summaries, so both sides
                            // describe the same set of store-days.
                            EntityList<viewQuickBooksTender> quickBooksTenders = quickBooksTenderService.SearchBy(pm, viewQuickBooksTenderSearchDTO, LoggingService.Instance, QueryStrategy.DataSourceThenCache, loggingLevel);

                            // Rows without a TenderTimeStamp are dropped. Each group is one store
                            // on one calendar day, keyed by the date part of the timestamp.
                            var tenderGroups =
                                    quickBooksTenders
                                    .Where(w => w.TenderTimeStamp.HasValue)
                                    .GroupBy(x => new {
                                        x.StoreName,
                                        TenderDate = x.TenderTimeStamp.Value.Date
                                    });

                            foreach (var tenderGroup in tenderGroups)
                            {
                                // Every row in a group shares the key, so Min and Max here simply
                                // read back the store name and day of the group.
                                string storeName = tenderGroup.Min(m => m.StoreName);

                                DateTime tenderDate = tenderGroup.Max(m => m.TenderTimeStamp.Value.Date);

                                // A null Amount counts as zero, both here and in each tender-type
                                // sum below.
                                decimal tendersCollected = tenderGroup.Sum(s => s.Amount.GetValueOrDefault());

                                // Named buckets match TenderType by exact, case-sensitive string
                                // equality. The credit card bucket sums two type strings, "CREDIT
                                // CARD" and "CREDIT/DEBIT".
                                TenderTotalsViewModel cashTotal = new TenderTotalsViewModel("CASH", tenderGroup.Where(w => w.TenderType.Equals("CASH")).Sum(s => s.Amount.GetValueOrDefault())) { CreditAccountId = _configVM.CashCreditAccountId, CreditAccountName = _configVM.CashCreditAccountName, DebitAccountId = _configVM.CashDebitAccountId, DebitAccountName = _configVM.CashDebitAccountName };
                                TenderTotalsViewModel creditTotal = new TenderTotalsViewModel("CREDIT CARD", tenderGroup.Where(w => w.TenderType.Equals("CREDIT CARD") || w.TenderType.Equals("CREDIT/DEBIT")).Sum(s => s.Amount.GetValueOrDefault())) { CreditAccountId = _configVM.EpsCreditAccountId, CreditAccountName = _configVM.EpsCreditAccountName, DebitAccountId = _configVM.EpsDebitAccountId, DebitAccountName = _configVM.EpsDebitAccountName };
                                TenderTotalsViewModel checkTotal = new TenderTotalsViewModel("CHECK", tenderGroup.Where(w => w.TenderType.Equals("CHECK")).Sum(s => s.Amount.GetValueOrDefault())) { CreditAccountId = _configVM.CheckCreditAccountId, CreditAccountName = _configVM.CheckCreditAccountName, DebitAccountId = _configVM.CheckDebitAccountId, DebitAccountName = _configVM.CheckDebitAccountName };
                                TenderTotalsViewModel storeCreditTotal = new TenderTotalsViewModel("STORE CREDIT", tenderGroup.Where(w => w.TenderType.Equals("STORE CREDIT")).Sum(s => s.Amount.GetValueOrDefault())) { CreditAccountId = _configVM.StoreCreditCreditAccountId, CreditAccountName = _configVM.StoreCreditCreditAccountName, DebitAccountId = _configVM.StoreCreditDebitAccountId, DebitAccountName = _configVM.StoreCreditDebitAccountName };
                                TenderTotalsViewModel giftCardTotal = new TenderTotalsViewModel("GIFT CARD", tenderGroup.Where(w => w.TenderType.Equals("GIFT CARD")).Sum(s => s.Amount.GetValueOrDefault())) { CreditAccountId = _configVM.GiftCardCreditAccountId, CreditAccountName = _configVM.GiftCardCreditAccountName, DebitAccountId = _configVM.GiftCardDebitAccountId, DebitAccountName = _configVM.GiftCardDebitAccountName };
                                TenderTotalsViewModel arChargeTotal = new TenderTotalsViewModel("AR CHARGE", tenderGroup.Where(w => w.TenderType.Equals("AR CHARGE")).Sum(s => s.Amount.GetValueOrDefault())) { CreditAccountId = _configVM.ArChargeCreditAccountId, CreditAccountName = _configVM.ArChargeCreditAccountName, DebitAccountId = _configVM.ArChargeDebitAccountId, DebitAccountName = _configVM.ArChargeDebitAccountName };
                                // The custom bucket holds whatever the named buckets did not
                                // claim. For example, with 500 collected, 200 cash and 250 credit,
                                // and the rest zero, the custom total is 50. Any tender type not
                                // spelled exactly as above ends up here.
                                decimal customTenderTotal = tendersCollected - cashTotal.Amount - creditTotal.Amount - checkTotal.Amount - storeCreditTotal.Amount - giftCardTotal.Amount - arChargeTotal.Amount;

                                TenderTotalsViewModel customTenderTotals = new TenderTotalsViewModel("Custom", customTenderTotal) { CreditAccountId = _configVM.CustomTenderCreditAccountId, CreditAccountName = _configVM.CustomTenderCreditAccountName, DebitAccountId = _configVM.CustomTenderDebitAccountId, DebitAccountName = _configVM.CustomTenderDebitAccountName };

                                // The list keeps this fixed order of seven entries and becomes the
                                // TendersBreakdown of the summary.
                                List<TenderTotalsViewModel> tenderTotals = new List<TenderTotalsViewModel>() { cashTotal, creditTotal, checkTotal, storeCreditTotal, giftCardTotal, arChargeTotal, customTenderTotals };

                                // The match needs the summary's EndDate to equal tenderDate, which
                                // is a midnight value. A summary whose EndDate carries a time of
                                // day does not match and gets a second, tender-only entry.
                                viewQuickBooksStoreDailySummaryViewModel viewQuickBooksStoreDailySummaryViewModel = storeDailySummaryViewModels.FirstOrDefault(f => f.StoreName.Equals(storeName) && f.EndDate.Equals(tenderDate));

                                if (viewQuickBooksStoreDailySummaryViewModel != null)
                                {
                                    // Only the tender fields are overwritten; the other figures on
                                    // the existing summary are left as they came from the summary
                                    // view.
                                    viewQuickBooksStoreDailySummaryViewModel.TendersCollected = tendersCollected;

                                    viewQuickBooksStoreDailySummaryViewModel.TendersBreakdown = tenderTotals;
                                }
                                else
                                {
                                    // The group always has at least one row, so FirstOrDefault
                                    // returns a row here. A null Id on that row becomes 0.
                                    long viewQuickBooksStoreDailySummaryViewModelId = tenderGroup.FirstOrDefault().Id.GetValueOrDefault();
                                    
                                    viewQuickBooksStoreDailySummaryViewModel = new viewQuickBooksStoreDailySummaryViewModel(viewQuickBooksStoreDailySummaryViewModelId, storeName, tenderDate, tendersCollected);

                                    viewQuickBooksStoreDailySummaryViewModel.CompanyCode = companyCode;
                                    
                                    // Max on strings picks the value that sorts last among the
                                    // group's rows, giving one TransactionType and one
                                    // WorkstationName per day.
                                    viewQuickBooksStoreDailySummaryViewModel.TransactionType = tenderGroup.Max(m => m.TransactionType);

                                    viewQuickBooksStoreDailySummaryViewModel.WorkstationName = tenderGroup.Max(m => m.WorkstationName);

                                    viewQuickBooksStoreDailySummaryViewModel.TendersBreakdown = tenderTotals;

                                    storeDailySummaryViewModels.Add(viewQuickBooksStoreDailySummaryViewModel);
                                }
                            }

                            //Remove entities to prevent out of memory exceptions
                            pm.RemoveEntities(quickBooksTenders);
                        }

                        // With nothing to send, no QuickBooks session is opened and the connection
                        // is not touched.
                        if (storeDailySummaryViewModels.Count > 0)
                        {
                            int entitySyncOrder = 0;

                            int totalEntitySyncCount = storeDailySummaryViewModels.Count;

                            LogTrace("SyncJournal", string.Format("Processing {0} Journal Entries", totalEntitySyncCount), Settings.Default.LoggingLevel);

                            // One session covers all entries, so every SyncJournal call below
                            // assumes the session is already open.
                            bool session = GlobalQB.Instance.StartQbSession("StartProcessJournal");

                            if (session)
                            {
                                LogTrace("SyncJournal", "Start QB Session Success", Settings.Default.LoggingLevel);

                                foreach (viewQuickBooksStoreDailySummaryViewModel viewModel in storeDailySummaryViewModels)
                                {
                                    entitySyncOrder++;

                                    // The percentage is always 0; progress is reported only
                                    // through the message text.
                                    bgwQbSync.ReportProgress(0, string.Format("Starting Journal Sync {0} of {1}", entitySyncOrder, totalEntitySyncCount));

                                    // Entries are sent one at a time in list order: first the
                                    // summaries from the summary view, then the tender-only
                                    // entries added above.
                                    SyncJournal(viewModel);
                                }
                            }
                            else
                            {
                                LogTrace("SyncJournal", "Start QB Session Failed", Settings.Default.LoggingLevel);
                            }

                            // The connection is closed whether the session started or not.
                            QBDConnection.Close_QBConnection();

                            LogTrace("SyncJournal", "QB Connection Closed For Journal Entries", Settings.Default.LoggingLevel);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception may have been thrown in the middle of a session, so the connection
                // is closed before the error is recorded.
                QBDConnection.Close_QBConnection();

                HelpClass.WriteErrorLogs("form:QBDesktopConfig; Function :StartProcessJournal. Message:" + ex.Message);

                // The error log is created in the same persistence manager, under the company code
                // taken from qbCredential.
                QB_ErrorLog errorLog = QB_ErrorLog.Create(pm, qbCredential.CompanyCode, LoggingService.Instance, loggingLevel);

                // These fixed labels mark the record as coming from this journal run as a whole,
                // not from any single document.
                errorLog.PkId = "StoreSummary";

                errorLog.Operation = "StoreSummary";

                errorLog.SetError("Exception: " + ex.Message);

                errorLog.Date = DateTime.Now;

                errorLog.StoreName = "StoreSummary";

                errorLog.CustomerName = string.Empty;

                errorLog.VendorName = string.Empty;

                errorLog.DocNumber = "Store Summary";

                EntityList<Entity> errorLogs = new EntityList<Entity>();

                errorLogs.Add(errorLog);

                // The single log entity is wrapped in a list because SaveEntitesSafely takes an
                // entity list.
                GlobalPM.Instance.SaveEntitesSafely(errorLogs, LoggingService.Instance, Settings.Default.LoggingLevel);
            }
           
            return logString;
        }
    }
}
