using System;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RT_QbDesktopLink.Properties;
using Xunit;

namespace RT_QbDesktopLink.Tests
{
    public class MainWindowTests
    {
        static EventHandler Handler(MainForm form, string name) =>
            (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), form, typeof(MainForm).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic));

        /// <summary>The settings' effect on the timer; how a tick applies the enabled hours is SyncRunTests'.</summary>
        [Fact]
        public void SettingsDriveTheTimerAndAreKeptForTheNextStart()
        {
            using (var started = new Started())
            {
                var form = started.Form;
                var timer = Started.Field<Timer>(form, "timerSync");
                Started.Field<CheckEdit>(form, "chkRunQbSync").Checked = true;
                Assert.True(timer.Enabled);
                Started.Field<SpinEdit>(form, "spinInterval").Value = 7.6m;
                Assert.Equal(7 * 60 * 1000, timer.Interval);
                Started.Field<CheckEdit>(form, "chkArDue30Days").Checked = true;
                Started.Field<CheckEdit>(form, "chkEnabledHours").Checked = true;
                Started.Field<LookUpEdit>(form, "lookupEnabledStart").EditValue = 22L;
                Started.Field<LookUpEdit>(form, "lookupEnabledEnd").EditValue = 6L;

                // Reloaded, the settings are what the next start reads.
                Settings.Default.Reload();
                Assert.Equal(new object[] { true, 7, true, true, 22L, 6L }, new object[] { Settings.Default.RunQbSync, Settings.Default.SyncIntervalMinutes,
                    Settings.Default.ArDue30Days, Settings.Default.UseEnabledHours, Settings.Default.EnabledHoursStart, Settings.Default.EnabledHoursEnd });

                Started.Field<CheckEdit>(form, "chkRunQbSync").Checked = false;
                Assert.False(timer.Enabled);
                Settings.Default.Reload();
                Assert.False(Settings.Default.RunQbSync);
            }
        }

        [Fact]
        public void MinimizingHidesTheWindowToTheTrayAndADoubleClickBringsItBack()
        {
            using (var started = new Started())
            {
                var form = started.Form;
                // Load itself stops at the licence; Started has run its steps behind it.
                form.Load -= Handler(form, "MainForm_Load");

                // Xvfb runs no window manager to minimize and restore the window and raise Resize, so the test raises it
                // where one would.
                var resize = Handler(form, "MainForm_Resize");
                form.Resize -= resize;
                var tray = Started.Field<NotifyIcon>(form, "notifyIcon1");
                // A sync's progress shows in the label, longer than a tray tooltip takes.
                Started.Field<LabelControl>(form, "lblLastSync").Text = "Starting Bill Sync 12 of 240 for Main Street and Second Street";
                form.WindowState = FormWindowState.Minimized;
                resize(form, EventArgs.Empty);
                Assert.True(tray.Visible);
                Assert.False(form.Visible);
                started.Call("notifyIcon1_MouseDoubleClick", tray, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
                resize(form, EventArgs.Empty);
                Assert.True(form.Visible);
                Assert.False(tray.Visible);
            }
        }
    }
}
