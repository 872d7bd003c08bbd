using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using IdeaBlade.Persistence;
using RT2_5.Models;
using Xunit;

namespace RT_QbDesktopLink.Tests
{
    /// <summary>The AR step of the timer (SyncPaymentsProcessStart) over the three AR views.</summary>
    public class ArSyncTests
    {
        private static readonly DateTime When = DateTime.Today.AddDays(-1).AddHours(10);

        [Fact]
        public void ArActivityBecomesQuickBooksDocumentsOnce()
        {
            using (var started = new Started(pm =>
            {
                pm.AddEntity(Ar<viewQuickBooksCustomerAr>(1, "INV1001", "Sale", 0m, 75m));
                pm.AddEntity(Ar<viewQuickBooksCustomerAr>(2, "PAY1002", "Payment", 50m, 0m, blob: Applies("INV1001", 50m)));
                pm.AddEntity(Ar<viewQuickBooksCustomerAr>(3, "RET1003", "Return", 0m, 20m));
                pm.AddEntity(Ar<viewQuickBooksCustomerAr>(4, "CHG1004", "Sale", 0m, -15m));
                // QuickBooks refuses this customer: a vendor has the name.
                pm.AddEntity(Ar<viewQuickBooksCustomerAr>(5, "ACM1005", "Sale", 0m, 9m, "Acme", "Supply", "555-0200"));
                pm.AddEntity(Ar<viewQuickBooksCustomerArSalesOrder>(6, "SO1006", "Sale", 0m, 30m, "Bob", "Smith", "555-0199"));
                pm.AddEntity(Ar<viewQuickBooksCustomerArSalesOrder>(7, "SO1007", "Sale", 0m, 12m, "Bob", "Smith", "555-0199"));
                pm.AddEntity(Ar<viewQuickBooksCustomerArVoids>(8, "PAY1002 (Void)", "Payment", -50m, 0m));
                // Another company's copy of the same QuickBooks customer is not this company's.
                pm.AddEntity(new QB_CustomerMaster { CustomerId = 60, CompanyCode = 2, CustomerDId = "80000020-1001", DisplayName = "Jane Doe", PrimaryPhone = "555-0100", PostalCode = "", Active = true });
            }))
            {
                Sync(started);

                var company = Company(started);
                var bob = company.Tables["Customer"].Select("Name = 'Bob Smith'").Single()["ListID"];
                Assert.Equal(new[]
                {
                    "Invoice INV1001 80000020-1001 75.00 open 75.00", "ReceivePayment PAY1002 80000020-1001 0.00 open 0.00",
                    "CreditMemo RET1003 80000020-1001 20.00 open 20.00", "CreditMemo CHG1004 80000020-1001 15.00 open 15.00",
                    $"Invoice SO1006 {bob} 30.00 open 30.00", $"Invoice SO1007 {bob} 12.00 open 12.00",
                }, Documents(company));
                Assert.Equal(new[] { "80000020-1001", (string)bob }.OrderBy(id => id), started.Saved<QB_CustomerMaster>().Where(c => c.CompanyCode == 1).Select(c => c.CustomerDId).OrderBy(id => id));

                var history = new[]
                {
                    "Invoice INV1001", "Payment PAY1002", "CreditMemo RET1003", "CreditMemo CHG1004",
                    "Invoice SO1006", "Invoice SO1007", "Payment Void PAY1002 (Void)",
                };
                Assert.Equal(history, started.Saved<QB_SyncHistory>().Select(h => h.Type + " " + h.PkId));
                Assert.Equal("ACM1005", started.Saved<QB_ErrorLog>().Single().PkId);
                Assert.Equal(When, started.Saved<QBD_Config>().Single().LastSyncArTime);

                started.Call("SyncPaymentsProcessStart");

                Assert.Equal(Documents(company), Documents(Company(started)));
                Assert.Equal(history, started.Saved<QB_SyncHistory>().Select(h => h.Type + " " + h.PkId));
            }
        }

