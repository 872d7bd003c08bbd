/*
 * Sets up the form's persistence connection, either direct to a database over the LAN or through a
 * remote service, and drives a timer-based QuickBooks sync on the bgwQbSync background worker. The
 * GlobalPM.Instance singleton holds the PersistenceManager that every method here uses, so
 * InitializePersistanceManager has to succeed before the others do useful work. Each timer tick
 * stops the timer and checks the enabled-hours window. It then either locks the buttons and starts
 * the worker, or restarts the timer. Fields such as _config, _loadDone, _arDue30Days and
 * _memoryLogCount are shared between these steps.
 */
using RT_QbDesktopLink.Config;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using IdeaBlade.Persistence;
using IdeaBlade.Util;
using QBDCls;
using RT2_5.Models;
using DevExpress.XtraEditors;
using EntityServices.Services;
using RT2_5.Models.Unmapped;
using RT_QbDesktopLink.Enums;

namespace RT_QbDesktopLink
{
	public partial class MainForm : XtraForm
	{
		#region Init Procedures
		/// <summary>
		/// Initializes the persistence manager
		/// </summary>
		/// <param name="rdbKey">Required. Contains the connection string for the local server.</param>
		/// <param name="isLan">Optional. Set to 'True' if using the remoting service.</param>
		/// <param name="remoteBaseUrl">Required, if 'isLan' set to 'True'. Contains the url for the remoting service.</param>
		/// <returns></returns>
		private StartupResult InitializePersistanceManager(string rdbKey = "", bool isLan = false, string remoteBaseUrl = "")
		{
			// Log collects a trace of each step. Continue set to false tells the caller to stop
			// startup.
			var outcome = new StartupResult
			{
				Log = "Entering InitializePersistanceManager",
				Continue = true
			};



			var gpm = GlobalPM.Instance;
			var startDate = DateTime.Now;

			_config = IdeaBladeConfig.Instance;

			//not lan
			if (!string.IsNullOrWhiteSpace(remoteBaseUrl))
			{
				// A non-empty remoteBaseUrl takes precedence over isLan, so remoting is enabled
				// even when isLan is also true. When both are empty or false, the configuration is
				// left as loaded.
				outcome.Log += Environment.NewLine + "Uses RemoteBaseUrl. RemotePersistenceEnabled = true";
				_config.Remoting.RemoteBaseUrl = remoteBaseUrl;
				_config.Remoting.RemotePersistenceEnabled = true;
				// Only an https URL changes the port, to 443. Any other URL keeps the configured
				// port.
				if (remoteBaseUrl.StartsWith("https"))
				{
					_config.Remoting.ServerPort = 443;
				}
			}
			else if (isLan) //is lan
			{
				// In LAN mode remoting is switched off and rdbKey becomes the connection string of
				// the first configured RdbKey entry.
				outcome.Log += Environment.NewLine + "IsLAN = true";
				_config.Remoting.RemoteBaseUrl = string.Empty;
				_config.Remoting.RemotePersistenceEnabled = false;
				_config.RdbKeys.FirstOrDefault().Connection = rdbKey;
			}

			try
			{
				// LAN connections use an empty application name. Remote connections use the
				// licensed company id.
				var appName = isLan ? string.Empty : _license.CompanyId.ToString();
				gpm.PersistenceManager = new PersistenceManager(true, appName);

				outcome.Log += $"{Environment.NewLine}PersistenceManager.IsConnected = {gpm?.PersistenceManager.IsConnected}";
			}
			catch (PersistenceServerException ex)
			{
				LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
				TraceFns.WriteLineIf(true, ex.Message);
				// Only this SQL Server message ends startup here. Other persistence and web errors
				// are logged and fall through to the connection check below.
				if (ex.Message.Contains("SQL Server does not exist or access denied"))
				{
					XtraMessageBox.Show(ex.Message + Environment.NewLine + " If running in a LAN setup be sure Named Pipes are 'Enabled' on the server");
					outcome.Continue = false;
					return outcome;
				}
			}
			catch (WebException e)
			{
				LoggingService.Instance.LogException(e, GlobalPM.Instance.ExCoreInfo);
				TraceFns.WriteLineIf(true, e.Message);
			}


			// If construction threw, this checks whatever PersistenceManager the singleton already
			// held. A null counts as not connected.
			if (gpm.PersistenceManager?.IsConnected ?? false)
			{
				try
				{
					// A CompanyInfo query probes the connection. On failure it disconnects, but
					// the outcome still reports Continue as true.
					gpm.PersistenceManager.GetEntities<CompanyInfo>(QueryStrategy.Normal);
				}
				catch (Exception ec)
				{
					LoggingService.Instance.LogException(ec, GlobalPM.Instance.ExCoreInfo);

					TraceFns.WriteLineIf(true, ec.Message);
					gpm.PersistenceManager.Disconnect();
				}
			}
			else
			{
				LoggingService.Instance.LogTrace("PersistenceManager Failed To Connect", Properties.Settings.Default.LoggingLevel);
				XtraMessageBox.Show("Persistence Manager Failed To Connect");
				// The form is closed and Continue is false, so the caller should not go on with
				// startup.
				Close();
				outcome.Continue = false;
				return outcome;
			}

			LoggingService.Instance.LogTrace("PersistenceManager Initialized", Properties.Settings.Default.LoggingLevel);
			return outcome;
		}

