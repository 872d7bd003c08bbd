/*
 * Checks the bill step (SyncBillStart), which turns store receivings into QuickBooks bills and
 * vendor credits. Each test seeds receivings through Start, calls the step by name and reads the
 * company file back as a DataSet. Txn and Lines pick one document and its lines out of that
 * DataSet. The assertions then set those against the sync history, vendor copies, error log and
 * last bill sync time that the step saves.
 */
using System;
using System.Data;
using System.Linq;
using IdeaBlade.Persistence;
using RT2_5.Models;
using Xunit;

namespace RT_QbDesktopLink.Tests
{
    /// <summary>
    /// Each test runs on its own store, so history and error counts start from what Start seeds.
    /// </summary>
    public class BillSyncTests
    {
        /// <summary>
        /// Yesterday at 09:00. Each receiving is stamped id % 100 minutes later (101 gives 09:01),
        /// so within a test the higher id is the later receiving.
        /// </summary>
        static readonly DateTime Received = DateTime.Today.AddDays(-1).AddHours(9);

        /// <summary>
        /// The receiving number is the id as text, which is why documents and history are looked up
        /// by "101" and the like.
        /// </summary>
        static viewQuickBooksReceiving Receiving(long id, string vendor, decimal? cost, string invoiceNum = null) =>
            new viewQuickBooksReceiving
            {
                Id = id, CompanyCode = 1, Vendor = vendor, StoreName = "Main Street", ReceivingNum = id.ToString(), InvoiceNum = invoiceNum,
                TotalCost = cost, ReceiveDateTime = Received.AddMinutes(id % 100),
            };

        static Started Start(bool invoiceAsRefNum, params viewQuickBooksReceiving[] receivings) => new Started(pm =>
        {
            foreach (var r in receivings) pm.AddEntity(r);
            // Bolt Works exists as a store vendor. The first test expects it in the company file's
            // vendor list and a QB_VendorMaster copy saved for it, while Nobody Anywhere, named
            // nowhere, gets a vendor error.
            pm.AddEntity(new Vendor { Id = 2, Name = "Bolt Works", ContactName = "Bo Bolt" });
            var config = pm.GetEntities<QBD_Config>(QueryStrategy.CacheOnly).Single();
            // A day before Received, so every seeded receiving is after the last bill sync.
            config.LastSyncBillTime = Received.AddDays(-1);
            // Chooses which receiving field becomes the bill's RefNumber; the theory runs both
            // settings.
            config.BillSyncInvoiceNumAsRefNum = invoiceAsRefNum;
        });

        static DataSet Company(Started started)
        {
            var ds = new DataSet();
            ds.ReadXml(started.CompanyFile);
            return ds;
        }

        /// <summary>
        /// Single throws when the type and reference number match no row or more than one, so the
        /// helper also asserts uniqueness.
        /// </summary>
        static DataRow Txn(DataSet company, string type, string refNumber) =>
            company.Tables["Txn"].Select($"TxnType = '{type}' AND RefNumber = '{refNumber}'").Single();

        /// <summary>
        /// Lines are tied to their document only through TxnID in the TxnLine table.
        /// </summary>
        static DataRow[] Lines(DataSet company, DataRow txn) => company.Tables["TxnLine"].Select($"TxnID = '{txn["TxnID"]}'");

        /// <summary>
        /// With false, RefNumber is the receiving number and the memo the invoice number. With
        /// true, the invoice number goes as RefNumber with its space dropped ("INV 77" becomes
        /// "INV77") and 101 becomes the memo.
        /// </summary>
        [Theory]
        [InlineData(false, "101", "INV 77")]
        [InlineData(true, "INV77", "101")]
        public void ReceivingsBecomeBillsAndVendorCreditsForTheirVendors(bool invoiceAsRefNum, string refNumber, string memo)
        {
            var bill = Receiving(101, "Acme Supply", 100m, "INV 77");
            // The single line is cost plus freight less discount: 100 + 12.50 - 5 = 107.50.
            bill.TotalFreight = 12.50m;
            bill.TotalDiscountAmount = 5m;
            // A negative cost makes a vendor credit, sent as the unsigned 20.00.
            var credit = Receiving(102, "Bolt Works", -20m);
            using (var started = Start(invoiceAsRefNum, bill, credit, Receiving(103, "Nobody Anywhere", 10m)))
            {
                started.Call("SyncBillStart");

                var company = Company(started);
                var acme = company.Tables["Vendor"].Select("Name = 'Acme Supply'").Single()["ListID"];
                var billTxn = Txn(company, "Bill", refNumber);
                Assert.Equal(acme, billTxn["EntityRef"]);
                Assert.Equal(memo, billTxn["Memo"]);
                var line = Lines(company, billTxn).Single();
                Assert.Equal(("80000011-1001", "107.50"), ((string)line["ItemRef"], (string)line["Amount"]));

                var bolt = company.Tables["Vendor"].Select("Name = 'Bolt Works'").Single();
                var creditTxn = Txn(company, "VendorCredit", "102");
                Assert.Equal(bolt["ListID"], creditTxn["EntityRef"]);
                Assert.Equal("20.00", Lines(company, creditTxn).Single()["Amount"]);
                Assert.Contains(started.Saved<QB_VendorMaster>(), v => v.CustomerDId == (string)bolt["ListID"]);

                // The vendor credit is recorded under type Bill as well, keyed by receiving
                // number.
                var history = started.Saved<QB_SyncHistory>().Where(h => h.Type == "Bill").ToDictionary(h => h.PkId, h => h.TxnID);
                Assert.Equal(new[] { "101", "102" }, history.Keys.OrderBy(k => k));
                Assert.Equal(billTxn["TxnID"], history["101"]);
                var error = started.Saved<QB_ErrorLog>().Single();
                Assert.Equal(("103", "Bill"), (error.PkId, error.Operation));
                Assert.StartsWith("Vendor Error: ", error.Error);
                // Moves to 102's time (09:02), the newest receiving sent, not to 103's failed
                // 09:03.
                Assert.Equal(credit.ReceiveDateTime, started.Saved<QBD_Config>().Single().LastSyncBillTime);
            }
        }

