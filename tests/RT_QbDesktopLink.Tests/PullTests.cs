/*
 * Tests three sync jobs against a QuickBooks company file: pulling received payments, pulling
 * unpaid invoices, and pushing bill payments for store payments. Each test seeds store entities in
 * the callback given to Started, appends transactions to the company file with InCompany, runs a
 * job by name through Call, and then checks what was saved or re-reads the company file. Txn
 * builds every transaction's XML with the shared Modified time. JaneOwes100 and Config give the
 * seeding callbacks a common customer and the one config row.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using IdeaBlade.Persistence;
using RT2_5.Models;
using Xunit;

namespace RT_QbDesktopLink.Tests
{
    /// <summary>The pulls of AR payments and unpaid invoices from QuickBooks, and the push of bill payments.</summary>
    public class PullTests
    {
        /// <summary>
        /// The QuickBooks list ID of the customer; QB_CustomerMaster.CustomerDId ties it to store
        /// customer 7.
        /// </summary>
        const string JaneDoe = "80000020-1001";
        /// <summary>
        /// Eight o'clock today in XML date-time form, later than the two-days-ago pull times the
        /// tests set, and expected back as LastPaymentTime after a payment pull.
        /// </summary>
        static readonly string Modified = DateTime.Today.AddHours(8).ToString("yyyy-MM-ddTHH:mm:ss");

        /// <summary>Transactions entered in QuickBooks itself: written into the company file before the job runs.</summary>
        internal static void InCompany(Started started, string xml) =>
            File.WriteAllText(started.CompanyFile, File.ReadAllText(started.CompanyFile).Replace("</QBCompany>", xml + "</QBCompany>"));

        /// <summary>
        /// Total and balance are separate, so a test can describe an open (2.50/2.50), part-paid
        /// (50/20) or paid (10/0) invoice; "0.00" writes 2.5m as "2.50".
        /// </summary>
        static string Txn(string id, string type, string entity, string refNumber, string memo, decimal total, decimal balance) =>
            $"<Txn><TxnID>{id}</TxnID><TxnType>{type}</TxnType><EditSequence>1</EditSequence><TimeModified>{Modified}</TimeModified>" +
            $"<TxnDate>{DateTime.Today:yyyy-MM-dd}</TxnDate><RefNumber>{refNumber}</RefNumber><Memo>{memo}</Memo><EntityRef>{entity}</EntityRef>" +
            $"<TotalAmount>{total:0.00}</TotalAmount><BalanceRemaining>{balance:0.00}</BalanceRemaining></Txn>";

        /// <summary>Jane Doe of the company file is the store's customer 7, who owes 100.</summary>
        static void JaneOwes100(PersistenceManager pm)
        {
            pm.AddEntity(new Customer { CustomerCode = 7, ARBalance = 100m });
            // Links the company-file customer JaneDoe to store customer 7, so pulled transactions
            // for JaneDoe land on that customer's AR.
            pm.AddEntity(new QB_CustomerMaster { CustomerId = 1, CompanyCode = 1, CustomerDId = JaneDoe, DisplayName = "Jane Doe", RtCustomerCode = 7, Active = true });
        }

        /// <summary>
        /// Single throws unless exactly one QBD_Config is already in the cache when the seeding
        /// callback runs.
        /// </summary>
        static QBD_Config Config(PersistenceManager pm) => pm.GetEntities<QBD_Config>(QueryStrategy.CacheOnly).Single();

        /// <summary>
        /// With the payment pull off, the job must save nothing at all.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PaymentsReceivedInQuickBooksLowerTheCustomersArButNotThoseTheProgramSent(bool pullTurnedOn)
        {
            using (var started = new Started(pm =>
            {
                JaneOwes100(pm);
                // Marks P-2 as a payment the program itself sent, so pulling it back must not
                // lower the AR a second time.
                pm.AddEntity(new QB_SyncHistory { Id = 1, CompanyCode = 1, Type = "Payment", PkId = "A1001", SyncAmount = 25m, SyncDate = DateTime.Today, TxnID = "P-2" });
                Config(pm).SyncPayments = pullTurnedOn;
                Config(pm).LastPaymentTime = DateTime.Today.AddDays(-2);
            }))
            {
                // P-1 was taken in QuickBooks directly; P-2 carries the TxnID recorded in the sync
                // history.
                InCompany(started, Txn("P-1", "ReceivePayment", JaneDoe, "881", "Paid at the office", 30m, 0m)
                                   + Txn("P-2", "ReceivePayment", JaneDoe, "Main", "A1001", 25m, 0m));

                started.Call("SyncGetPayments");

                var payments = started.Saved<QB_Payment>();
                if (!pullTurnedOn)
                {
                    Assert.Empty(payments);
                    return;
                }
                // Both payments are stored and flagged processed, even P-2, which changes no
                // balance.
                Assert.Equal(new[] { ("P-1", 30m, true), ("P-2", 25m, true) },
                    payments.Select(p => (p.QuickBooksDId, p.TotalAmt, p.RtProcessed == true)).OrderBy(p => p.QuickBooksDId));
                var audit = started.Saved<ArAudit>().Single();
                // Only P-1 is audited: 100 − 30 = 70, and P-2's 25 is left out.
                Assert.Equal((7L, 30m, 70m), (audit.CustomerCode, audit.PaymentAmount, audit.ResultingBalance));
                Assert.Equal(70m, started.Saved<Customer>().Single().ARBalance);
                // The pull time moves forward to the TimeModified of the pulled transactions.
                Assert.Equal(DateTime.Parse(Modified), started.Saved<QBD_Config>().Single().LastPaymentTime);
            }
        }

        [Fact]
        public void UnpaidInvoicesArePulledAndOnlyNewFinanceChargesAreChargedToTheCustomer()
        {
            using (var started = new Started(pm =>
            {
                JaneOwes100(pm);
                // Marks I-4 as an invoice already known to the program, so its charge must not be
                // applied again.
                pm.AddEntity(new QB_SyncHistory { Id = 1, CompanyCode = 1, Type = "Invoice", PkId = "S-9", TxnID = "I-4", SyncDate = DateTime.Today });
                Config(pm).SyncFinanceCharges = true;
                Config(pm).LastUnpaidInvoiceTime = DateTime.Today.AddDays(-2);
            }))
            {
                // I-1 is a new finance charge, I-2 a part-paid sale, I-3 fully paid, and I-4 the
                // known finance charge.
                InCompany(started, Txn("I-1", "Invoice", JaneDoe, "FC 5", "Finance Charge", 2.50m, 2.50m)
                                   + Txn("I-2", "Invoice", JaneDoe, "1042", "Counter sale", 50m, 20m)
                                   + Txn("I-3", "Invoice", JaneDoe, "1043", "Paid", 10m, 0m)
                                   + Txn("I-4", "Invoice", JaneDoe, "FC 4", "Finance Charge", 3m, 3m));

                started.Call("SyncGetUnpaidInvoices");

                // I-3 is not stored because its balance is zero, and the remaining balance is kept
                // rather than the total (20 for I-2, not 50).
                Assert.Equal(new[] { ("I-1", 2.50m, true), ("I-2", 20m, true), ("I-4", 3m, true) },
                    started.Saved<QB_UnPaidInvoice>().Select(i => (i.QuickBookDId, i.Balance.Value, i.RtProcessed == true)).OrderBy(i => i.QuickBookDId));
                var audit = started.Saved<ArAudit>().Single();
                // Only I-1 is charged: 100 + 2.50 = 102.50; I-2 is not a finance charge and I-4 is
                // in the history.
                Assert.Equal((7L, 2.50m, 102.50m), (audit.CustomerCode, audit.ChargeAmount, audit.ResultingBalance));
                Assert.Equal(102.50m, started.Saved<Customer>().Single().ARBalance);
            }
        }

        [Fact]
        public void StorePaymentsOfPushedBillsBecomeBillPaymentsOnce()
        {
            var paid = DateTime.Today.AddDays(-1).AddHours(15);
            using (var started = new Started(pm =>
            {
                // Receivings 301 and 302 were pushed as bills B-301 and B-302; 303 has no history
                // row.
                pm.AddEntity(new QB_SyncHistory { Id = 1, CompanyCode = 1, Type = "Bill", PkId = "301", TxnID = "B-301" });
                pm.AddEntity(new QB_SyncHistory { Id = 2, CompanyCode = 1, Type = "Bill", PkId = "302", TxnID = "B-302" });
                foreach (var (id, receiving, type, amount) in new[] { (9001L, "301", 0, 40m), (9002L, "302", 1, 15m), (9003L, "303", 0, 5m) })
                    pm.AddEntity(new viewQuickBooksReceivingPayment
                    {
                        Id = id, CompanyCode = 1, ReceivingNum = receiving, Vendor = "Acme Supply", StoreName = "Main Street",
                        PaymentType = type, PaymentAmount = amount, PaymentTimeStamp = paid, ModifyDate = paid,
                    });
            }))
            {
                const string acme = "80000030-1001";
                InCompany(started, Txn("B-301", "Bill", acme, "301", "", 40m, 40m) + Txn("B-302", "Bill", acme, "302", "", 15m, 15m));

                // Running the job twice checks that the second run adds no further bill payments.
                started.Call("SyncPushQbBillPayments");
                started.Call("SyncPushQbBillPayments");

                var company = new DataSet();
                company.ReadXml(started.CompanyFile);
                var payments = company.Tables["Txn"].Select("TxnType LIKE 'BillPayment*'");
                // The test expects PaymentType 0 to become a check payment and 1 a credit-card
                // payment, each with one line applying its full amount to its bill; receiving 303
                // yields none.
                Assert.Equal(new[] { ("BillPaymentCheck", "B-301", "40.00"), ("BillPaymentCreditCard", "B-302", "15.00") },
                    payments.Select(p => company.Tables["TxnLine"].Select($"TxnID = '{p["TxnID"]}'").Single())
                        .Select(l => ((string)company.Tables["Txn"].Select($"TxnID = '{l["TxnID"]}'").Single()["TxnType"], (string)l["AppliedToTxnID"], (string)l["Amount"])));
                // Each bill is fully paid by its payment, so both balances drop to zero.
                Assert.All(company.Tables["Txn"].Select("TxnType = 'Bill'"), b => Assert.Equal("0.00", b["BalanceRemaining"]));
                // One "Bill Payment" history row is expected for each payment created, with the
                // payment's TxnID.
                Assert.Equal(payments.Select(p => ("Bill Payment", (string)p["TxnID"])),
                    started.Saved<QB_SyncHistory>().Where(h => h.Type == "Bill Payment").OrderBy(h => h.PkId).Select(h => (h.Type, h.TxnID)));
                // The run must log no errors, even for receiving 303, which has no pushed bill.
                Assert.Empty(started.Saved<QB_ErrorLog>());
            }
        }
    }
}
