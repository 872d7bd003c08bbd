/*
 * Runs the main window's startup in a fixed order: a remote startup check that yields the license,
 * then the persistence manager set up from that license, then lookups of the company info, the
 * inventory group and the app permissions, and finally the saved sync and hours settings and the
 * QBD configuration. Each stage writes a timing line to the error log with one shared stopwatch,
 * passed by ref. A stage that cannot continue ends the application before later stages run.
 * _loadDone becomes true only after every stage has completed; an exception is logged instead and
 * leaves it false.
 */
using System;
using System.Linq;
namespace RT_QbDesktopLink
{
    public partial class MainForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Being async void, nothing awaits this handler, so its own catch block is the only place
        /// its failures are handled.
        /// </summary>
        private async void MainForm_Load(object sender, System.EventArgs e)
        {
            var startupTimer = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                //Setup
                this.Text = "QB Desktop Link v" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

                // The stored Key setting is passed in, and a replacement may come back in
                // _startUpResult.Key, which is saved below.
                this._startUpResult = await RT_CoreUi.Services.StartupValidation.RunStartupProcess(Properties.Settings.Default.RT_Web_Api_Uri, this._licenseDir, Properties.Settings.Default.Key, EncryptionKey, true, false, EntityServices.Services.LoggingService.Instance, GlobalPM.Instance.ExCoreInfo, GlobalPM.Instance.GetQueryStrategy());
                if (this._startUpResult.ShowMessage)
                {
                    DevExpress.XtraEditors.XtraMessageBox.Show(this._startUpResult.MessageToShow);
                }

                // Application.Exit does not stop this method by itself, so the return is needed to
                // keep later stages from running against a missing license.
                if (!this._startUpResult.Continue)
                {
                    System.Windows.Forms.Application.Exit();
                    return;
                }

                // Only a non-blank key overwrites the saved one, so an empty reply keeps the old
                // key.
                if (!string.IsNullOrWhiteSpace(this._startUpResult.Key))
                {
                    Properties.Settings.Default.Key = this._startUpResult.Key;
                    Properties.Settings.Default.Save();
                }

                QBDCls.HelpClass.WriteErrorLogs(EntityServices.LogLineUtil.Timing("StartupProcess", ref startupTimer, true));

                this._license = this._startUpResult.License;
                this._companyResponse = this._startUpResult.CompanyResponse;

                // The startup result is replaced here by the persistence manager's result, so the
                // check below and the InvGroup failure branch work on this newer object. A
                // connection string is passed only for a LAN license; otherwise an empty string
                // goes along with RemoteBaseUrl.
                this._startUpResult = this.InitializePersistanceManager(this._license.IsLAN ? this._license.ConnectionString : string.Empty, this._license.IsLAN, this._license.RemoteBaseUrl);
                if (!this._startUpResult.Continue)
                {
                    System.Windows.Forms.Application.Exit();
                    return;
                }

                QBDCls.HelpClass.WriteErrorLogs(EntityServices.LogLineUtil.Timing("PM Initialized", ref startupTimer, true));

                var companyInfo = default(RT2_5.Models.CompanyInfo);
                var gpm = GlobalPM.Instance;
                var pm = gpm.PersistenceManager;
                var exInfo = gpm.ExCoreInfo;
                var logger = EntityServices.Services.LoggingService.Instance;

                // Every query below uses this strategy.
                var strat = IdeaBlade.Persistence.QueryStrategy.DataSourceThenCache;

                GlobalPM.Instance.CheckIsConnected();

                if (GlobalPM.Instance.IsConnected)
                {
                    strat = IdeaBlade.Persistence.QueryStrategy.DataSourceThenCache;
                }

                //Get/Set CompanyInfo
                if (this._license.CompanyCode == 0)
                {
                    // A company code of 0 takes the first company info whose code is above 0,
                    // while the else branch needs an exact match. The ?. and FirstOrDefault give
                    // null when nothing is found.
                    using (var svc = new EntityServices.Services.CompanyInfoService())
                    {
                        GlobalPM.Instance.CheckIsConnected();

                        var q = new IdeaBlade.Persistence.Rdb.RdbQuery(typeof(RT2_5.Models.CompanyInfo));
                        q.AddClause(RT2_5.Models.CompanyInfoDataRow.CompanyCodeEntityColumn, IdeaBlade.Persistence.EntityQueryOp.GT, 0);

                        companyInfo = svc.ToEntityList(pm, logger, q, strat, exInfo.LoggingLevel)?.FirstOrDefault();
                    }
                }
                else
                {
                    using (var svc = new EntityServices.Services.CompanyInfoService())
                    {
                        GlobalPM.Instance.CheckIsConnected();

                        var q = new IdeaBlade.Persistence.Rdb.RdbQuery(typeof(RT2_5.Models.CompanyInfo));
                        q.AddClause(RT2_5.Models.CompanyInfoDataRow.CompanyCodeEntityColumn, IdeaBlade.Persistence.EntityQueryOp.EQ, this._license.CompanyCode);

                        companyInfo = svc.ToEntityList(pm, logger, q, strat, exInfo.LoggingLevel)?.FirstOrDefault();
                    }
                }
                
                QBDCls.HelpClass.WriteErrorLogs(EntityServices.LogLineUtil.Timing("Retrieve CompanyInfo", ref startupTimer, true));

                // A missing company is not treated as an error here: a null companyInfo is stored
                // as it is.
                GlobalPM.Instance.CompanyInfo = companyInfo;
                
                var invGroupId = this._license.InvGroupId;
                var invGroup = default(RT2_5.Models.InvGroup);

                // An InvGroupId of 0 falls back to matching the license's InventoryGroupName
                // against DisplayName; a nonzero id is matched exactly.
                if (invGroupId == 0)
                {
                    using (var svc = new EntityServices.Services.InvGroupService())
                    {
                        GlobalPM.Instance.CheckIsConnected();

                        var q = new IdeaBlade.Persistence.Rdb.RdbQuery(typeof(RT2_5.Models.InvGroup));
                        q.AddClause(RT2_5.Models.InvGroupDataRow.DisplayNameEntityColumn, IdeaBlade.Persistence.EntityQueryOp.EQ, this._license.InventoryGroupName);

                        invGroup = svc.ToEntityList(pm, logger, q, strat, exInfo.LoggingLevel)?.FirstOrDefault();
                    }
                }
                else
                {
                    using (var svc = new EntityServices.Services.InvGroupService())
                    {
                        GlobalPM.Instance.CheckIsConnected();

                        var q = new IdeaBlade.Persistence.Rdb.RdbQuery(typeof(RT2_5.Models.InvGroup));
                        q.AddClause(RT2_5.Models.InvGroupDataRow.InvGroupIdEntityColumn, IdeaBlade.Persistence.EntityQueryOp.EQ, invGroupId);

                        invGroup = svc.ToEntityList(pm, logger, q, strat, exInfo.LoggingLevel)?.FirstOrDefault();
                    }
                }
                // Both a null and a null entity count as not found. The message is shown and the
                // program ends, as when the startup check stops it.
                if (invGroup == null || invGroup.IsNullEntity)
                {
                    // Appending keeps the log text the earlier result already holds.
                    this._startUpResult.Log += "\r\nNo InvGroupId was found";
                    this._startUpResult.Continue = false;
                    this._startUpResult.ShowMessage = true;
                    this._startUpResult.MessageToShow = "No InvGroupId was found";

                    DevExpress.XtraEditors.XtraMessageBox.Show(this._startUpResult.MessageToShow);
                    System.Windows.Forms.Application.Exit();
                    return;
                }
                
                GlobalPM.Instance.InvGroup = invGroup;
                
                QBDCls.HelpClass.WriteErrorLogs(EntityServices.LogLineUtil.Timing("Retrieve InvGroups", ref startupTimer, true));


                using (var svc = new EntityServices.Services.AppPermissionService())
                {
                    GlobalPM.Instance.CheckIsConnected();

                    var q = new IdeaBlade.Persistence.Rdb.RdbQuery(typeof(RT2_5.Models.AppPermission));
                    // The span asks for the related SecurityGroupPermission rows in the same
                    // query.
                    q.AddSpan(RT2_5.Models.EntityRelations.AppPermission_SecurityGroupPermission);
                    // The returned list is not kept in a variable. This query takes its logging
                    // level from the app settings rather than from exInfo.
                    svc.ToEntityList(pm, logger, q, strat, Properties.Settings.Default.LoggingLevel);
                }

                QBDCls.HelpClass.WriteErrorLogs(EntityServices.LogLineUtil.Timing("Retrieve AppPermissions", ref startupTimer, true));

                // Controls take the user-scoped settings, whose defaults are hours off, start and
                // end 0, and a 5-minute interval; they are set before SetSyncInterval runs.
                this.chkEnabledHours.Checked = Properties.Settings.Default.UseEnabledHours;
                this.lookupEnabledStart.EditValue = Properties.Settings.Default.EnabledHoursStart;
                this.lookupEnabledEnd.EditValue = Properties.Settings.Default.EnabledHoursEnd;
                this.spinInterval.Value = Properties.Settings.Default.SyncIntervalMinutes;

                this.SetSyncInterval();

                QBDCls.HelpClass.WriteErrorLogs(EntityServices.LogLineUtil.Timing("SyncInterval Loaded", ref startupTimer, true));

                this.LoadQBDConfig();

                QBDCls.HelpClass.WriteErrorLogs(EntityServices.LogLineUtil.Timing("QBDConfig Loaded", ref startupTimer, true));

                this.LogStartupDone();

                QBDCls.HelpClass.WriteErrorLogs(EntityServices.LogLineUtil.Timing("LogStartupDone", ref startupTimer, true));

                this._loadDone = true;
            }
            catch (Exception ex)
            {
                EntityServices.Services.LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }

            // Reached after success or after a logged exception, but not after the early returns
            // above, which leave the label showing while the application exits.
            this.lblLoading.Visible = false;
        }


    }
}