        /// <summary>
        /// A payment goes as a payment whatever its charges; an exchange is a credit memo only when
        /// its charges are negative; a void whose payment was never sent sends nothing.
        /// </summary>
        [Fact]
        public void PaymentsComeFirstThenTheSignOfTheChargesThenTheType()
        {
            using (var started = new Started(pm =>
            {
                pm.AddEntity(Ar<viewQuickBooksCustomerAr>(1, "R1", "Sale", 10m, 5m));
                pm.AddEntity(Ar<viewQuickBooksCustomerAr>(2, "R2", "Exchange", 0m, -5m));
                pm.AddEntity(Ar<viewQuickBooksCustomerAr>(3, "R3", "Exchange", 0m, 5m));
                pm.AddEntity(Ar<viewQuickBooksCustomerArVoids>(4, "R9 (Void)", "Payment", -10m, 0m));
            }))
            {
                Sync(started);

                Assert.Equal(new[]
                {
                    "ReceivePayment R1 80000020-1001 10.00 open 10.00", "CreditMemo R2 80000020-1001 5.00 open 5.00",
                    "Invoice R3 80000020-1001 5.00 open 5.00",
                }, Documents(Company(started)));
                Assert.Empty(started.Saved<QB_ErrorLog>());
            }
        }

        /// <summary>
        /// QuickBooks refuses a document for a customer id it no longer has: the stale id is cleared
        /// from the store and the document goes once more, to the customer QuickBooks has. A document
        /// refused again is not retried a second time and is logged.
        /// </summary>
        [Fact]
        public void BadCustomerErrorClearsTheStaleIdAndRetriesOnce()
        {
            using (var started = new Started(pm =>
            {
                pm.AddEntity(new QB_CustomerMaster { CustomerId = 50, CompanyCode = 1, CustomerDId = "80000099-1001", GivenName = "Jane Doe", FamilyName = "Doe", DisplayName = "Jane Doe", PrimaryPhone = "555-0100", PostalCode = "", Active = true });
                pm.AddEntity(Ar<viewQuickBooksCustomerAr>(1, "INV2001", "Sale", 0m, 40m));
                pm.AddEntity(Ar<viewQuickBooksCustomerAr>(2, "PAY2002", "Payment", 25m, 0m, blob: Applies("INV9999", 25m)));
            }))
            {
                Sync(started);

                Assert.Equal(new[] { "Invoice INV2001 80000020-1001 40.00 open 40.00" }, Documents(Company(started)));
                Assert.DoesNotContain(started.Saved<QB_CustomerMaster>(), c => c.CustomerDId == "80000099-1001");
                Assert.Equal(new[] { "Invoice INV2001" }, started.Saved<QB_SyncHistory>().Select(h => h.Type + " " + h.PkId));
                Assert.Contains(started.Saved<QB_ErrorLog>(), e => e.PkId == "PAY2002" && e.Error.Contains("Object \"INV9999\" specified in the request cannot be found."));
            }
        }

        /// <summary>
        /// A record is not sent again when history has its number, or has the number without a
        /// trailing "a" for the same amount, or when the company file already holds it (history is
        /// then written with the document QuickBooks has).
        /// </summary>
        [Fact]
        public void HistoryOrTheCompanyFileStopsAResend()
        {
            using (var started = new Started(pm =>
            {
                pm.AddEntity(History("H1", 10m));
                pm.AddEntity(History("H2", 10m));
                pm.AddEntity(History("H3", 99m));
                pm.AddEntity(Ar<viewQuickBooksCustomerAr>(1, "H1", "Sale", 0m, 10m));
                pm.AddEntity(Ar<viewQuickBooksCustomerAr>(2, "H2a", "Sale", 0m, 10m));
                pm.AddEntity(Ar<viewQuickBooksCustomerAr>(3, "H3a", "Sale", 0m, 10m));
                pm.AddEntity(Ar<viewQuickBooksCustomerAr>(4, "H4", "Sale", 0m, 10m));
            }))
            {
                var file = XDocument.Load(started.CompanyFile);
                file.Root.Add(new XElement("Txn", new XElement("TxnID", "77-1001"), new XElement("TxnType", "Invoice"), new XElement("TxnDate", When.ToString("yyyy-MM-dd")),
                    new XElement("RefNumber", "H4"), new XElement("Memo", "H4"), new XElement("EntityRef", "80000020-1001"), new XElement("TotalAmount", "10.00"), new XElement("BalanceRemaining", "10.00")));
                file.Save(started.CompanyFile);

                Sync(started);

                Assert.Equal(new[] { "Invoice H4 80000020-1001 10.00 open 10.00", "Invoice H3a 80000020-1001 10.00 open 10.00" }, Documents(Company(started)));
                Assert.Equal("77-1001", started.Saved<QB_SyncHistory>().Single(h => h.PkId == "H4").TxnID);
            }
        }

