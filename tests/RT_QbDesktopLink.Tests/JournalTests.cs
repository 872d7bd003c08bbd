using System;
using System.Data;
using System.Linq;
using IdeaBlade.Persistence;
using RT2_5.Models;
using Xunit;

namespace RT_QbDesktopLink.Tests
{
    /// <summary>
    /// The journal step of the timer (StartProcessJournal): each store and day becomes one journal
    /// entry. The program sends journals only from 5 AM on, so each test asserts the rule for the
    /// hour it runs at: nothing sent before 5, the entries from 5 on.
    /// </summary>
    public class JournalTests
    {
        private static readonly DateTime Day = DateTime.Today.AddDays(-1);

        [Fact]
        public void StoreDaySummaryBecomesOneBalancedJournalEntry()
        {
            bool open = DateTime.Now.Hour >= 5;
            using (var started = new Started(pm =>
            {
                pm.AddEntity(Summary(501, Day, subTotal: 100m, tax: 8.25m, cogs: 40m));
                pm.AddEntity(Tender(1, Day.AddHours(10), "CASH", 108.25m));
                pm.GetEntities<QBD_Config>(QueryStrategy.CacheOnly).Single().LastSyncInvoiceTime = Day.AddDays(-1);
            }))
            {
                // A required account unmapped: nothing is sent at any hour.
                started.Config.CogsAccountId = "0";
                started.Call("StartProcessJournal");
                Assert.Empty(Entries(started));

                started.Config.CogsAccountId = "80000004-1001";
                started.Call("StartProcessJournal");
                started.Call("StartProcessJournal");

                var history = started.Saved<QB_SyncHistory>().Where(h => h.Type == "JournalEntry").ToList();
                if (!open)
                {
                    Assert.Empty(Entries(started));
                    Assert.Empty(history);
                    Assert.Equal(Day.AddDays(-1), started.Saved<QBD_Config>().Single().LastSyncInvoiceTime);
                    return;
                }

                var entry = Entries(started).Single();
                Assert.Equal(Day.ToString("yyyy-MM-dd"), entry["TxnDate"]);
                Assert.Equal("Store Summary Main Street", entry["Memo"]);
                Assert.Equal(new[]
                {
                    "Debit Cost of Goods Sold 40.00", "Credit Inventory Asset 40.00",
                    "Credit Merchandise Sales 100.00", "Credit Sales Tax Payable 8.25", "Debit Store Sales Clearing 108.25",
                    "Debit Undeposited Funds 108.25", "Credit Store Sales Clearing 108.25",
                }, Lines(started, entry));
                Assert.Equal("501", history.Single().PkId);
                Assert.Equal(entry["TxnID"], history.Single().TxnID);
                Assert.Equal(Day, started.Saved<QBD_Config>().Single().LastSyncInvoiceTime);
            }
        }

        /// <summary>
        /// Tenders broken down by type: each line takes its side from the sign of its amount and is
        /// written unsigned, a zero tax adds no line, and a breakdown whose credits and debits differ
        /// is left out while the entry is still sent. The resume point is the latest day sent.
        /// </summary>
        [Fact]
        public void LinesTakeTheirSidesFromTheSignsAndAnUnbalancedBreakdownIsLeftOut()
        {
            bool open = DateTime.Now.Hour >= 5;
            using (var started = new Started(pm =>
            {
                // A day of returns: every amount negative.
                pm.AddEntity(Summary(601, Day, subTotal: -50m, tax: -4.13m, cogs: -20m));
                pm.AddEntity(Tender(11, Day.AddHours(9), "CASH", -54.13m));
                // The day before: a gift card, whose debit account is not mapped.
                pm.AddEntity(Summary(602, Day.AddDays(-1), subTotal: 10m, tax: 0m, cogs: 4m));
                pm.AddEntity(Tender(12, Day.AddDays(-1).AddHours(9), "GIFT CARD", 10m));
                var config = pm.GetEntities<QBD_Config>(QueryStrategy.CacheOnly).Single();
                config.LastSyncInvoiceTime = Day.AddDays(-2);
                config.TendersAccountId = config.TendersCounterAccountId = null;
                config.CashCreditAccountId = config.GiftCardCreditAccountId = "80000008-1001";
                config.CashDebitAccountId = "80000003-1001";
            }))
            {
                started.Call("StartProcessJournal");

                if (!open)
                {
                    Assert.Empty(Entries(started));
                    return;
                }

                var entries = Entries(started);
                Assert.Equal(new[]
                {
                    "Credit Cost of Goods Sold 20.00", "Debit Inventory Asset 20.00",
                    "Debit Merchandise Sales 50.00", "Debit Sales Tax Payable 4.13", "Credit Store Sales Clearing 54.13",
                    "Debit Store Sales Clearing 54.13", "Credit Undeposited Funds 54.13",
                }, Lines(started, entries.Single(e => (string)e["TxnDate"] == Day.ToString("yyyy-MM-dd"))));
                Assert.Equal(new[]
                {
                    "Debit Cost of Goods Sold 4.00", "Credit Inventory Asset 4.00",
                    "Credit Merchandise Sales 10.00", "Debit Store Sales Clearing 10.00",
                }, Lines(started, entries.Single(e => (string)e["TxnDate"] == Day.AddDays(-1).ToString("yyyy-MM-dd"))));
                Assert.Equal(Day, started.Saved<QBD_Config>().Single().LastSyncInvoiceTime);
            }
        }

        private static viewQuickBooksStoreDailySummary Summary(long id, DateTime day, decimal subTotal, decimal tax, decimal cogs) =>
            new viewQuickBooksStoreDailySummary { PkId = id, CompanyCode = 1, EndDate = day.ToString(), StoreName = "Main Street", TransactionSubTotal = subTotal, Tax = tax, CostOfGoodsSold = cogs, TransactionTotal = subTotal + tax };

        private static viewQuickBooksTender Tender(long id, DateTime when, string type, decimal amount) =>
            new viewQuickBooksTender { Id = id, CompanyCode = 1, TenderTimeStamp = when, StoreName = "Main Street", TenderType = type, Amount = amount };

        private static DataSet Company(Started started)
        {
            var company = new DataSet();
            company.ReadXml(started.CompanyFile);
            return company;
        }

        private static DataRow[] Entries(Started started) => Company(started).Tables["Txn"]?.Select("TxnType = 'JournalEntry'") ?? new DataRow[0];

        /// <summary>The entry's lines as "Side Account Amount", in the order they were sent.</summary>
        private static string[] Lines(Started started, DataRow entry)
        {
            var company = Company(started);
            var accounts = company.Tables["Account"].Rows.Cast<DataRow>().ToDictionary(a => (string)a["ListID"], a => (string)a["Name"]);
            return company.Tables["TxnLine"].Select($"TxnID = '{entry["TxnID"]}'")
                .Select(l => $"{l["Side"]} {accounts[(string)l["AccountRef"]]} {l["Amount"]}").ToArray();
        }
    }
}
