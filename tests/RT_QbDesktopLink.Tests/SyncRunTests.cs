using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RT2_5.Models;
using Xunit;

namespace RT_QbDesktopLink.Tests
{
    /// <summary>The sync timer of the main window: the enabled hours and the run on the worker.</summary>
    public class SyncRunTests
    {
        static readonly string[] Steps =
        {
            "Starting QB Sync Check", "Starting Journal Sync", "Starting AR Sync", "Starting Bill Sync", "Starting AR Payment Pull",
            "Starting AR Unpaid Invoice Pull", "Starting Bill Payments Pull", "Sync Complete",
        };

        /// <summary>
        /// The window as a finished Load leaves it, with Run QB Sync on and the enabled hours set (null: not used).
        /// </summary>
        static void SyncOn(Started started, long? start = null, long? end = null)
        {
            var form = started.Form;
            Started.Field<CheckEdit>(form, "chkRunQbSync").Checked = true;
            Started.Field<CheckEdit>(form, "chkEnabledHours").Checked = start != null;
            Started.Field<LookUpEdit>(form, "lookupEnabledStart").EditValue = start ?? 0L;
            Started.Field<LookUpEdit>(form, "lookupEnabledEnd").EditValue = end ?? 0L;
        }

        /// <summary>
        /// One tick of the sync timer, with the window's messages pumped until the run it started (if any) has
        /// finished. Returns what the last-sync label showed, each with whether the Config button was enabled.
        /// </summary>
        static List<(string text, bool buttons)> Tick(Started started)
        {
            var form = started.Form;
            var label = Started.Field<LabelControl>(form, "lblLastSync");
            var button = Started.Field<Control>(form, "btnConfig");
            var worker = Started.Field<BackgroundWorker>(form, "bgwQbSync");
            var shown = new List<(string, bool)>();
            var done = false;
            label.TextChanged += (s, e) => shown.Add((label.Text, button.Enabled));
            worker.RunWorkerCompleted += (s, e) => done = true;

            Started.Invoke(form, "timerSync_Tick", form, EventArgs.Empty);

            var until = DateTime.Now.AddMinutes(1);
            var running = worker.IsBusy;
            while (running && !done && DateTime.Now < until)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(!running || done, "the run did not finish");
            return shown;
        }

        [Fact]
        public void ATickRunsEveryStepOnTheWorkerAndShowsItsProgress()
        {
            using (var started = new Started(pm => pm.AddEntity(new viewQuickBooksReceiving
            {
                Id = 101, CompanyCode = 1, Vendor = "Acme Supply", StoreName = "Main Street", ReceivingNum = "101", TotalCost = 40m,
                ReceiveDateTime = DateTime.Today.AddHours(-3),
            })))
            {
                SyncOn(started);
                var configBefore = Started.Field<object>(started.Form, "_configVM");

                var shown = Tick(started);

                Assert.Equal(Steps, shown.Select(s => s.text).Where(Steps.Contains));
                Assert.Contains("Starting Bill Sync 1 of 1", shown.Select(s => s.text));
                Assert.All(shown.Take(shown.Count - 1), s => Assert.False(s.buttons));
                var last = shown.Last();
                Assert.True(DateTime.TryParse(last.text, out var time) && time > DateTime.Now.AddMinutes(-1), last.text);
                Assert.True(last.buttons);
                Assert.True(Started.Field<System.Windows.Forms.Timer>(started.Form, "timerSync").Enabled);

                var company = new DataSet();
                company.ReadXml(started.CompanyFile);
                Assert.Single(company.Tables["Txn"].Select("TxnType = 'Bill' AND RefNumber = '101'"));
                var config = Started.Field<object>(started.Form, "_configVM");
                Assert.NotSame(configBefore, config);
                Assert.Same(config, GlobalQB.Instance.ConfigVM);
            }
        }

        /// <summary>Windows around the current hour h (start and end as offsets from h): most wrap past midnight.</summary>
        [Theory]
        [InlineData(0, 1, true)]
        [InlineData(1, 2, false)]
        [InlineData(-1, 1, true)]
        [InlineData(1, 0, false)]
        [InlineData(0, -1, true)]
        [InlineData(-2, -1, false)]
        public void ATickRunsOnlyInsideTheEnabledHours(int startOffset, int endOffset, bool runs)
        {
            using (var started = new Started())
            {
                var hour = DateTime.Now.Hour;
                SyncOn(started, (hour + 24 + startOffset) % 24, (hour + 24 + endOffset) % 24);

                var shown = Tick(started);

                Assert.Equal(runs, shown.Any());
                Assert.True(Started.Field<System.Windows.Forms.Timer>(started.Form, "timerSync").Enabled);
            }
        }
    }
}
