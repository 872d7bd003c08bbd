/*
 * Pushes a receiving payment to QuickBooks Desktop as a bill payment, in two near-identical
 * variants: one sends it through QBDBillPaymentCheck and the other through QBDBillPaymentCredit.
 * Each method first reads sync history and stops if the payment's Id already has a "Bill Payment"
 * record, or if no "Bill" record with a TxnID exists under the receiving number. Otherwise it
 * resolves the vendor, fills the shared retData collection with payment fields plus the bill's
 * TxnID, calls Run_Add, and builds either a sync history row or an error log row. Both methods
 * write to the class-level retData, ItemInfo and HelpClass.retMessage, so two pushes running at
 * once would overwrite each other's request and response. The row built in a call is persisted by
 * a single save at the end.
 */
using EntityServices.DTO;
using EntityServices.Services;
using IdeaBlade.Persistence;
using QBDCls;
using QBDCls.QBClass;
using RT2_5.Models;
using RT_QbDesktopLink.QBDesktopClasses;
using System;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using HelperClass = RT_QbDesktopLink.QBDesktopClasses.HelperClass;

namespace RT_QbDesktopLink
{
    public sealed partial class GlobalQB
    {
        #region public methods

        /// <summary>
        /// Check variant. Both early returns inside the history block leave nothing saved and make
        /// no QuickBooks call. The strategy argument is passed to both history searches.
        /// </summary>
        public void PushQbBillPayment_Check(EntityServices.ViewModels.viewQuickBooksReceivingPaymentViewModel dr, QueryStrategy strategy, bool showMessages)
        {
            var strResult = "Push QB BillPayment";

            var GPM  = GlobalPM.Instance;
            // Holds the one history or error row built below, so that a single SaveEntitesSafely
            // call at the end persists it.
            var entitiesToSave = new EntityList<Entity>();
            var runChk = "Start new loop";
            // The same value is the search key for the duplicate check and the Type written on a
            // new history row. A successful push is therefore found and skipped on any later call
            // for the same payment Id.
            const string Type = "Bill Payment";
            // Filled through the ref argument of CheckVendor and sent as VendorListId.
            var VendorListId = string.Empty;

            var loggingLevel = Properties.Settings.Default.LoggingLevel;
            // Payment history is keyed by the payment Id, while the bill history searched below is
            // keyed by the receiving number.
            var PkID = dr.Id.ToString();
            var TxnID = string.Empty;

            // The service is only needed for the two lookups and is disposed before any QuickBooks
            // request is built.
            using (var QbSyncService = new QB_SyncHistoryService())
            {
                GlobalPM.Instance.CheckIsConnected();
                var passedSearchDTO = new QB_SyncHistorySearchDTO(QbCredential.CompanyCode);
                passedSearchDTO.Type = Type;
                passedSearchDTO.PkId = PkID;
                // Looks up history by company code, Type and PkId. Any match means this payment
                // was already pushed.
                var paymentHistory = QbSyncService.SearchBy(GPM.PersistenceManager, passedSearchDTO, LoggingService.Instance, strategy, Properties.Settings.Default.LoggingLevel);
                if (paymentHistory != null && paymentHistory.Any())
                {
                    strResult += $"{Environment.NewLine}QB Bill PkId {PkID} already synced";
                    return;
                }

                // Earlier pushes stored the bill under Type "Bill" with the receiving number as
                // PkId. This search finds the QuickBooks transaction that the payment must be
                // applied to.
                var passedSearchDTO2 = new QB_SyncHistorySearchDTO(QbCredential.CompanyCode);
                passedSearchDTO2.Type = "Bill";
                passedSearchDTO2.PkId = dr.ReceivingNum;
                var billHistory = QbSyncService.SearchBy(GPM.PersistenceManager, passedSearchDTO2, LoggingService.Instance, strategy, Properties.Settings.Default.LoggingLevel);
                if (billHistory != null && billHistory.Any())
                {
                    // Only the first matching record is used, and a null TxnID becomes an empty
                    // string.
                    TxnID = billHistory.FirstOrDefault()?.TxnID ?? string.Empty;
                }

                // An empty or whitespace-only TxnID counts as not found, because the payment
                // cannot be linked to a bill without it.
                if (string.IsNullOrWhiteSpace(TxnID))
                {
                    strResult += $"{Environment.NewLine}Original Bill for {PkID} not found";
                    return;
                }
            }

            // retData is shared across calls, so clearing it keeps values from an earlier push out
            // of this request.
            retData.Clear();

            // ItemInfo is not filled by this method. It is cleared only so that the trace below
            // does not show stale data.
            ItemInfo?.Clear();

            

            // The vendor name is upper-cased and trimmed before matching, so " north supply " is
            // looked up as "NORTH SUPPLY". A null vendor is looked up as an empty string.
            var checkVendor = Instance.CheckVendor(dr.Vendor?.ToUpper()?.Trim() ?? string.Empty, ref VendorListId);
            strResult += checkVendor.LogString;

            // On a vendor mismatch only an error log row is saved, and no bill payment request is
            // sent.
            if (checkVendor.IsMatch == false)
            {
                var failCheckVendor = "Vendor Error: " + checkVendor.ErrorMsg;
                // For this connection error the company file path is appended, so the log shows
                // which file or host was being reached.
                if (failCheckVendor.Contains("The hostname could not be parsed"))
                {
                    failCheckVendor = failCheckVendor + ", HostName: " + QBDCls.HelpClass.QBCompanyFile;
                }

                var ErrLog = QB_ErrorLog.Create(GPM.PersistenceManager, QbCredential.CompanyCode, LoggingService.Instance, loggingLevel);
                ErrLog.PkId = dr.Id.ToString();
                ErrLog.Operation = "Bill";
                ErrLog.SetError(failCheckVendor);
                ErrLog.Date = DateTime.Now;
                ErrLog.StoreName = dr.StoreName;
                ErrLog.CustomerName = string.Empty;
                ErrLog.VendorName = dr.Vendor;
                ErrLog.DocNumber = dr.ReceivingNum;

                entitiesToSave.Add(ErrLog);
            }
            else
            {
                runChk = "Checked Vendor";
                LogTrace("Sync QBBillPayment", "ItemInfo Data: " + ItemInfo.ToString(), loggingLevel);

                // VendorRefID carries the vendor name as received, untrimmed. VendorListId carries
                // the id that CheckVendor found.
                retData.Add("VendorRefID", dr.Vendor);
                retData.Add("VendorListId", VendorListId);
                retData.Add("PaymentAmount", dr.PaymentAmount.ToString());
                // The AP and bank account keys are added only when configured. Otherwise they are
                // absent from retData altogether.
                if (!string.IsNullOrWhiteSpace(QbCredential.BillPaymentApAccountId))
                {
                    retData.Add("APAccountRefId", QbCredential.BillPaymentApAccountId);
                }

                if (!string.IsNullOrWhiteSpace(QbCredential.BillPaymentBankAccountId))
                {
                    retData.Add("BankAccountRefId", QbCredential.BillPaymentBankAccountId);
                }

                // Requires PaymentTimeStamp to have a value. The date is rewritten into the
                // QuickBooks format by ConvertDate_QBFormat.
                retData.Add("TxnDate", HelperClass.clsCommon.ConvertDate_QBFormat(dr.PaymentTimeStamp.Value.ToString()));

                // RefNumber and Memo split the two document numbers. With the setting on and an
                // invoice present, invoice "INV 12" and receiving "R100" give RefNumber "INV12"
                // and Memo "R100". With the setting off, they swap. With a blank invoice, both get
                // the receiving number.
                var refNumberValue = !string.IsNullOrWhiteSpace(dr.InvoiceNum) && Properties.Settings.Default.Bill_PushInvoiceAsRefNum
                    ? dr.InvoiceNum
                    : dr.ReceivingNum;
                // Spaces are removed before the REFNUMBER filtering. The Memo below keeps its
                // spaces.
                retData.Add("RefNumber", HelperClass.clsCommon.RemoveSpecialCharacters(refNumberValue.Replace(" ", ""), "REFNUMBER"));

                var memoValue = !string.IsNullOrWhiteSpace(dr.InvoiceNum) && Properties.Settings.Default.Bill_PushInvoiceAsRefNum == false
                    ? dr.InvoiceNum
                    : dr.ReceivingNum;
                retData.Add("Memo", HelperClass.clsCommon.RemoveSpecialCharacters(memoValue, "Memo"));

                // TxnID of the earlier bill, which tells QuickBooks which bill this payment
                // settles.
                retData.Add("TxnID", TxnID);

                // A null result is replaced by an empty collection, so the Status lookup returns
                // null instead of throwing.
                QbMethodResult? retBillPayment = QBDBillPaymentCheck.Run_Add(retData);
                QBDCls.HelpClass.retMessage = retBillPayment?.dicResult ?? new NameValueCollection();
                // A missing Status key yields null, which fails the success test and falls into
                // the error branch.
                var status = QBDCls.HelpClass.retMessage["Status"];

                // Only this exact status string counts as success. Any other text, including null,
                // is logged as a sync error.
                if (status == "Add BillPayment")
                {
                    var newHistory = QB_SyncHistory.Create(GPM.PersistenceManager, QbCredential.CompanyCode, LoggingService.Instance, loggingLevel);
                    newHistory.PkId = dr.Id.ToString();
                    // This TxnID is the new payment's, taken from the QuickBooks response, not the
                    // bill's TxnID sent in the request.
                    newHistory.TxnID = NameValueUtils.GetValue(QBDCls.HelpClass.retMessage, "TxnID");
                    newHistory.SyncToken = null;
                    newHistory.Type = Type;
                    // SyncAmount is taken from TotalCost, falling back to 0 when it is null, and
                    // SyncDate from ReceiveDateTime, not from the payment fields sent above.
                    newHistory.SyncAmount = dr.TotalCost ?? 0;
                    newHistory.StoreName = dr.StoreName;
                    newHistory.CustomerName = string.Empty;
                    newHistory.VendorName = dr.Vendor;
                    newHistory.DocNumber = dr.ReceivingNum;
                    newHistory.SyncDate = dr.ReceiveDateTime;

                    entitiesToSave.Add(newHistory);
                }
                else
                {
                    // The raw request, checkpoint and the dtBillPay row count (0 when the table or
                    // its rows are null) are traced to help diagnose the failed add.
                    LoggingService.Instance.LogTrace("Sync QBBillPayment", "Query BillPayments RAW REQUEST: " + QBDBillPaymentCheck.QBRequest, loggingLevel);
                    LoggingService.Instance.LogTrace("Sync QBBillPayment", "Query BillPayments Checkpoint: " + retBillPayment?.Checkpoint, loggingLevel);
                    LoggingService.Instance.LogTrace("Sync QBBillPayment", $"Query BillPayments Rows: {QBDCls.HelpClass.dtBillPay?.Rows?.Count ?? 0}", loggingLevel);

                    var errorMessage = "Sync Error: " + status;
                    // The status may be null here, so the comparison with true keeps the hostname
                    // check from throwing.
                    if (status?.Contains("The hostname could not be parsed") == true)
                    {
                        errorMessage = errorMessage + ", HostName: " + QBDCls.HelpClass.QBCompanyFile;
                    }

                    var errorLog = QB_ErrorLog.Create(GPM.PersistenceManager, QbCredential.CompanyCode, LoggingService.Instance, loggingLevel);
                    errorLog.PkId = dr.Id.ToString();
                    errorLog.Operation = Type;
                    errorLog.SetError(errorMessage);
                    errorLog.Date = DateTime.Now;
                    errorLog.StoreName = dr.StoreName;
                    errorLog.CustomerName = string.Empty;
                    errorLog.VendorName = dr.Vendor;
                    errorLog.DocNumber = dr.ReceivingNum;

                    entitiesToSave.Add(errorLog);
                }
            }

            // Each branch above adds exactly one row, either an error log or a history record, and
            // that row is saved here.
            if (entitiesToSave.Count > 0)
            {
                GPM.SaveEntitesSafely(entitiesToSave, LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
            }
        }

        /// <summary>
        /// Credit variant. It follows the same flow as PushQbBillPayment_Check, including the
        /// duplicate and bill lookups, but sends through QBDBillPaymentCredit and traces under its
        /// own name.
        /// </summary>
        public void PushQbBillPayment_Credit(EntityServices.ViewModels.viewQuickBooksReceivingPaymentViewModel dr, QueryStrategy strategy, bool showMessages)
        {
            var strResult = "Push QB BillPayment";

            var GPM = GlobalPM.Instance;
            var entitiesToSave = new EntityList<Entity>();
            var runChk = "Start new loop";
            const string Type = "Bill Payment";
            var VendorListId = string.Empty;

            var loggingLevel = Properties.Settings.Default.LoggingLevel;
            var PkID = dr.Id.ToString();
            var TxnID = string.Empty;

            using (var QbSyncService = new QB_SyncHistoryService())
            {
                GlobalPM.Instance.CheckIsConnected();
                var passedSearchDTO = new QB_SyncHistorySearchDTO(QbCredential.CompanyCode);
                passedSearchDTO.Type = Type;
                passedSearchDTO.PkId = PkID;
                var paymentHistory = QbSyncService.SearchBy(GPM.PersistenceManager, passedSearchDTO, LoggingService.Instance, strategy, Properties.Settings.Default.LoggingLevel);
                if (paymentHistory != null && paymentHistory.Any())
                {
                    strResult += $"{Environment.NewLine}QB Bill PkId {PkID} already synced";
                    return;
                }

                // Payment duplicate check first, then the bill lookup. The payment is only sent
                // when it is new and its bill is already in QuickBooks.
                var passedSearchDTO2 = new QB_SyncHistorySearchDTO(QbCredential.CompanyCode);
                passedSearchDTO2.Type = "Bill";
                passedSearchDTO2.PkId = dr.ReceivingNum;
                var billHistory = QbSyncService.SearchBy(GPM.PersistenceManager, passedSearchDTO2, LoggingService.Instance, strategy, Properties.Settings.Default.LoggingLevel);
                if (billHistory != null && billHistory.Any())
                {
                    TxnID = billHistory.FirstOrDefault()?.TxnID ?? string.Empty;
                }

                if (string.IsNullOrWhiteSpace(TxnID))
                {
                    strResult += $"{Environment.NewLine}Original Bill for {PkID} not found";
                    return;
                }
            }

            retData.Clear();

            ItemInfo?.Clear();



            // Same vendor normalisation as the check variant: upper-cased, trimmed, and null
            // mapped to an empty string.
            var checkVendor = Instance.CheckVendor(dr.Vendor?.ToUpper()?.Trim() ?? string.Empty, ref VendorListId);
            strResult += checkVendor.LogString;

            if (checkVendor.IsMatch == false)
            {
                var failCheckVendor = "Vendor Error: " + checkVendor.ErrorMsg;
                if (failCheckVendor.Contains("The hostname could not be parsed"))
                {
                    failCheckVendor = failCheckVendor + ", HostName: " + QBDCls.HelpClass.QBCompanyFile;
                }

                var ErrLog = QB_ErrorLog.Create(GPM.PersistenceManager, QbCredential.CompanyCode, LoggingService.Instance, loggingLevel);
                ErrLog.PkId = dr.Id.ToString();
                ErrLog.Operation = "Bill";
                ErrLog.SetError(failCheckVendor);
                ErrLog.Date = DateTime.Now;
                ErrLog.StoreName = dr.StoreName;
                ErrLog.CustomerName = string.Empty;
                ErrLog.VendorName = dr.Vendor;
                ErrLog.DocNumber = dr.ReceivingNum;

                entitiesToSave.Add(ErrLog);
            }
            else
            {
                runChk = "Checked Vendor";
                LogTrace("PushQbBillPayment_Credit", "ItemInfo Data: " + ItemInfo.ToString(), loggingLevel);

                retData.Add("VendorRefID", dr.Vendor);
                retData.Add("VendorListId", VendorListId);
                retData.Add("PaymentAmount", dr.PaymentAmount.ToString());
                if (!string.IsNullOrWhiteSpace(QbCredential.BillPaymentApAccountId))
                {
                    retData.Add("APAccountRefId", QbCredential.BillPaymentApAccountId);
                }

                if (!string.IsNullOrWhiteSpace(QbCredential.BillPaymentBankAccountId))
                {
                    retData.Add("BankAccountRefId", QbCredential.BillPaymentBankAccountId);
                }

                retData.Add("TxnDate", HelperClass.clsCommon.ConvertDate_QBFormat(dr.PaymentTimeStamp.Value.ToString()));

                // Same RefNumber and Memo split as the check variant, controlled by
                // Bill_PushInvoiceAsRefNum.
                var refNumberValue = !string.IsNullOrWhiteSpace(dr.InvoiceNum) && Properties.Settings.Default.Bill_PushInvoiceAsRefNum
                    ? dr.InvoiceNum
                    : dr.ReceivingNum;
                retData.Add("RefNumber", HelperClass.clsCommon.RemoveSpecialCharacters(refNumberValue.Replace(" ", ""), "REFNUMBER"));

                var memoValue = !string.IsNullOrWhiteSpace(dr.InvoiceNum) && Properties.Settings.Default.Bill_PushInvoiceAsRefNum == false
                    ? dr.InvoiceNum
                    : dr.ReceivingNum;
                retData.Add("Memo", HelperClass.clsCommon.RemoveSpecialCharacters(memoValue, "Memo"));

                retData.Add("TxnID", TxnID);

                // The credit request class receives the same retData keys as the check variant.
                QbMethodResult? retBillPayment = QBDBillPaymentCredit.Run_Add(retData);
                QBDCls.HelpClass.retMessage = retBillPayment?.dicResult ?? new NameValueCollection();
                var status = QBDCls.HelpClass.retMessage["Status"];

                // Success is recognised by the same status text as in the check variant.
                if (status == "Add BillPayment")
                {
                    var newHistory = QB_SyncHistory.Create(GPM.PersistenceManager, QbCredential.CompanyCode, LoggingService.Instance, loggingLevel);
                    newHistory.PkId = dr.Id.ToString();
                    newHistory.TxnID = NameValueUtils.GetValue(QBDCls.HelpClass.retMessage, "TxnID");
                    newHistory.SyncToken = null;
                    newHistory.Type = Type;
                    newHistory.SyncAmount = dr.TotalCost ?? 0;
                    newHistory.StoreName = dr.StoreName;
                    newHistory.CustomerName = string.Empty;
                    newHistory.VendorName = dr.Vendor;
                    newHistory.DocNumber = dr.ReceivingNum;
                    newHistory.SyncDate = dr.ReceiveDateTime;

                    entitiesToSave.Add(newHistory);
                }
                else
                {
                    // The raw request logged here comes from QBDBillPaymentCredit, the class that
                    // sent this request.
                    LoggingService.Instance.LogTrace("PushQbBillPayment_Credit", "Query BillPayments RAW REQUEST: " + QBDBillPaymentCredit.QBRequest, loggingLevel);
                    LoggingService.Instance.LogTrace("PushQbBillPayment_Credit", "Query BillPayments Checkpoint: " + retBillPayment?.Checkpoint, loggingLevel);
                    LoggingService.Instance.LogTrace("PushQbBillPayment_Credit", $"Query BillPayments Rows: {QBDCls.HelpClass.dtBillPay?.Rows?.Count ?? 0}", loggingLevel);

                    var errorMessage = "Sync Error: " + status;
                    if (status?.Contains("The hostname could not be parsed") == true)
                    {
                        errorMessage = errorMessage + ", HostName: " + QBDCls.HelpClass.QBCompanyFile;
                    }

                    var errorLog = QB_ErrorLog.Create(GPM.PersistenceManager, QbCredential.CompanyCode, LoggingService.Instance, loggingLevel);
                    errorLog.PkId = dr.Id.ToString();
                    errorLog.Operation = Type;
                    errorLog.SetError(errorMessage);
                    errorLog.Date = DateTime.Now;
                    errorLog.StoreName = dr.StoreName;
                    errorLog.CustomerName = string.Empty;
                    errorLog.VendorName = dr.Vendor;
                    errorLog.DocNumber = dr.ReceivingNum;

                    entitiesToSave.Add(errorLog);
                }
            }

            // Persists the single error or history row built above.
            if (entitiesToSave.Count > 0)
            {
                GPM.SaveEntitesSafely(entitiesToSave, LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
            }
        }
        #endregion
    }
}