		/// <summary>
		/// Collects only the entities of these types that are already cached (CacheOnly sends no
		/// server query), removes them in one call, then clears the query cache. Later Normal
		/// queries therefore fetch fresh data. Any exception is logged and not rethrown.
		/// </summary>
		private void ResetPersistenceManager()
		{
			try
			{
				var entityList = new EntityList<Entity>();
				entityList.AddRange(GlobalPM.Instance.PersistenceManager.GetEntities<viewQuickBooksCustomerAr>(QueryStrategy.CacheOnly));
				entityList.AddRange(GlobalPM.Instance.PersistenceManager.GetEntities<viewQuickBooksCustomerArSalesOrder>(QueryStrategy.CacheOnly));
				entityList.AddRange(GlobalPM.Instance.PersistenceManager.GetEntities<viewQuickBooksReceiving>(QueryStrategy.CacheOnly));
				entityList.AddRange(GlobalPM.Instance.PersistenceManager.GetEntities<viewQuickBooksStoreDailySummary>(QueryStrategy.CacheOnly));
				entityList.AddRange(GlobalPM.Instance.PersistenceManager.GetEntities<viewQuickBooksTender>(QueryStrategy.CacheOnly));
				entityList.AddRange(GlobalPM.Instance.PersistenceManager.GetEntities<QB_SyncHistory>(QueryStrategy.CacheOnly));
				entityList.AddRange(GlobalPM.Instance.PersistenceManager.GetEntities<QB_ErrorLog>(QueryStrategy.CacheOnly));
				
				entityList.AddRange(GlobalPM.Instance.PersistenceManager.GetEntities<QB_CustomerMaster>(QueryStrategy.CacheOnly));
				entityList.AddRange(GlobalPM.Instance.PersistenceManager.GetEntities<QB_VendorMaster>(QueryStrategy.CacheOnly));
				entityList.AddRange(GlobalPM.Instance.PersistenceManager.GetEntities<Vendor>(QueryStrategy.CacheOnly));

				GlobalPM.Instance.PersistenceManager.RemoveEntities(entityList);
				GlobalPM.Instance.PersistenceManager.QueryCache.Clear();
			}
			catch (Exception exception)
			{
				LoggingService.Instance.LogException(exception, GlobalPM.Instance.ExCoreInfo);
			}
		}

		#endregion
		
		/// <summary>
		/// Handles the bgwQbSync progress change.
		/// </summary>
		/// <param name="switchEnum"></param>
		/// <param name="message"></param>
		private void MainMessagePump(MessagePumpSwitchEnum switchEnum, string message)
		{
			try
			{
				// Only bgwQbSync forwards the message, as the userState with a progress value of
				// 0. None is ignored, and any error from ReportProgress is logged instead of
				// thrown.
				switch (switchEnum)
				{
					case MessagePumpSwitchEnum.bgwQbSync:
						bgwQbSync.ReportProgress(0, message);
						break;
					case MessagePumpSwitchEnum.None:
						break;
				}
			}
			catch (Exception e)
			{
				LoggingService.Instance.LogException(e, GlobalPM.Instance.ExCoreInfo);
			}
		}

		#region Controls