        /// <summary>
        /// The customer lookup over the store's copies of the QuickBooks customers: one with no postal
        /// code is matched by name and phone, one with no family name is passed over on the way to the
        /// phone match, a customer added to QuickBooks keeps the website id it was sent with, and a
        /// link another workstation saves reaches the next run.
        /// </summary>
        [Fact]
        public void CustomerLookupReadsEveryStoreCopyAndTheNextRunSeesTheirChanges()
        {
            using (var started = new Started(pm =>
            {
                pm.AddEntity(new QB_CustomerMaster { CustomerId = 50, CompanyCode = 1, CustomerDId = "80000020-1001", GivenName = "Jane", FamilyName = "Doe", DisplayName = "Jane Doe", PrimaryPhone = "555-0100", Active = true, ModifyDate = When.AddDays(-9) });
                pm.AddEntity(new QB_CustomerMaster { CustomerId = 51, CompanyCode = 1, CustomerDId = "80000021-1001", CompanyName = "Acme Corp", DisplayName = "Acme Corp", PrimaryPhone = "555-0300", PostalCode = "", Active = true, ModifyDate = When.AddDays(-9) });
                var byName = Ar<viewQuickBooksCustomerAr>(1, "N1", "Sale", 0m, 10m);
                byName.CustomerFullName = "Doe, Jane";
                pm.AddEntity(byName);
                pm.AddEntity(Ar<viewQuickBooksCustomerAr>(2, "N2", "Sale", 0m, 11m, "Jay", "Dee"));
                var added = Ar<viewQuickBooksCustomerAr>(3, "N3", "Sale", 0m, 12m, "Bob", "Smith", "555-0199");
                added.CustomerId = "W-77";
                added.CustomerZip = "12345";
                pm.AddEntity(added);
            }))
            {
                Sync(started);
                Assert.Equal("W-77", started.Saved<QB_CustomerMaster>().Single(c => c.DisplayName == "Bob Smith").Other);

                // Another workstation links Jane to the store's customer 42; the timer's next run follows.
                var jane = started.Saved<QB_CustomerMaster>().Single(c => c.CustomerDId == "80000020-1001");
                jane.RtCustomerCode = 42;
                jane.ModifyDate = When;
                Assert.True(jane.PersistenceManager.SaveChanges().Ok);
                var linked = Ar<viewQuickBooksCustomerAr>(4, "N4", "Sale", 0m, 13m, "Janet", "Roe", "555-0999");
                linked.CustomerCode = 42;
                linked.EndDate = When.AddMinutes(1);
                started.Pm.AddEntity(linked);
                Assert.True(started.Pm.SaveChanges().Ok);
                started.Call("ResetPersistenceManager");
                started.Call("SyncPaymentsProcessStart");

                var bob = started.Saved<QB_CustomerMaster>().Single(c => c.DisplayName == "Bob Smith");
                Assert.Equal(new[]
                {
                    "Invoice N1 80000020-1001 10.00 open 10.00", "Invoice N2 80000020-1001 11.00 open 11.00",
                    $"Invoice N3 {bob.CustomerDId} 12.00 open 12.00", "Invoice N4 80000020-1001 13.00 open 13.00",
                }, Documents(Company(started)));
            }
        }

