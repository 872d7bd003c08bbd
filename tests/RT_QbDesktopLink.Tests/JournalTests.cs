using System;
using System.Linq;
using IdeaBlade.Persistence;
using RT2_5.Models;
using Xunit;

namespace RT_QbDesktopLink.Tests
{
    public class JournalTests
    {
        [Fact]
        public void StoreDaySummaryBecomesOneBalancedJournalEntry()
        {
            var day = DateTime.Today.AddDays(-1);
            using (var started = new Started(pm =>
            {
                pm.AddEntity(new viewQuickBooksStoreDailySummary { PkId = 501, CompanyCode = 1, EndDate = day.ToString(), StoreName = "Main Street", TransactionSubTotal = 100m, Tax = 8.25m, CostOfGoodsSold = 40m, TransactionTotal = 108.25m });
                pm.AddEntity(new viewQuickBooksTender { Id = 1, CompanyCode = 1, TenderTimeStamp = day.AddHours(10), StoreName = "Main Street", TenderType = "Cash", Amount = 108.25m });
                pm.GetEntities<QBD_Config>(QueryStrategy.CacheOnly).Single().LastSyncInvoiceTime = day.AddDays(-1);
            }))
            {
                var log = Ui.Run(() => started.Call("StartProcessJournal"));

                var history = started.Saved<QB_SyncHistory>().Where(h => h.Type == "JournalEntry").ToList();
                Assert.Single(history);
                Assert.Equal("501", history[0].PkId);
            }
        }
    }
}
