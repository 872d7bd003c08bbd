/*
 * Pushes store receivings into QuickBooks Desktop as bills. SyncBillStart works out a start date
 * from the credential's last sync time. It then loads two receiving lists: new ones by receiving
 * date, and ones whose invoice number changed since that date. Each list is walked inside its own
 * QuickBooks session. New receivings go to SyncBill or SyncBillCredit by cost, and changed ones go
 * to the invoice-number update methods. SyncBill skips receivings already in sync history, checks
 * vendor and items, sends the bill, and queues a history or error-log row in a shared entity list
 * that it saves before returning.
 */
using System;
using System.Data;
using RT_QbDesktopLink.Properties;
using QBDCls;
using EntityServices.DTO;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using RT_QbDesktopLink.QBDesktopClasses;
using EntityServices.Services;
using RT2_5.Models;
using RT_QbDesktopLink.QBDesktopClasses.HelperClass;
using System.Collections.Generic;
using System.Linq;
using QBClass = QBDCls.QBClass;

namespace RT_QbDesktopLink
{
	public partial class MainForm : DevExpress.XtraEditors.XtraForm
	{
		/// <summary>
		/// Runs one bill sync pass and returns a readable summary. Exceptions are caught here, so
		/// the caller gets log text rather than an error. If anything throws, lastCheckPoint is
		/// written into the error log entry to name the last stage reached.
		/// </summary>
		public string SyncBillStart()
		{
			string logString = string.Empty;

			GlobalPM instance = GlobalPM.Instance;
			string _loggingLevel = Settings.Default.LoggingLevel;
			string vendorListId = string.Empty;
			string lastCheckPoint = "0";

			try
			{
				// Shared by every SyncBill/SyncBillCredit call in this run. Each call appends
				// history and error rows and saves the list when it is non-empty, so rows added
				// earlier in the run stay in it for later saves.
				EntityList<Entity> eList = new EntityList<Entity>();

				QueryStrategy strategy = QueryStrategy.DataSourceThenCache;
				instance.CheckIsConnected();
				if (instance.IsConnected)
				{
					strategy = QueryStrategy.DataSourceThenCache;
				}

				DateTime minStartTime = new DateTime(2021, 11, 1);

				// Resumes from the stored last sync time. Without one, it starts from the later of
				// the credential's create date and the fixed floor above, so a new credential does
				// not pull older receivings. The end date is only logged; neither search below is
				// given it.
				var dateStart = qbCredential.LastSyncBillTime ?? (qbCredential.CreateDate > minStartTime ? qbCredential.CreateDate : minStartTime);
				var dateEnd = DateTime.Now.AddDays(1);

				LogTrace("Sync Bill", $"QB Bill Sync startDate: {dateStart}, dateEnd: {dateEnd}", Settings.Default.LoggingLevel);

				bool syncOK = true;
				lastCheckPoint = "Start Run";

				if (syncOK)
				{
					List<viewQuickBooksReceivingViewModel> receivingListNew = new List<viewQuickBooksReceivingViewModel>();
					List<viewQuickBooksReceivingViewModel> receivingListUpdate = new List<viewQuickBooksReceivingViewModel>();
					using (var recService = new viewQuickBooksReceivingService())
					{
						instance.CheckIsConnected();
						// Both queries share the same start date. This one filters on the
						// receiving date to find bills to create. The second filters on the
						// invoice-number modify date to find bills whose invoice number needs
						// updating.
						viewQuickBooksReceivingSearchDTO searchDTONew = new viewQuickBooksReceivingSearchDTO(qbCredential.CompanyCode);
						searchDTONew.DateRangeStart = dateStart;
						EntityList<viewQuickBooksReceiving> recqbviewNew = recService.SearchBy(instance.PersistenceManager, searchDTONew, LoggingService.Instance, strategy, _loggingLevel);
						foreach (viewQuickBooksReceiving recqbNew in recqbviewNew)
						{
							receivingListNew.Add(new viewQuickBooksReceivingViewModel(recqbNew));
						}

						viewQuickBooksReceivingSearchDTO searchDTOUpdate = new viewQuickBooksReceivingSearchDTO(qbCredential.CompanyCode);
						searchDTOUpdate.InvoiceNumModifyDate_Start = dateStart;
						EntityList<viewQuickBooksReceiving> recqbviewUpdate = recService.SearchBy(instance.PersistenceManager, searchDTOUpdate, LoggingService.Instance, strategy, _loggingLevel);
						foreach (viewQuickBooksReceiving recqbUpdate in recqbviewUpdate)
						{
							receivingListUpdate.Add(new viewQuickBooksReceivingViewModel(recqbUpdate));
						}
					}

					lastCheckPoint = "Retrieved Data";

					int count = 0;
					// count runs on through both loops, so progress reads as one sequence. With 3
					// new and 2 updated receivings, messages go from 1 of 5 to 5 of 5. The
					// retrieval log line below reports only the new list.
					int max = receivingListNew.Count + (receivingListUpdate?.Count ?? 0);

					LogTrace("Sync Bill", $"QB Bill Sync - Retrieved {receivingListNew.Count} Bills to sync", Settings.Default.LoggingLevel);
					int cExisting = 0, cSuccess = 0, cSyncFail = 0, cVendFail = 0, cItemFail = 0;

					if (receivingListNew.Count > 0)
					{
						// Bills are pushed only inside an open QuickBooks session. If the session
						// cannot start, the list is skipped and no summary counts are appended,
						// but the connection close below still runs.
						if (GlobalQB.Instance.StartQbSession("SyncBillStart"))
						{
							foreach (viewQuickBooksReceivingViewModel rec in receivingListNew)
							{
								count++;
								bgwQbSync.ReportProgress(0, "Starting Bill Sync " + count + " of " + max);
								// A positive total cost makes a bill. Zero, negative or missing
								// cost goes to the vendor-credit path.
								if (rec.TotalCost > 0)
								{
									// count is passed by ref, but SyncBill never changes it, so
									// the progress number only moves here.
									lastCheckPoint = SyncBill(ref logString, instance, _loggingLevel, ref vendorListId, eList, strategy, ref count,
										   ref cExisting, ref cSuccess, ref cSyncFail, ref cVendFail, ref cItemFail, rec);
								}
								else
								{
									// lastCheckPoint is set from the return value. So if a call
									// throws, it still holds the previous receiving's final
									// checkpoint.
									lastCheckPoint = SyncBillCredit(ref logString, instance, _loggingLevel, ref vendorListId, eList, strategy, ref count,
										   ref cExisting, ref cSuccess, ref cSyncFail, ref cVendFail, ref cItemFail, rec);
								}
							}

							// Persists the credential when its row is modified, for example after
							// SyncBill moved LastSyncBillTime, so the next run resumes from there.
							if (qbCredential.RowState == DataRowState.Modified)
							{
								instance.SaveEntitesSafely(new EntityList<Entity> { qbCredential }, LoggingService.Instance, Settings.Default.LoggingLevel);
							}

							LogTrace("Sync Bill", "QB Bill Sync Compelte", Settings.Default.LoggingLevel);

							logString += Environment.NewLine + "QB Bill Sync Complete.";
							logString += $"{Environment.NewLine}QB Bill Sync - Count Already Synced: {cExisting}";
							logString += $"{Environment.NewLine}QB Bill Sync - Count Sync Success: {cSuccess}";
							logString += $"{Environment.NewLine}QB Bill Sync - Count Sync Failed: {cSyncFail}";
							logString += $"{Environment.NewLine}QB Bill Sync - Count Vendor Match Failed: {cVendFail}";
							logString += $"{Environment.NewLine}QB Bill Sync - Count Item Match Failed: {cItemFail}";
						}

						QBDCls.QBDConnection.Close_QBConnection();
					}

					if (receivingListUpdate?.Count > 0)
					{
						if (GlobalQB.Instance.StartQbSession("UpdateBillStart"))
						{
							foreach (viewQuickBooksReceivingViewModel rec in receivingListUpdate)
							{
								count++;
								bgwQbSync.ReportProgress(0, "Starting Bill Sync " + count + " of " + max);
								if (rec.TotalCost > 0)
								{
									// Update receivings are not checked against sync history here
									// and add nothing to the counters or summary.
									SyncBill_UpdateInvoiceNum(rec);
								}
								else
								{
									SyncBillCredit_UpdateInvoiceNum(rec);
								}
							}

							if (qbCredential.RowState == DataRowState.Modified)
							{
								instance.SaveEntitesSafely(new EntityList<Entity> { qbCredential }, LoggingService.Instance, Settings.Default.LoggingLevel);
							}
						}

						QBDCls.QBDConnection.Close_QBConnection();
					}
				}
				else
				{
					LogTrace("Sync Bill", "QB Bill Sync - Time frame does not allow sync to run.", Settings.Default.LoggingLevel);
				}
			}
			catch (System.Exception ex)
			{
				// Closes any open session first. Then it writes one error-log row with PkId 0,
				// because the failure belongs to the run rather than to a single receiving.
				QBDCls.QBDConnection.Close_QBConnection();

				LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo, false);
				logString += Environment.NewLine + "QB Bill Sync - SyncBill Exception: " + ex.Message;

				QB_ErrorLog logData = QB_ErrorLog.Create(instance.PersistenceManager, qbCredential.CompanyCode, LoggingService.Instance, _loggingLevel);
				logData.PkId = "0";
				logData.Operation = "Bill";
				logData.SetError("Checkpoint: " + lastCheckPoint + ", Exception: " + ex.Message);
				logData.Date = DateTime.Now;
				logData.StoreName = string.Empty;
				logData.CustomerName = string.Empty;
				logData.VendorName = string.Empty;
				logData.DocNumber = string.Empty;

				instance.SaveEntitesSafely(new EntityList<Entity> { logData }, LoggingService.Instance, Settings.Default.LoggingLevel);
			}