        /// <summary>
        /// A second run sends no bill twice, puts a changed invoice number on its bill, and sends the
        /// earlier receiving that failed in the first run once its vendor is there.
        /// </summary>
        [Fact]
        public void ASecondRunSendsNoBillTwiceAndPutsAChangedInvoiceNumberOnTheBill()
        {
            var bill = Receiving(101, "Acme Supply", 40m, "INV 1");
            // The first run fails 100, sends 101 as a bill and turns 102, costing zero, into a
            // vendor credit.
            using (var started = Start(false, Receiving(100, "Nobody Anywhere", 15m), bill, Receiving(102, "Acme Supply", 0m)))
            {
                started.Call("SyncBillStart");
                bill.InvoiceNum = "INV 2";
                // A new invoice number with a fresh modify date makes the second run update bill
                // 101 rather than add one.
                bill.InvoiceNumModifyDate = DateTime.Now;
                // With its vendor now present, receiving 100 goes through on the second run even
                // though 101 and 102, which are later, were already sent.
                started.Pm.AddEntity(new Vendor { Id = 3, Name = "Nobody Anywhere", ContactName = "No Body" });
                Assert.True(started.Pm.SaveChanges().Ok);

                started.Call("SyncBillStart");

                var company = Company(started);
                var billTxn = Txn(company, "Bill", "101");
                Assert.Equal(("INV 2", "40.00"), ((string)billTxn["Memo"], (string)billTxn["TotalAmount"]));
                Assert.Equal("15.00", Txn(company, "Bill", "100")["TotalAmount"]);
                Assert.Single(company.Tables["Txn"].Select("TxnType = 'VendorCredit'"));
                var history = started.Saved<QB_SyncHistory>();
                // 101 and 102 from the first run plus 100 from the second. The update of 101 is a
                // separate Bill Update entry that carries the same TxnID.
                Assert.Equal(3, history.Count(h => h.Type == "Bill"));
                Assert.Equal(billTxn["TxnID"], history.Single(h => h.Type == "Bill Update").TxnID);
                // The first run's failure stays the only logged error.
                Assert.Equal("100", started.Saved<QB_ErrorLog>().Single().PkId);
            }
        }

        /// <summary>
        /// Only a positive cost makes a bill, the rest become vendor credits of the unsigned amount; a
        /// bill's discount above its cost stays a credit on the bill.
        /// </summary>
        [Fact]
        public void OnlyAPositiveCostMakesABillTheRestBecomeVendorCredits()
        {
            var discounted = Receiving(205, "Acme Supply", 10m);
            // 10 - 15 = -5, yet it stays a bill: the type follows TotalCost alone.
            discounted.TotalDiscountAmount = 15m;
            // 0.01 is a positive cost and makes a bill; zero, null and -5 all make credits.
            using (var started = Start(false, Receiving(201, "Acme Supply", 0.01m), Receiving(202, "Acme Supply", 0m),
                       Receiving(203, "Acme Supply", null), Receiving(204, "Acme Supply", -5m), discounted))
            {
                started.Call("SyncBillStart");

                var company = Company(started);
                Assert.Equal(new[] { "Bill", "VendorCredit", "VendorCredit", "VendorCredit", "Bill" },
                    new[] { "201", "202", "203", "204", "205" }.Select(r => (string)company.Tables["Txn"].Select($"RefNumber = '{r}'").Single()["TxnType"]));
                // The credit carries -5 unsigned.
                Assert.Equal("5.00", Txn(company, "VendorCredit", "204")["TotalAmount"]);
                Assert.Equal("-5.00", Txn(company, "Bill", "205")["TotalAmount"]);
            }
        }
    }
}
