/*
 * Works the link's dialogs as a user would. Each test seeds a store through Started and opens a
 * dialog by calling a main-form click handler by name. A lambda that receives the dialog (and the
 * sign-in prompt when one comes first) then drives it, reaching controls and fields by name.
 * Press, Click, Edit, Focus and PushVisible stand for the user's actions, while Column and
 * CompanyRows read what a grid shows and what the company file holds afterwards. Assertions
 * compare the messages shown, the saved configuration and history, and the documents written.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using IdeaBlade.Persistence;
using RT_CoreUi.Forms;
using RT_QbDesktopLink.Config;
using RT2_5.Models;
using Xunit;

namespace RT_QbDesktopLink.Tests
{
    /// <summary>
    /// Covers the config, mapping, sync history, error log, AR records and receivings dialogs.
    /// </summary>
    public class DialogTests
    {
        /// <summary>
        /// Yesterday at midnight. The dialogs' default filters take it in, while records 20 days
        /// earlier fall outside them.
        /// </summary>
        static readonly DateTime Day = DateTime.Today.AddDays(-1);

        [Fact]
        public void ConfigDialogShowsSavesAndGetsAccessBehindTheSignIn()
        {
            using (var started = new Started(pm =>
            {
                pm.AddEntity(new viewQuickBooksReceiving { Id = 701, CompanyCode = 1, Vendor = "Acme Supply", StoreName = "Main Street", ReceivingNum = "R701", InvoiceNum = "INV7", TotalCost = 50m, ReceiveDateTime = Day });
                var config = pm.GetEntities<QBD_Config>(QueryStrategy.CacheOnly).Single();
                config.SyncPayments = true;
                // Both values come back through the config dialog's property object, which shows
                // that the dialog loads the stored configuration.
                config.LastSyncBillTime = Day.AddDays(-3);
            }))
            {
                // Cancelling the sign-in prompt ends the attempt, and the only message is the
                // access refusal.
                var denied = Ui.Run(() => started.Call("btnConfig_Click", null, EventArgs.Empty), form => Press(form, "Cancel"));
                Assert.Equal(new[] { "This user does not have access to this function." }, denied);

                // The path Get Access should report once a company file sits there, under the
                // test's own folder.
                var open = Path.Combine(started.Folder, "Data", "QBCompany.xml");
                var cwd = Environment.CurrentDirectory;
                object[] shown = null, closed = null, accessed = null;
                try
                {
                    // The dialog runs with the test folder as working directory; finally restores
                    // the old one so later tests are not affected.
                    Environment.CurrentDirectory = started.Folder;
                    var messages = Ui.Run(() => started.Call("btnConfig_Click", null, EventArgs.Empty), form =>
                    {
                        // The prompt comes first and is passed with OK; every later call gets the
                        // config dialog itself.
                        if (form is SecurityOverridePrompt) { Press(form, "OK"); return; }
                        var props = Started.Field<QBCredConfigProperties>(form, "_qBCredConfigProperties");
                        // Taken before any button is pressed, so it holds what the dialog loaded.
                        shown = new object[] { props.QbYear?.Name, props.Version, props.QbPath, props.SyncPayments, props.LastSyncBillTime };
                        // QuickBooks has no company open: the configured path stays.
                        Click(form, "btnGetAccess");
                        closed = new object[] { props.QbPath, props.Message };
                        Directory.CreateDirectory(Path.GetDirectoryName(open));
                        // Copying the company file into place makes the second Get Access succeed
                        // and switch the path to the copy.
                        File.Copy(started.CompanyFile, open);
                        Click(form, "btnGetAccess");
                        accessed = new object[] { props.QbPath, props.Message };
                        // Both edits go through the grid's selected object, so they reach the
                        // properties that Save writes.
                        Edit(Started.Field<PropertyGrid>(form, "propQbCredConfig"), "BillSyncInvoiceNumAsRefNum", true);
                        Edit(Started.Field<PropertyGrid>(form, "propQbCredConfig"), "LastSyncBillTime", (DateTime?)Day.AddDays(-1));
                        Click(form, "btnSave");
                    });
                    Assert.Empty(messages);
                }
                finally
                {
                    Environment.CurrentDirectory = cwd;
                }

                Assert.Equal(new object[] { "2019", "13.0", started.CompanyFile, true, Day.AddDays(-3) }, shown);
                Assert.Equal(new object[] { started.CompanyFile, "Could Not Connect To QuickBooks" }, closed);
                // Get Access reports the copied file and the message Done.
                Assert.Equal(new object[] { open, "Done" }, accessed);
                var saved = started.Saved<QBD_Config>().Single();
                // The saved path is the one Get Access found, so the bill step below writes into
                // the copy.
                Assert.Equal(open, saved.Path);
                Assert.True(saved.BillSyncInvoiceNumAsRefNum);
                Assert.Equal(Day.AddDays(-1), saved.LastSyncBillTime);

                // INV7 as RefNumber shows that the saved BillSyncInvoiceNumAsRefNum took effect.
                started.Call("SyncBillStart");
                var bill = CompanyRows(open, "Txn").Single(t => (string)t["TxnType"] == "Bill");
                Assert.Equal("INV7", bill["RefNumber"]);
            }
        }

        [Fact]
        public void MappingDialogPullsListsKeepsTenderModesApartAndSavesForTheJournal()
        {
            using (var started = new Started(pm =>
            {
                // Removed from the store's account copies, so that pulling accounts has one to
                // bring back.
                pm.GetEntities<QB_AccountMaster>(QueryStrategy.DataSourceThenCache).Single(a => a.Name == "Store Card").Delete();
                // A vendor copy already in the store appears in the lists before any pull.
                pm.AddEntity(new QB_VendorMaster { Id = 1, CompanyCode = 1, CustomerDId = "80000030-1001", DisplayName = "Acme Supply" });
                pm.AddEntity(new viewQuickBooksStoreDailySummary { PkId = 501, CompanyCode = 1, EndDate = Day.ToString(), StoreName = "Main Street", TransactionSubTotal = 100m, Tax = 8.25m, CostOfGoodsSold = 40m, TransactionTotal = 108.25m });
                pm.AddEntity(new viewQuickBooksTender { Id = 1, CompanyCode = 1, TenderTimeStamp = Day.AddHours(10), StoreName = "Main Street", TenderType = "CASH", Amount = 108.25m });
                // Two days back, so the day's summary and tender are due for the journal run at
                // the end.
                pm.GetEntities<QBD_Config>(QueryStrategy.CacheOnly).Single().LastSyncInvoiceTime = Day.AddDays(-1);
            }))
            {
                // Item names across the account, item, tax code and vendor type lists, read before
                // and after the pulls.
                string[] Lists() => new[] { MapAccountService.GetTypeList().Cast<QbFilterType>(), MapItemService.GetTypeList(), MapTaxCodeService.GetTypeList(), MapVendorService.GetTypeList() }
                    .SelectMany(l => l.Select(i => i.Name)).ToArray();
                string[] before = null, after = null;
                object[] breakdownOn = null, lumpSumOn = null;
                var messages = Ui.Run(() => started.Call("btnEditMappings_Click", null, EventArgs.Empty), form =>
                {
                    if (form is SecurityOverridePrompt) { Press(form, "OK"); return; }
                    before = Lists();
                    Click(form, "btnGetAccounts");
                    Click(form, "btnGetItems");
                    Click(form, "btnGetTaxCodes");
                    after = Lists();
                    var grid = Started.Field<PropertyGrid>(form, "propQbMappingConfig");
                    var props = Started.Field<QBCredMappingProperties>(form, "_properties");
                    // Turning breakdown on clears lump sum and the general tender accounts. The
                    // cash pair set just after it is kept.
                    Edit(grid, "TendersSendBreakdown", true);
                    Edit(grid, "CashCreditAccount", "80000008-1001");
                    Edit(grid, "CashDebitAccount", "80000001-1001");
                    breakdownOn = new object[] { props.TendersSendLumpSum, props.TendersAccount, props.TendersDebitAccount, props.CashCreditAccount };
                    // Turning lump sum on clears breakdown and the cash pair again.
                    Edit(grid, "TendersSendLumpSum", true);
                    lumpSumOn = new object[] { props.TendersSendBreakdown, props.CashCreditAccount, props.CashDebitAccount };
                    // Breakdown and the cash pair are set once more, so the saved configuration
                    // holds the breakdown.
                    Edit(grid, "TendersSendBreakdown", true);
                    Edit(grid, "CashCreditAccount", "80000008-1001");
                    Edit(grid, "CashDebitAccount", "80000001-1001");
                    Click(form, "btnSave");
                });
                Assert.Empty(messages);
                Assert.Contains("Acme Supply", before);
                // Except keeps first-appearance order: the pulls add back Store Card and two tax
                // entries.
                Assert.Equal(new[] { "Store Card", "State Tax", "TAX" }, after.Except(before));
                Assert.Equal(new object[] { false, "", "", "80000008-1001" }, breakdownOn);
                Assert.Equal(new object[] { false, "", "" }, lumpSumOn);
                var saved = started.Saved<QBD_Config>().Single();
                // The general tender accounts stay empty and the cash pair is saved.
                Assert.Equal(new[] { "", "", "80000008-1001", "80000001-1001" }, new[] { saved.TendersAccountId, saved.TendersCounterAccountId, saved.CashCreditAccountId, saved.CashDebitAccountId });

                // The next journal sync (from 5 AM on) posts the cash tenders to the new pair.
                started.Call("StartProcessJournal");
                // Side, account and amount of each journal line in written order. Skip(5) passes
                // over the lines written before the cash tender's.
                var lines = CompanyRows(started.CompanyFile, "TxnLine").Select(r => $"{r["Side"]} {r["AccountRef"]} {r["Amount"]}").ToList();
                // Before that hour the step writes nothing, so the table may be empty.
                if (DateTime.Now.Hour >= 5) Assert.Equal(new[] { "Credit 80000008-1001 108.25", "Debit 80000001-1001 108.25" }, lines.Skip(5));
                else Assert.Empty(lines);
            }
        }

        [Fact]
        public void SyncHistoryListsTheDaysRowsAndResendsAJournalAndABill()
        {
            using (var started = new Started(pm =>
            {
                pm.AddEntity(new viewQuickBooksStoreDailySummary { PkId = 501, CompanyCode = 1, EndDate = Day.ToString(), StoreName = "Main Street", TransactionSubTotal = 100m, Tax = 8.25m, CostOfGoodsSold = 40m, TransactionTotal = 108.25m });
                pm.AddEntity(new viewQuickBooksTender { Id = 1, CompanyCode = 1, TenderTimeStamp = Day.AddHours(10), StoreName = "Main Street", TenderType = "CASH", Amount = 108.25m });
                // Another store's tenders of the day stay out of this store's entry.
                pm.AddEntity(new viewQuickBooksTender { Id = 2, CompanyCode = 1, TenderTimeStamp = Day.AddHours(11), StoreName = "Second Street", TenderType = "CASH", Amount = 7m });
                pm.AddEntity(new viewQuickBooksReceiving { Id = 701, CompanyCode = 1, Vendor = "Acme Supply", StoreName = "Main Street", ReceivingNum = "R701", TotalCost = 50m, ReceiveDateTime = Day });
                // Ten days old, outside the history dialog's default dates, so the grid lists only
                // 501 and 701.
                pm.AddEntity(new QB_SyncHistory { Id = 90, CompanyCode = 1, CreateDate = DateTime.Today.AddDays(-10), PkId = "OLD", Type = "Invoice" });
                pm.GetEntities<QBD_Config>(QueryStrategy.CacheOnly).Single().LastSyncBillTime = Day.AddDays(-1);
            }))
            {
                var summary = started.Pm.GetEntities<viewQuickBooksStoreDailySummary>(QueryStrategy.CacheOnly).Single();
                // Sends the day's journal through SyncJournal with a view model of the summary;
                // the bill step then sends receiving 701.
                started.Call("SyncJournal", new EntityServices.ViewModels.viewQuickBooksStoreDailySummaryViewModel(summary));
                started.Call("SyncBillStart");
                // The day and the receiving change after they were sent.
                summary.TransactionSubTotal = 120m; summary.Tax = 9.90m; summary.TransactionTotal = 129.90m;
                // The tender follows the day's new total.
                started.Pm.GetEntities<viewQuickBooksTender>(QueryStrategy.CacheOnly).Single(t => t.Id == 1).Amount = 129.90m;
                started.Pm.GetEntities<viewQuickBooksReceiving>(QueryStrategy.CacheOnly).Single().TotalCost = 65m;
                Assert.True(started.Pm.SaveChanges().Ok);

                object[] listed = null;
                var messages = Ui.Run(() => started.Call("btnSyncHistory_Click", null, EventArgs.Empty), form =>
                {
                    var grid = Started.Field<GridControl>(form, "gcSyncHistory");
                    listed = Column(grid, "colPkId");
                    // Focusing a row by its type picks the document that its button resends.
                    Focus(grid, "colType", "JournalEntry");
                    // Resends the journal with the changed totals.
                    Click(form, "btnUpdateStoreSummary");
                    Focus(grid, "colType", "Bill");
                    // Resends the bill at its new cost.
                    Click(form, "btnQueryBill");
                    form.Close();
                });
                Assert.Empty(messages);
                Assert.Equal(new object[] { "501", "701" }, listed);
                var sent = CompanyRows(started.CompanyFile, "Txn").Select(t => $"{t["TxnType"]} {t["TotalAmount"]}");
                // Each document appears once, so both resends changed the existing ones instead of
                // adding new ones.
                Assert.Equal(new[] { "JournalEntry 299.80", "Bill 65.00" }, sent);
                // The sales credit now carries the new subtotal, 120.00.
                Assert.Contains(CompanyRows(started.CompanyFile, "TxnLine"), l => $"{l["Side"]} {l["AccountRef"]} {l["Amount"]}" == "Credit 80000006-1001 120.00");
                // Each resend adds its own entry after the three original ones (the old invoice,
                // the journal and the bill).
                Assert.Equal(new[] { "Invoice", "JournalEntry", "Bill", "JournalEntry Modify", "Bill Update" }, started.Saved<QB_SyncHistory>().Select(h => h.Type));
            }
        }

        [Fact]
        public void ErrorLogListsTheErrorsOfTheChosenDates()
        {
            using (var started = new Started(pm =>
            {
                pm.AddEntity(new QB_ErrorLog { Id = 1, CompanyCode = 1, PkId = "R1", Operation = "Bill", Error = "Vendor Error: none", Date = DateTime.Now.AddHours(-1) });
                // Six days old: outside the default dates, inside a week.
                pm.AddEntity(new QB_ErrorLog { Id = 2, CompanyCode = 1, PkId = "R2", Operation = "Bill", Error = "Item Error: none", Date = DateTime.Today.AddDays(-6) });
            }))
            {
                object[] recent = null, week = null;
                Ui.Run(() => started.Call("btnErrorLog_Click", null, EventArgs.Empty), form =>
                {
                    var grid = Started.Field<GridControl>(form, "gcErrorLog");
                    // The default start date lists only the error from an hour ago.
                    recent = Column(grid, "colPkId");
                    Started.Field<DateEdit>(form, "dateStart").DateTime = DateTime.Today.AddDays(-7);
                    Click(form, "btnRefreshErrorLog");
                    // With the start moved a week back, both errors are listed, oldest first.
                    week = Column(grid, "colPkId");
                    Click(form, "btnClose");
                });
                Assert.Equal(new object[] { "R1" }, recent);
                Assert.Equal(new object[] { "R2", "R1" }, week);
            }
        }

        [Fact]
        public void ArRecordsPushTheSelectedOneOnceAndEveryVisibleOne()
        {
            using (var started = new Started(pm =>
            {
                pm.AddEntity(Ar(1, "INV1001", 0m, 75m, Day));
                var payment = Ar(2, "PAY1002", 50m, 0m, Day);
                payment.ArInvoiceBlob = "<QbArInvoice><ArInvoiceInfo><QbArInvoiceInfo><Id>INV1001</Id><Amount>50</Amount></QbArInvoiceInfo></ArInvoiceInfo></QbArInvoice>";
                pm.AddEntity(payment);
                // 20 days back, outside the default filter.
                pm.AddEntity(Ar(3, "INV0900", 0m, 20m, Day.AddDays(-20)));
            }))
            {
                var form = started.Form;
                // Set on the main form before the dialog opens, so the invoice goes out due 30
                // days after its date.
                Started.Field<CheckEdit>(form, "chkArDue30Days").Checked = true;
                object[] listed = null, syncedShown = null;
                string progress = null;
                var messages = Ui.Run(() => started.Call("btnViewArRecords_Click", null, EventArgs.Empty), dialog =>
                {
                    var grid = Started.Field<GridControl>(dialog, "gcArData");
                    Click(dialog, "btnApplyFilters");
                    listed = Column(grid, "colTransactionNumber");
                    Focus(grid, "colTransactionNumber", "INV1001");
                    // The first push asks to sync the unsynced invoice, then reports success.
                    Click(dialog, "btnPushSelected");
                    // The grid now marks INV1001 as synced, and PAY1002 not yet.
                    syncedShown = Column(grid, "colIsSynced");
                    // Pushed again, the invoice goes as an update.
                    Click(dialog, "btnPushSelected");
                    // Sends both visible rows: INV1001 once more as an update, and PAY1002 as a
                    // payment.
                    progress = PushVisible(dialog);
                    Click(dialog, "btnClose");
                });
                Assert.Equal(new object[] { "INV1001", "PAY1002" }, listed);
                Assert.Equal(new object[] { true, false }, syncedShown);
                Assert.Equal("Item 2 of 2", progress);
                // Push Visible asks nothing and shows no result per record, only its end.
                Assert.Equal(new[] { "This Invoice for amount 75 is not recorded as synced. Sync Now?", "Invoice Sync Successful", "Invoice Update Sync Successful.",
                    "Sync Complete" }, messages);
                // Sent once, then updated; due 30 days out (AR Due 30 Days).
                var sent = CompanyRows(started.CompanyFile, "Txn").Select(t => $"{t["TxnType"]} {t["Memo"]} {t["DueDate"]}");
                // The payment has no due date, so its line ends after the memo.
                Assert.Equal(new[] { $"Invoice INV1001 {Day.AddDays(30):yyyy-MM-dd}", "ReceivePayment PAY1002 " }, sent);
                // The first send, the two updates, then the payment.
                Assert.Equal(new[] { "Invoice", "Invoice Update", "Invoice Update", "Payment" }, started.Saved<QB_SyncHistory>().Select(h => h.Type));
            }
        }

        /// <summary>
        /// Any positive payment makes a Payment; anything else makes a Sale.
        /// </summary>
        static viewQuickBooksCustomerAr Ar(long id, string number, decimal payments, decimal charges, DateTime day) =>
            new viewQuickBooksCustomerAr { Id = id, CompanyCode = 1, TransactionNumber = number, TransactionType = payments > 0 ? "Payment" : "Sale", StoreName = "Main Street",
                EndDate = day.AddHours(10), ArPayments = payments, ArCharges = charges, CustomerFirstName = "Jane", CustomerLastName = "Doe", CustomerFullName = "Jane Doe", CustomerPhone = "555-0100" };

        [Fact]
        public void ReceivingsPushTheSelectedOneAndEveryVisibleOneAsBillsOrCredits()
        {
            using (var started = new Started(pm =>
            {
                pm.AddEntity(new viewQuickBooksReceiving { Id = 701, CompanyCode = 1, Vendor = "Acme Supply", StoreName = "Main Street", ReceivingNum = "R701", TotalCost = 50m, ReceiveDateTime = Day });
                // A negative cost goes as a vendor credit of 12.00.
                pm.AddEntity(new viewQuickBooksReceiving { Id = 702, CompanyCode = 1, Vendor = "Acme Supply", StoreName = "Main Street", ReceivingNum = "R702", TotalCost = -12m, ReceiveDateTime = Day });
                // 20 days back, outside the default filter.
                pm.AddEntity(new viewQuickBooksReceiving { Id = 703, CompanyCode = 1, Vendor = "Acme Supply", StoreName = "Main Street", ReceivingNum = "R703", TotalCost = 30m, ReceiveDateTime = Day.AddDays(-20) });
            }))
            {
                object[] listed = null;
                string progress = null;
                var messages = Ui.Run(() => started.Call("btnViewReceiving_Click", null, EventArgs.Empty), dialog =>
                {
                    var grid = Started.Field<GridControl>(dialog, "gcReceivingData");
                    Click(dialog, "btnApplyFilters");
                    listed = Column(grid, "colReceivingNum");
                    Focus(grid, "colReceivingNum", "R701");
                    Click(dialog, "btnPushSelected");
                    // Pressed again while the push runs, Push Visible leaves that push alone.
                    var worker = Started.Field<BackgroundWorker>(dialog, "bgwManualSync");
                    ProgressChangedEventHandler again = null;
                    // The handler removes itself at the first progress report, so the extra click
                    // happens once, while the worker is busy.
                    again = (s, e) => { worker.ProgressChanged -= again; Click(dialog, "btnPushVisible"); };
                    worker.ProgressChanged += again;
                    progress = PushVisible(dialog);
                    Click(dialog, "btnClose");
                });
                Assert.Equal(new object[] { "R701", "R702" }, listed);
                Assert.Equal("Item 2 of 2", progress);
                // Only one Sync Complete appears, so the click made during the push started no
                // second one.
                Assert.Equal(new[] { "This Bill for amount 50 is not recorded as synced. Sync Now?", "Bill Sync Successful", "Sync Complete" }, messages);
                var sent = CompanyRows(started.CompanyFile, "Txn").Select(t => $"{t["TxnType"]} {t["RefNumber"]} {t["TotalAmount"]}");
                // R701 appears once although both the selected push and Push Visible included it.
                Assert.Equal(new[] { "Bill R701 50.00", "VendorCredit R702 12.00" }, sent);
                Assert.Equal(new[] { "701", "702" }, started.Saved<QB_SyncHistory>().Where(h => h.Type == "Bill").Select(h => h.PkId));
            }
        }

        // ---- helpers: the user at the dialogs ----

        /// <summary>Presses the button of a dialog that has the given text (the sign-in prompt's OK or Cancel).</summary>
        static void Press(Form form, string text) =>
            form.Controls.OfType<Button>().Single(b => b.Text == text).PerformClick();

        /// <summary>Clicks a dialog's button by its field name.</summary>
        static void Click(Form form, string button) => Started.Field<Button>(form, button).PerformClick();

        /// <summary>Edits a row of a property grid through the row the grid shows, as its editor does.</summary>
        static void Edit(PropertyGrid grid, string property, object value)
        {
            var rows = grid.SelectedObject;
            // Setting through the property descriptors runs the same setters the grid's editor
            // would, so setters that clear related options take effect.
            TypeDescriptor.GetProperties(rows)[property].SetValue(rows, value);
        }

        /// <summary>Focuses the grid row whose cell in the column shows the value.</summary>
        static void Focus(GridControl grid, string column, object value) =>
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(r => Equals(r.Cells[column].Value, value)).Cells[column];

        /// <summary>Pushes every visible row and waits for the push to end; returns the last progress shown.</summary>
        static string PushVisible(Form dialog)
        {
            Click(dialog, "btnPushVisible");
            // DoEvents lets the worker's progress and completion events run on this thread;
            // without it the wait could hang.
            var worker = Started.Field<BackgroundWorker>(dialog, "bgwManualSync");
            while (worker.IsBusy) Application.DoEvents();
            // Read once the worker has ended, so it is the last progress text, such as "Item 2 of
            // 2" for two rows.
            return Started.Field<DevExpress.XtraWaitForm.ProgressPanel>(dialog, "progressPanel1").Description;
        }

        static object[] Column(GridControl grid, string column) =>
            grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[column].Value).ToArray();

        static DataRow[] CompanyRows(string file, string table)
        {
            var ds = new DataSet();
            ds.ReadXml(file);
            // A missing table, as when nothing was sent, gives an empty array instead of null.
            return ds.Tables[table]?.Rows.Cast<DataRow>().ToArray() ?? new DataRow[0];
        }
    }
}
