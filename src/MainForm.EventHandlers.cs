/*
 * Event handlers for the QuickBooks link's main form. The settings checkboxes and enabled-hours
 * lookups stop the sync timer, save their value to user settings, and restart the timer only while
 * chkRunQbSync is checked. The timer drives bgwQbSync, whose DoWork runs the sync steps in a fixed
 * order off the UI thread and reports step names to lblLastSync. On completion it resets the
 * persistence manager, reloads the QB config, unlocks the UI and restarts the timer. Other
 * handlers open modal dialogs and move the window between the taskbar and the tray icon.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using EntityServices.Services;
using RT2_5.Models;
using RT_QbDesktopLink.Properties;
using QBDCls;
using RT_CoreUi.Forms;
using RT_QbDesktopLink.ViewModels;

namespace RT_QbDesktopLink
{
    public partial class MainForm : XtraForm
    {
        /// <summary>
        /// The timer is stopped before the setting is saved, so no tick can start a sync while the
        /// value changes. Unchecking leaves the timer stopped.
        /// </summary>
        private void chkRunQbSync_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                timerSync_Stop();
                Properties.Settings.Default.RunQbSync = chkRunQbSync.Checked;
                Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
            // This check sits outside the try, so the timer restarts even when saving the setting
            // throws.
            if(chkRunQbSync.Checked)
                timerSync_Start();
        }

        private void chkArDue30Days_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                timerSync_Stop();
                Properties.Settings.Default.ArDue30Days = chkArDue30Days.Checked;
                Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
            // This tests chkRunQbSync, not chkArDue30Days, so toggling this box never starts a
            // stopped timer.
            if (chkRunQbSync.Checked)
                timerSync_Start();
        }



        /// <summary>
        /// Called from bgwQbSync_DoWork on a worker thread, so progress reaches the UI only through
        /// ReportProgress. MainMessagePump is subscribed to GlobalQB messages for this run only and
        /// removed at the end, so repeated runs do not stack handlers.
        /// </summary>
        private void RunQuickBooksApiSync()
        {
            GlobalQB.Instance.SendMessage += MainMessagePump;
            // The percentage is always 0. Only the text is used, becoming lblLastSync's text in
            // bgwQbSync_ProgressChanged.
            bgwQbSync.ReportProgress(0, "Starting QB Sync Check");
            string syncLog = "Starting QB Sync Check";
            try
            {
                //Perform the QuickBooks sync if enabled
                {
                    // Without a usable credential no step runs, and only the "No QB Config Found"
                    // note is added to the log text.
                    if (qbCredential != null && !qbCredential.IsNullEntity)
                    {
                        {
                            bgwQbSync.ReportProgress(0, "Starting Journal Sync");
                            LogTrace(methodName: "StartSync", message: "Starting Journal Sync", setting: Settings.Default.LoggingLevel);
                            // The pushes (journal, AR, bills) run before the pulls (payments,
                            // unpaid invoices, bill payments). Each step returns text that is
                            // appended to syncLog. An exception in any step skips every later
                            // step, but the text gathered so far is still logged after the catch.
                            syncLog += StartProcessJournal();
                            bgwQbSync.ReportProgress(0, "Starting AR Sync");
                            LogTrace(methodName: "StartSync", message: "Starting AR Sync", setting: Settings.Default.LoggingLevel);
                            syncLog += SyncPaymentsProcessStart();
                            bgwQbSync.ReportProgress(0, "Starting Bill Sync");
                            LogTrace(methodName: "StartSync", message: "Starting Bill Sync", setting: Settings.Default.LoggingLevel);
                            syncLog += SyncBillStart();
                            bgwQbSync.ReportProgress(0, "Starting AR Payment Pull");
                            LogTrace(methodName: "StartSync", message: "Starting AR Payment Pull", setting: Settings.Default.LoggingLevel);
                            syncLog += SyncGetPayments();
                            bgwQbSync.ReportProgress(0, "Starting AR Unpaid Invoice Pull");
                            LogTrace(methodName: "StartSync", message: "Starting AR Unpaid Invoice Pull", setting: Settings.Default.LoggingLevel);
                            syncLog += SyncGetUnpaidInvoices();
                            bgwQbSync.ReportProgress(0, "Starting Bill Payments Pull");
                            LogTrace(methodName: "StartSync", message: "Starting Bill Payments Pull", setting: Settings.Default.LoggingLevel);
                            syncLog += SyncPushQbBillPayments();
                            bgwQbSync.ReportProgress(0, "Sync Complete");
                            LogTrace(methodName: "StartSync", message: "Sync Complete", setting: Settings.Default.LoggingLevel);
                        }
                    }
                    else
                    {
                        syncLog += Environment.NewLine + "No QB Config Found";
                        LogTrace(methodName: "StartSync", message: "No QB Config Found", setting: Settings.Default.LoggingLevel);
                    }
                }
                    
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
            finally
            {
                // Sessions are closed whether the steps finished or threw.
                HelpClass.CloseAllSessions();
            }
            // The whole run's accumulated text is written as a single trace entry.
            LoggingService.Instance.LogTrace(syncLog, setting: Settings.Default.LoggingLevel);
            GlobalQB.Instance.SendMessage -= MainMessagePump;
        }

        private void spinInterval_ValueChanged(object sender, EventArgs e)
        {
            SetSyncInterval();
        }

        

        /// <summary>
        /// The decimal spin value is truncated to whole minutes, then converted to milliseconds.
        /// For example, 2.7 becomes 2 minutes, 120 seconds and 120000 ms. The int product only fits
        /// up to 35791 minutes. The setting is saved after the timer assignment, so if that
        /// assignment throws, the saved minutes stay unchanged.
        /// </summary>
        private void SetSyncInterval()
        {
            try
            {
                int intervalMinutes = Convert.ToInt32(Math.Truncate(spinInterval.Value));
                int intervalSeconds = (intervalMinutes * 60);
                int intervalMilliseconds = intervalSeconds * 1000;
                timerSync.Interval = intervalMilliseconds;
                Properties.Settings.Default.SyncIntervalMinutes = intervalMinutes;
                Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        private void bgwQbSync_DoWork(object sender, DoWorkEventArgs e)
        {
            // DoWork has no handling of its own; RunQuickBooksApiSync catches and logs its own
            // exceptions.
            LogTrace(methodName: "bgwQbSync", message: "Start DoWork", setting: Settings.Default.LoggingLevel);
            RunQuickBooksApiSync();
        }



        private void bgwQbSync_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // UserState holds the step-name string passed to ReportProgress in
            // RunQuickBooksApiSync.
            lblLastSync.Text = e.UserState.ToString();
        }

        /// <summary>
        /// Runs after DoWork returns. The persistence manager is reset before the config is
        /// reloaded, so the next run starts from fresh state.
        /// </summary>
        private void bgwQbSync_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            LogTrace(methodName: "bgwQbSync", message: "Start RunWorkerCompleted", setting: Settings.Default.LoggingLevel);
            try
            {
                ResetPersistenceManager();
                LoadQBDConfig();
                UnlockUI();
                // The completion timestamp replaces the last progress message ("Sync Complete").
                lblLastSync.Text = DateTime.Now.ToString();
                notifyIcon1.Text = this.Text + Environment.NewLine + "Last Sync: " + lblLastSync.Text;
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
            // Restarting sits outside the try, so a failed reload still lets the timer resume
            // while sync is enabled.
            if (chkRunQbSync.Checked)
            {
                timerSync_Start();
            }
            else
            {
                LogTrace(methodName: "bgwQbSync", message: "RunQbSync is unchecked, cannot restart timer.", setting: Settings.Default.LoggingLevel);
            }
        }

        private void btnSyncHistory_Click(object sender, EventArgs e)
        {
            // The timer stays stopped while the modal history form is open and restarts afterwards
            // only if sync is enabled. An OK result triggers no action.
            timerSync_Stop();

            try
            {
                using (QBDesktopClasses.QbSyncHistoryForm f = new QBDesktopClasses.QbSyncHistoryForm())
                {
                    if (f.ShowDialog() == DialogResult.OK)
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }

            if (chkRunQbSync.Checked)
            {
                timerSync_Start();
            }
        }


        private void btnErrorLog_Click(object sender, EventArgs e)
        {
            // Same stop, show and restart pattern as the sync history button, for the error log
            // form.
            timerSync_Stop();

            try
            {
                using (QBDesktopClasses.QBErrorLogForm f = new QBDesktopClasses.QBErrorLogForm())
                {
                    if (f.ShowDialog() == DialogResult.OK)
                    {

                    }
                }
            }
            catch(Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }

            if (chkRunQbSync.Checked)
            {
                timerSync_Start();
            }
        }

        private void MainForm_Resize(object sender, EventArgs e)
        {
            // _loadDone guards the tray icon from being touched before the form has finished
            // loading.
            if (_loadDone)
            {
                notifyIcon1.BalloonTipTitle = this.Text;
                notifyIcon1.BalloonTipText = lblLastSync.Text;
                // The tray tooltip takes at most 63 characters.
                var tip = this.Text + Environment.NewLine + "Last Sync: " + lblLastSync.Text;
                // For example, a 40-character title, the newline, "Last Sync: " (11) and a
                // 19-character timestamp make 71 characters, which is cut to 63.
                notifyIcon1.Text = tip.Length > 63 ? tip.Substring(0, 63) : tip;
                // Minimizing hides the form and leaves only the tray icon. Returning to Normal
                // hides the icon. Maximized changes neither.
                if (FormWindowState.Minimized == this.WindowState)
                {
                    notifyIcon1.Visible = true;
                    this.Hide();
                }
                else if (this.WindowState == FormWindowState.Normal)
                {
                    notifyIcon1.Visible = false;
                }
            }
        }

        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Show comes first so the form is visible again. Setting Normal then raises Resize,
            // which hides the tray icon.
            this.Show();
            this.WindowState = FormWindowState.Normal;
        }

        private void NotifyIcon1_BalloonTipShown(object sender, EventArgs e)
        {
            // The balloon is refreshed with the current title and last-sync text each time it is
            // shown.
            notifyIcon1.BalloonTipTitle = this.Text;
            notifyIcon1.BalloonTipText = lblLastSync.Text;
        }

        private void btnEditMappings_Click(object sender, EventArgs e)
        {//EDIT Mappings Process for EF************
            // The mapping form opens only after the security override prompt returns OK for the
            // "QBAPI_EDIT_CONFIGURATION" code. Any other result leaves granted false and shows
            // nothing.
            timerSync_Stop();
            try
            {
                bool granted = false;
                // The connection is checked before the shared PersistenceManager is handed to the
                // prompt.
                GlobalPM.Instance.CheckIsConnected();
                using (SecurityOverridePrompt f = new SecurityOverridePrompt(
                    GlobalPM.Instance.PersistenceManager,
                    GlobalPM.Instance.CompanyCode,
                    GlobalPM.Instance.InvGroupId,
                    "QBAPI_EDIT_CONFIGURATION",
                    false, LoggingService.Instance, Settings.Default.LoggingLevel))
                {
                    if (f.ShowDialog() == DialogResult.OK)
                    {

                        granted = true;
                    }
                }

                if (granted)
                {
                    using (Config.QBMappingForm f = new Config.QBMappingForm())
                    {
                        f.ShowDialog();
                    }
                    // The config is reloaded after the mapping form closes, whatever it returned,
                    // so later syncs use the saved mappings.
                    LoadQBDConfig();
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
            if (chkRunQbSync.Checked)
                timerSync_Start();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Hiding the icon on close keeps it from staying in the tray after the form is gone.
            if(_loadDone)
                notifyIcon1.Visible = false;
        }
        private void btnViewArRecords_Click(object sender, EventArgs e)
        {
            // Unlike the history and error log buttons, this handler does not stop or restart the
            // sync timer around the dialog.
            try
            {
                using (QBDesktopClasses.QB_ArListForm f = new QBDesktopClasses.QB_ArListForm())
                {
                    if (f.ShowDialog() == DialogResult.OK)
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        private void btnViewReceiving_Click(object sender, EventArgs e)
        {
            try
            {
                // The receiving list is given the form's current credential and config view model.
                using (QBDesktopClasses.QB_ReceivingListForm f = new QBDesktopClasses.QB_ReceivingListForm(qbCredential, _configVM))
                {
                    if (f.ShowDialog() == DialogResult.OK)
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        private void LogStartupDone()
        {
            try
            {
                // LogDeployedVersion is a separate method, so a failure to load its ClickOnce
                // types surfaces at this call and is caught below.
                LogDeployedVersion();
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        /// <summary>
        /// Kept apart from LogStartupDone's try: a runtime without ClickOnce (Mono) fails to compile
        /// this method when it is called, and that failure is then caught there.
        /// </summary>
        private void LogDeployedVersion()
        {
            // When the app is not running as a ClickOnce network deployment, nothing is logged.
            if (System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
            {
                var deployment = System.Deployment.Application.ApplicationDeployment.CurrentDeployment;
                LogTrace(methodName:"Link General", message:$"Startup Done, Current Version: {deployment.CurrentVersion}", setting: Settings.Default.LoggingLevel);
            }
        }

        private void chkEnabledHours_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                timerSync_Stop();
                Properties.Settings.Default.UseEnabledHours = chkEnabledHours.Checked;
                Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
            // Uses the same stop, save and conditional-restart pattern as the other settings
            // controls.
            if (chkRunQbSync.Checked)
                timerSync_Start();
        }

        private void lookupEnabledStart_EditValueChanged(object sender, EventArgs e)
        {
            try
            {
                timerSync_Stop();
                // EditValue is unboxed to long. A null value or a value of another type throws,
                // which is logged, and the saved setting keeps its old value.
                Properties.Settings.Default.EnabledHoursStart = (long)lookupEnabledStart.EditValue;
                Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
            if (chkRunQbSync.Checked)
                timerSync_Start();
        }

        private void lookupEnabledEnd_EditValueChanged(object sender, EventArgs e)
        {
            try
            {
                timerSync_Stop();
                // Same unboxing rule as the start-hour lookup: a null or non-long EditValue throws
                // and leaves EnabledHoursEnd unchanged.
                Properties.Settings.Default.EnabledHoursEnd = (long)lookupEnabledEnd.EditValue;
                Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
            if (chkRunQbSync.Checked)
                timerSync_Start();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer's components are disposed only on an explicit dispose, not when called
            // from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