			return logString;
		}


		/// <summary>
		/// Processes one positive-cost receiving and returns the last stage it reached. The
		/// counters are ref, so the caller's totals see each outcome; those totals also decide
		/// whether LastSyncBillTime may advance. vendorListId is ref as well: CheckVendor fills it,
		/// and it is then sent as VendorListId.
		/// </summary>
		private string SyncBill(ref string logString, GlobalPM instance, string _loggingLevel, ref string vendorListId, EntityList<Entity> eList,
			QueryStrategy strategy, ref int count, ref int cExisting, ref int cSuccess, ref int cSyncFail, ref int cVendFail, ref int cItemFail,
			viewQuickBooksReceivingViewModel dr)
		{
			string checkpoint = "Start new loop";

			string type = "Bill";
			string pkId = dr.Id.ToString();
			// A sync history row with type Bill and this receiving's id means it was already
			// pushed, so it is counted and skipped. The shared list is still saved before the
			// early return.
			using (var service = new QB_SyncHistoryService())
			{
				instance.CheckIsConnected();
				QB_SyncHistorySearchDTO qbHistory = new QB_SyncHistorySearchDTO(qbCredential.CompanyCode);
				qbHistory.Type = type;
				qbHistory.PkId = pkId;
				var history = service.SearchBy(instance.PersistenceManager, qbHistory, LoggingService.Instance, strategy, _loggingLevel);

				if (history != null && history.Any())
				{
					logString += Environment.NewLine + "QB Bill PkId " + pkId + " already synced";
					cExisting++;
					if (eList.Count > 0)
					{
						instance.SaveEntitesSafely(eList, LoggingService.Instance, Settings.Default.LoggingLevel);
					}

					return checkpoint;
				}
			}

			checkpoint = "Bill is unprocessed";
			//Call the function to Create Bill in QBD
			retData.Clear();
			ItemInfo.Clear();

			// Make sure the Vendor is configured in QB
			QbCheckResult vendorResult = GlobalQB.Instance.CheckVendor((dr.Vendor?.ToUpper()?.Trim() ?? string.Empty), ref vendorListId);
			logString += vendorResult.LogString;
			if (!vendorResult.IsMatch)
			{
				string errorString = "Vendor Error: " + vendorResult.ErrorMsg;
				// For this connection error, the company file path is added to the logged message.
				if (errorString.Contains("The hostname could not be parsed"))
				{
					errorString += ", HostName: " + HelpClass.QBCompanyFile;
				}

				var logData = QB_ErrorLog.Create(instance.PersistenceManager, qbCredential.CompanyCode, LoggingService.Instance, _loggingLevel);
				logData.PkId = dr.Id.ToString();
				logData.Operation = "Bill";
				logData.SetError(errorString);
				logData.Date = DateTime.Now;
				logData.StoreName = dr.StoreName;
				logData.CustomerName = string.Empty;
				logData.VendorName = dr.Vendor;
				logData.DocNumber = dr.ReceivingNum;

				LogTrace("Sync Bill", $"Vendor Match Failed For '{dr.Vendor}', Receiving: {dr.ReceivingNum} ", _loggingLevel);

				eList.Add(logData);

				cVendFail++;
			}
			else
			{
				checkpoint = "Checked Vendor";
				// Item lookup runs only after a vendor match. It fills ItemInfo, which is later
				// sent as a string under ItemsInfo.
				QbCheckResult result = GlobalQB.Instance.ItemBillInfo(dr, ref ItemInfo, qbCredential.ReceivingItemId);
				logString += result.LogString;
				if (!result.IsMatch)
				{
					string errorString = "Item Error: " + result.ErrorMsg;
					if (errorString.Contains("The hostname could not be parsed"))
					{
						errorString += ", HostName: " + HelpClass.QBCompanyFile;
					}
					//Item lookup failed!
					var logData = QB_ErrorLog.Create(instance.PersistenceManager, qbCredential.CompanyCode, LoggingService.Instance, _loggingLevel);
					logData.PkId = dr.Id.ToString();
					logData.Operation = "Bill";
					logData.SetError(errorString);
					logData.Date = DateTime.Now;
					logData.StoreName = dr.StoreName;
					logData.CustomerName = string.Empty;
					logData.VendorName = dr.Vendor;
					logData.DocNumber = dr.ReceivingNum;

					eList.Add(logData);

					cItemFail++;
				}
				else //everything went okay, so continue processing the bill...
				{
					checkpoint = "Built Bill Info";
					LoggingService.Instance.LogTrace("ItemInfo Data: " + ItemInfo.ToString(), Settings.Default.LoggingLevel);

					retData.Add("VendorRefID", dr.Vendor);
					retData.Add("VendorListId", vendorListId);
					retData.Add("ItemsInfo", ItemInfo.ToString());

					// The reference number and memo take opposite sources. With an invoice number
					// and Bill_PushInvoiceAsRefNum on, RefNumber is the invoice number and Memo is
					// the receiving number; with the setting off, they swap. Without an invoice
					// number, both use the receiving number. Only RefNumber has spaces removed, so
					// "INV 12" becomes "INV12" before character filtering, while the memo keeps
					// them.
					string refNum = !string.IsNullOrWhiteSpace(dr.InvoiceNum) && Settings.Default.Bill_PushInvoiceAsRefNum ? dr.InvoiceNum : dr.ReceivingNum;
					retData.Add("RefNumber", clsCommon.RemoveSpecialCharacters(refNum.Replace(" ", ""), "REFNUMBER"));
					checkpoint = "Added RefNumber";

					string memoText = !string.IsNullOrWhiteSpace(dr.InvoiceNum) && !Settings.Default.Bill_PushInvoiceAsRefNum ? dr.InvoiceNum : dr.ReceivingNum;
					retData.Add("Memo", clsCommon.RemoveSpecialCharacters(memoText, "Memo"));

					// TxnDate is sent only when a receive time exists; otherwise it is left out of
					// the request.
					if (dr.ReceiveDateTime.HasValue)
						retData.Add("TxnDate", clsCommon.ConvertDate_QBFormat(dr.ReceiveDateTime.Value.ToString()));

					checkpoint = "Finished retData";
					//Now Send the Bill to QBD
					// A receiving with no positive cost goes as a vendor credit (SyncBillCredit).
					HelpClass.retMessage = dr.TotalCost > 0 ? QBClass.QBDBill.Add_QBBill(retData) : QBClass.QBDVendorCredit.Add_QBBillCredit(retData);

					LoggingService.Instance.LogTrace("BILL RAW REQUEST: " + (dr.TotalCost > 0 ? QBClass.QBDBill.QBRequest : QBClass.QBDVendorCredit.QBRequest), Settings.Default.LoggingLevel);
					// Success is recognized only by the status text "Add Bill". Any other status
					// is logged as a sync error carrying that text.
					string msgStatus = HelpClass.retMessage["Status"];

					checkpoint = "Pushed To QB";

					if (msgStatus == "Add Bill")
					{
						//entry successfully sent, update table as complete.
						QB_SyncHistory history = QB_SyncHistory.Create(instance.PersistenceManager, qbCredential.CompanyCode, LoggingService.Instance, _loggingLevel);
						// PkId and type Bill are what the history check at the top matches on, so
						// this row stops the receiving from being pushed again on later runs.
						history.PkId = dr.Id.ToString();
						history.TxnID = HelpClass.retMessage.GetValue("TxnID");
						history.SyncToken = null;
						history.Type = "Bill";
						history.SyncAmount = dr.TotalCost.GetValueOrDefault();
						history.StoreName = dr.StoreName;
						history.CustomerName = string.Empty;
						history.VendorName = dr.Vendor;
						history.DocNumber = dr.ReceivingNum;
						// SyncDate is the receive time. If that is null, the LastSyncBillTime
						// update below also becomes null, and the next run starts again from the
						// create-date or floor start.
						history.SyncDate = dr.ReceiveDateTime;
						eList.Add(history);

						// This moves the resume point to this receiving's time while no receiving
						// of this run has failed, so the next run's date filter still takes in a
						// failed one.
						if (cSyncFail + cVendFail + cItemFail == 0) qbCredential.LastSyncBillTime = dr.ReceiveDateTime;

						cSuccess++;
					}
					else    //failure
					{
						string errorString = "Sync Error: " + msgStatus;
						if (msgStatus.Contains("The hostname could not be parsed"))
						{
							errorString += ", HostName: " + HelpClass.QBCompanyFile;
						}

						var logData = QB_ErrorLog.Create(instance.PersistenceManager, qbCredential.CompanyCode, LoggingService.Instance, _loggingLevel);
						logData.PkId = dr.Id.ToString();
						logData.Operation = "Bill";
						logData.SetError(errorString);
						logData.Date = DateTime.Now;
						logData.StoreName = dr.StoreName;
						logData.CustomerName = string.Empty;
						logData.VendorName = dr.Vendor;
						logData.DocNumber = dr.ReceivingNum;

						eList.Add(logData);

						cSyncFail++;
					}

					checkpoint = "Processed QB Response";
				}
			}

			// Saved after every receiving, so rows from this call, and any still in the shared
			// list, are written before the next receiving starts.
			if (eList.Count > 0)
			{
				instance.SaveEntitesSafely(eList, LoggingService.Instance, Settings.Default.LoggingLevel);
			}

			return checkpoint;
		}



	}
}