		private void btnConfig_Click(object sender, EventArgs e)
		{
			try
			{
				var showConfigForm = false;
				// Editing is gated by the QBAPI_EDIT_CONFIGURATION security override. Only an OK
				// result opens the configuration form, and LoadQBDConfig reloads the settings once
				// it closes.
				GlobalPM.Instance.CheckIsConnected();
				using (RT_CoreUi.Forms.SecurityOverridePrompt sopPrompt = new RT_CoreUi.Forms.SecurityOverridePrompt(GlobalPM.Instance.PersistenceManager,
					GlobalPM.Instance.CompanyCode, GlobalPM.Instance.InvGroupId, "QBAPI_EDIT_CONFIGURATION", false,
					LoggingService.Instance, Properties.Settings.Default.LoggingLevel))
				{
					//Prompt for security authorization 
					if (sopPrompt.ShowDialog() == DialogResult.OK)
					{
						showConfigForm = true;
					}
				}

				if (showConfigForm)
				{
					using (var configForm = new QBConfigForm())
					{
						configForm.ShowDialog();
					}
					LoadQBDConfig();
				}
				else
				{
					XtraMessageBox.Show("This user does not have access to this function.");

				}
			}
			catch (Exception exception)
			{
				TraceFns.WriteLineIf(true, exception.Message);
			}
		}

		#endregion

		private void timerSync_Tick(object sender, EventArgs e)
		{
			// The timer is stopped first so another tick cannot start a second sync while the
			// worker runs.
			timerSync_Stop();

			var withinEnabledHours = true;
			if (chkEnabledHours.Checked)
			{
				var hour = DateTime.Now.Hour;
				var start = (long)lookupEnabledStart.EditValue;
				var end = (long)lookupEnabledEnd.EditValue;
				// A start above end means the window wraps midnight. For example, start 22 and end
				// 6 gives hour 23 true, 3 true and 12 false. With start 8 and end 17, hours 8 to
				// 16 pass. When end is 0 and start is not above it, the window is not applied and
				// syncing stays allowed.
				if (start > end)
				{
					withinEnabledHours = start <= hour || hour < end;
				}
				else if (end > 0)
				{
					withinEnabledHours = start <= hour && hour < end;
				}
			}

			if (_loadDone && withinEnabledHours)
			{
				var timerMessage = $"Sync Timer Interval: {timerSync.Interval}";
				LogMemory();
				LoggingService.Instance.LogTrace(timerMessage, Properties.Settings.Default.LoggingLevel);

				LockUI();

				// The checkbox is read here, before the worker starts, so the value is fixed for
				// this run.
				_arDue30Days = chkArDue30Days.Checked;

				bgwQbSync.RunWorkerAsync();
			}
			else
			{
				// If loading is not done or the time is outside the window, no sync runs and the
				// timer simply waits for the next interval.
				timerSync_Start();
			}
		}
		
		private void timerSync_Start()
		{
			LogTrace("Timer", "Starting Timer", Properties.Settings.Default.LoggingLevel);
			timerSync.Start();
		}

		private void timerSync_Stop()
		{
			LogTrace("Timer", "Stopping Timer", Properties.Settings.Default.LoggingLevel);
			timerSync.Stop();
		}

		private void LogMemory()
		{
			try
			{
				var path = Path.Combine(Environment.CurrentDirectory, "Logs");
				var file = "MemoryUsage.txt";
				// Each entry is a running count and the total memory in bytes. Passing true forces
				// a collection first, so the figure is measured after garbage collection. The file
				// is Logs/MemoryUsage.txt under the current directory.
				var value = $"{_memoryLogCount++}, {GC.GetTotalMemory(true)}";
				LoggingService.Instance.RecordStatToFile(path, file, value);
			}
			catch (Exception exception)
			{
				LoggingService.Instance.LogException(exception, GlobalPM.Instance.ExCoreInfo);
			}
		}

		/// <summary>
		/// Writes the same trace to the logging service and to HelpClass's error log as "method -
		/// message".
		/// </summary>
		public void LogTrace(string methodName, string message, string setting)
		{
				LoggingService.Instance.LogTrace(methodName, message, setting);
				HelpClass.WriteErrorLogs(methodName + " - " + message);
		}

		/// <summary>
		/// Disables the four buttons that open configuration, mappings, the error log and the sync
		/// history, so they cannot be used while a sync runs. UnlockUI re-enables exactly the same
		/// four.
		/// </summary>
		private void LockUI()
		{
			btnConfig.Enabled = false;
			btnEditMappings.Enabled = false;
			btnErrorLog.Enabled = false;
			btnSyncHistory.Enabled = false;
		}

		private void UnlockUI()
		{
			btnConfig.Enabled = true;
			btnEditMappings.Enabled = true;
			btnErrorLog.Enabled = true;
			btnSyncHistory.Enabled = true;
		}
	}
}