        /// <summary>
        /// With deposits going to receivables, an invoice, a credit memo and a payment pushed again
        /// after the receivable account was remapped, and a void sent after it, go to the new account.
        /// </summary>
        [Fact]
        public void DocumentsPushedAgainTakeTheRemappedReceivableAccount()
        {
            using (var started = new Started(pm =>
            {
                pm.GetEntities<QBD_Config>(QueryStrategy.CacheOnly).Single().DepositId = "80000002-1001";
                pm.AddEntity(new QB_AccountMaster { Id = 11, CompanyCode = 1, QuickBookDId = "8000000B-1001", Name = "Store AR", AccountType = "Accounts Receivable", Active = true });
                pm.AddEntity(Ar<viewQuickBooksCustomerAr>(1, "INV3001", "Sale", 0m, 30m));
                pm.AddEntity(Ar<viewQuickBooksCustomerAr>(2, "RET3002", "Return", 0m, 8m));
                pm.AddEntity(Ar<viewQuickBooksCustomerAr>(3, "PAY3003", "Payment", 20m, 0m, blob: Applies("INV3001", 20m)));
                pm.AddEntity(Ar<viewQuickBooksCustomerAr>(4, "PAY3004", "Payment", 5m, 0m, blob: Applies("INV3001", 5m)));
            }))
            {
                var file = XDocument.Load(started.CompanyFile);
                file.Root.Add(new XElement("Account", new XElement("ListID", "8000000B-1001"), new XElement("Name", "Store AR"), new XElement("AccountType", "Accounts Receivable")));
                file.Save(started.CompanyFile);
                Sync(started);
                Assert.Equal(new[] { "80000002-1001" }, Company(started).Tables["Txn"].Rows.Cast<DataRow>().Select(t => (string)t["AccountRef"]).Distinct());

                // The mapping dialog saves the new account and the main window reloads the configuration.
                started.Config.ARAccountId = "8000000B-1001";
                Assert.True(started.Pm.SaveChanges().Ok);
                started.Call("LoadQBDConfig");
                // Pushed again from the AR records list, as its batch push does.
                EntityServices.ViewModels.viewQuickBooksCustomerArViewModel View(string number) =>
                    new EntityServices.ViewModels.viewQuickBooksCustomerArViewModel(started.Pm.GetEntities<viewQuickBooksCustomerAr>(QueryStrategy.DataSourceThenCache).Single(v => v.TransactionNumber == number));
                Assert.True(GlobalQB.Instance.StartQbSession("ManualSync"));
                GlobalQB.Instance.SyncARInvoice(View("INV3001"), false, updateAlreadySynced: true);
                GlobalQB.Instance.SyncARCM(View("RET3002"), false, updateAlreadySynced: true);
                GlobalQB.Instance.SyncPayment(View("PAY3003"), false, updateAlreadySynced: true);
                started.Pm.AddEntity(Ar<viewQuickBooksCustomerArVoids>(5, "PAY3004 (Void)", "Payment", -5m, 0m));
                Assert.True(started.Pm.SaveChanges().Ok);
                Sync(started);

                var company = Company(started);
                Assert.Equal(new[] { "Invoice INV3001 8000000B-1001", "CreditMemo RET3002 8000000B-1001", "ReceivePayment PAY3003 8000000B-1001", "ReceivePayment PAY3004 8000000B-1001" },
                    company.Tables["Txn"].Rows.Cast<DataRow>().Select(t => $"{t["TxnType"]} {t["Memo"]} {t["AccountRef"]}"));
                Assert.Equal("0.00", company.Tables["Txn"].Select("Memo = 'PAY3004'").Single()["TotalAmount"]);
                // INV3001 has no line blob: pushed again, it keeps its lines and total.
                Assert.Equal("30.00", company.Tables["Txn"].Select("Memo = 'INV3001'").Single()["TotalAmount"]);
            }
        }

        private static T Ar<T>(long id, string number, string type, decimal payments, decimal charges,
            string first = "Jane", string last = "Doe", string phone = "555-0100", string blob = null) where T : viewQuickBooksCustomerAr, new() =>
            new T
            {
                Id = id, CompanyCode = 1, TransactionNumber = number, TransactionType = type, StoreName = "Main Street", EndDate = When,
                ArPayments = payments, ArCharges = charges, CustomerFirstName = first, CustomerLastName = last, CustomerFullName = first + " " + last,
                CustomerPhone = phone, ArInvoiceBlob = blob,
            };

        /// <summary>The AR view's XML of the invoices a payment pays.</summary>
        private static string Applies(string invoice, decimal amount) =>
            $"<QbArInvoice><ArInvoiceInfo><QbArInvoiceInfo><Id>{invoice}</Id><Amount>{amount}</Amount></QbArInvoiceInfo></ArInvoiceInfo></QbArInvoice>";

        private static QB_SyncHistory History(string number, decimal amount) =>
            new QB_SyncHistory { CompanyCode = 1, Type = "Invoice", PkId = number, TxnID = "1-" + number, SyncAmount = amount };

        /// <summary>
        /// Runs the step as the timer does. GlobalQB keeps its customer list (and the ids it found bad)
        /// for the life of the program; each test is a new program run on its own store.
        /// </summary>
        private static void Sync(Started started)
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(GlobalQB).GetField("_qbCustomers", flags).SetValue(GlobalQB.Instance, null);
            ((List<long>)typeof(GlobalQB).GetField("_badIdList", flags).GetValue(GlobalQB.Instance)).Clear();
            started.Call("SyncPaymentsProcessStart");
        }

        private static DataSet Company(Started started)
        {
            var company = new DataSet();
            company.ReadXml(started.CompanyFile);
            return company;
        }

        /// <summary>Each document as "Type Memo Customer Total open Balance", in the order QuickBooks got them.</summary>
        private static string[] Documents(DataSet company) =>
            (company.Tables["Txn"]?.Rows.Cast<DataRow>() ?? Enumerable.Empty<DataRow>())
            .Select(t => $"{t["TxnType"]} {t["Memo"]} {t["EntityRef"]} {t["TotalAmount"]} open {t["BalanceRemaining"]}").ToArray();
    }
}
