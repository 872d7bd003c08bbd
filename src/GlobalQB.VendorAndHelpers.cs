/*
 * Resolves a vendor name to a QuickBooks list ID, and holds small helpers for bill line text,
 * configured-ID predicates, sync timestamps and ampersand escaping. CheckVendor searches the
 * active local vendor master rows first. If none match, it queries QuickBooks. A vendor found
 * there is copied into the local master through AddVendorToRT. A vendor missing from QuickBooks is
 * built from the local Vendor table, added to QuickBooks, then copied locally. The steps share the
 * _checkpoint_Vendor field, so an exception message names the last step reached. They also share
 * the HelpClass.retMessage response collection, which each QuickBooks call overwrites before the
 * next step reads it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using EntityServices.Services;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using IdeaBlade.Persistence.Rdb;
using QBDCls;
using RT_QbDesktopLink.QBDesktopClasses;
using RT_QbDesktopLink.QBDesktopClasses.HelperClass;
using RT_QbDesktopLink.ViewModels;
using RT2_5.Models;

namespace RT_QbDesktopLink {
    public sealed partial class GlobalQB {
        /// <summary>
        /// Lazy creates the single GlobalQB instance on the first read of its Value and reuses it
        /// afterwards.
        /// </summary>
        private static readonly Lazy<GlobalQB> lazy = new Lazy<GlobalQB>(() => new GlobalQB());

        /// <summary>
        /// Returns IsMatch true when the vendor is found or created, and writes the vendor's
        /// QuickBooks list ID to CusID. CusID is left untouched on a miss or an error. Every
        /// failure, including an exception, comes back as ErrorMsg and is never rethrown.
        /// </summary>
        public QbCheckResult CheckVendor(string vendorName, ref string CusID) {
            QbCheckResult result = new QbCheckResult();

            //tracking in case we have an exception
            _checkpoint_Vendor = "Start";
            try
            {
                var globalPm = GlobalPM.Instance;
                // The input is normalized once, and every comparison below normalizes the stored
                // names with the same CleanToUpper call, so both sides are matched in the same
                // form.
                var vendorNameClean = vendorName.CleanToUpper();

                // A live connection forces DataSourceThenCache, so the lists are read from the
                // database rather than from possibly stale cached entities. The same strategy is
                // reused for the Vendor query later.
                var rtQueryStrat = QueryStrategy.Normal;
                globalPm.CheckIsConnected();
                if (globalPm.IsConnected) {
                    rtQueryStrat = QueryStrategy.DataSourceThenCache;
                    LogWarning(nameof(CheckVendor), "Using QueryStrategy.DataSourceThenCache", Properties.Settings.Default.LoggingLevel);
                }
                else {
                    LogWarning(nameof(CheckVendor), "Using QueryStrategy.Normal", Properties.Settings.Default.LoggingLevel);
                }

                _checkpoint_Vendor = "QueryStrategy Set";

                using (var qb_VendorMasterService = new QB_VendorMasterService())
                {
                    LogWarning(nameof(CheckVendor), $"Check Vendor Exists in RT by name: {vendorNameClean}", Properties.Settings.Default.LoggingLevel);
                    globalPm.CheckIsConnected();

                    //get all the compare names
                    _checkpoint_Vendor = "Retrieving Compare List";
                    var qVendList = new RdbQuery(typeof(QB_VendorMaster));
                    // Only active master rows take part in the name match, so an inactive vendor
                    // falls through to the QuickBooks check.
                    qVendList.AddClause(QB_VendorMasterDataRow.ActiveEntityColumn, EntityQueryOp.EQ, true);
                    var vendList = qb_VendorMasterService.ToEntityList(globalPm.PersistenceManager, LoggingService.Instance, qVendList, rtQueryStrat, Properties.Settings.Default.LoggingLevel);

                    //convert to vms just in case
                    _checkpoint_Vendor = "Building Compare VMs";
                    var vendVmList = new List<QB_VendorMasterViewModel>();
                    foreach (var vend in vendList) {
                        vendVmList.Add(new QB_VendorMasterViewModel(vend));
                    }

                    QB_VendorMasterViewModel foundVendVM = null;

                    //Stage and loop through checks in order of priority - Display > Company > GivenName - trying RT first
                    _checkpoint_Vendor = "Checking by DisplayName";
                    // The three passes run in priority order and the first hit returns at once. A
                    // name equal to one vendor's company name and another's display name resolves
                    // to the display-name match. Among duplicates within one pass, the first in
                    // list order wins.
                    foundVendVM = vendVmList?.FirstOrDefault(f => f.DisplayNameCompare.CleanToUpper().Equals(vendorNameClean));

                    if (foundVendVM != null)
                    {
                        LogWarning(nameof(CheckVendor), $"Vendor '{foundVendVM.CompanyName}' found in Realtime DB by DisplayName", Properties.Settings.Default.LoggingLevel);
                        CusID = foundVendVM.CustomerDId;
                        result.IsMatch = true;
                        return result;
                    }

                    _checkpoint_Vendor = "Checking by CompanyName";
                    foundVendVM = vendVmList?.FirstOrDefault(f => f.CompanyNameCompare.CleanToUpper().Equals(vendorNameClean));
                    if (foundVendVM != null)
                    {
                        LogWarning(nameof(CheckVendor), $"Vendor '{foundVendVM.CompanyName}' found in Realtime DB by CompanyName", Properties.Settings.Default.LoggingLevel);
                        CusID = foundVendVM.CustomerDId;
                        result.IsMatch = true;
                        return result;
                    }

                    _checkpoint_Vendor = "Checking by GivenName";
                    foundVendVM = vendVmList?.FirstOrDefault(f => f.GivenNameCompare.CleanToUpper().Equals(vendorNameClean));
                    if (foundVendVM != null)
                    {
                        LogWarning(nameof(CheckVendor), $"Vendor '{foundVendVM.CompanyName}' found in Realtime DB by GivenName", Properties.Settings.Default.LoggingLevel);
                        CusID = foundVendVM.CustomerDId;
                        result.IsMatch = true;
                        return result;
                    }
                }

                // This point is reached only when none of the three local passes matched.
                _checkpoint_Vendor = "Vendor not found in RT database";
                //*****************Start Check In QuickBooks*******************
                LogWarning(nameof(CheckVendor), $"Check Vendor Exists in QB By Name: {vendorNameClean}", Properties.Settings.Default.LoggingLevel);

                _checkpoint_Vendor = "Querying QuickBooks";
                // The response lands in the shared HelpClass.retMessage. Status is read from it
                // here, before the AddVendor call below replaces it.
                HelpClass.retMessage = QBDVendor.CheckVendor_Exists_ByName(vendorNameClean);
                _checkpoint_Vendor = "Query QuickBooks Done";
                var status = HelpClass.retMessage["Status"];
                _checkpoint_Vendor = "Pulled Query Status";


                LogWarning(nameof(CheckVendor), $"Check Vendor Status: {status}", Properties.Settings.Default.LoggingLevel);
                // The name is unknown to QuickBooks, so the vendor's details are taken from the
                // local Vendor table and pushed to QuickBooks.
                if (status == QBDVendor.Status_NoVendorFound) {
                    _checkpoint_Vendor = "No Vendor Found";
                    using (var vendorService = new VendorService()) {
                        LogTrace("CheckVendor CheckIsConnected", GlobalPM.Instance.CheckIsConnected(), Properties.Settings.Default.LoggingLevel);
                        var qVendor = new RdbQuery(typeof(Vendor));
                        _checkpoint_Vendor = "Pulling RT Vendors";
                        var vendList = vendorService.ToEntityList(GlobalPM.Instance.PersistenceManager, LoggingService.Instance, qVendor, rtQueryStrat, Properties.Settings.Default.LoggingLevel);
                        HelpClass.WriteErrorLogs($"Search RT Vendors for: {vendorNameClean} among {vendList?.Count ?? 0} RT Vendors");
                        // A null Name is treated as empty so CleanToUpper does not run on null.
                        // The match is against the whole cleaned name, and the first equal entry
                        // is used.
                        Vendor foundVend = vendList?.FirstOrDefault(f => (f.Name ?? string.Empty).CleanToUpper().Equals(vendorNameClean));
                        _checkpoint_Vendor = "Attempted To Find Specific Vendor In RT Results";
                        if (foundVend != null && !foundVend.IsNullEntity) {
                            _checkpoint_Vendor = "Building Push Info";
                            // vendData is a field reused across calls, so it is emptied here to
                            // keep values from an earlier vendor out of this request.
                            vendData.Clear();

                            if (!string.IsNullOrWhiteSpace(foundVend.Name)) {
                                // The local vendor has one name, which fills both the QuickBooks
                                // Name and CompanyName.
                                vendData.Add("Name", foundVend.Name.RemoveSpecialCharacters("Customer"));
                                vendData.Add("CompanyName", foundVend.Name.RemoveSpecialCharacters("Customer"));
                            }

                            if (!string.IsNullOrWhiteSpace(foundVend.ContactName)) {
                                // The first space-separated word becomes FirstName and the rest is
                                // rejoined with single spaces as LastName. For example, "Mary Ann
                                // Smith" gives FirstName "Mary" and LastName "Ann Smith". A
                                // one-word contact gets no LastName.
                                var nameSplit = foundVend.ContactName.Split(' ').ToList();
                                if (nameSplit.Count() > 0)
                                    vendData.Add("FirstName", nameSplit[0].RemoveSpecialCharacters("Customer"));
                                if (nameSplit.Count() > 1) {
                                    var lastName = string.Join(" ", nameSplit.Skip(1));
                                    vendData.Add("LastName", lastName.RemoveSpecialCharacters("Customer"));
                                }
                            }

                            if (!string.IsNullOrWhiteSpace(foundVend.Phone))
                                vendData.Add("Phone", foundVend.Phone.RemoveSpecialCharacters("Phone"));

                            if (!string.IsNullOrWhiteSpace(foundVend.Fax))
                                vendData.Add("Fax", foundVend.Fax.RemoveSpecialCharacters("Phone"));

                            if (!string.IsNullOrWhiteSpace(foundVend.Notes))
                                vendData.Add("Notes", foundVend.Notes.RemoveSpecialCharacters("Phone"));

                            if (!string.IsNullOrWhiteSpace(foundVend.Email))
                                vendData.Add("Email", foundVend.Email.RemoveSpecialCharacters(""));

                            if (!string.IsNullOrWhiteSpace(foundVend.Address1))
                                vendData.Add("BAddr1", foundVend.Address1.RemoveSpecialCharacters("Address"));
                            if (!string.IsNullOrWhiteSpace(foundVend.Address2))
                                vendData.Add("BAddr2", foundVend.Address2.RemoveSpecialCharacters("Address"));
                            if (!string.IsNullOrWhiteSpace(foundVend.City))
                                vendData.Add("BCity", foundVend.City.RemoveSpecialCharacters("City"));
                            if (!string.IsNullOrWhiteSpace(foundVend.Zip))
                                vendData.Add("BPostalCode", foundVend.Zip.RemoveSpecialCharacters("Zip"));
                            // Missing keys read as null here, so BillAddress is added with an
                            // empty value only when at least one billing part was filled above.
                            if (vendData["BAddr1"] != null || vendData["BAddr2"] != null || vendData["BCity"] != null || vendData["BPostalCode"] != null || vendData["BCountry"] != null)
                                vendData.Add("BillAddress", "");
                            LogTrace(nameof(CheckVendor), "Starting Add Vendor", Properties.Settings.Default.LoggingLevel);
                            _checkpoint_Vendor = "Starting Add Vendor";
                            HelpClass.retMessage = QBDVendor.AddVendor(vendData);
                            _checkpoint_Vendor = "Add Vendor Done, Processing Result";
                            // Only the VendorAdded status counts as success. Any other status
                            // leaves IsMatch false and reports the FullName from the response.
                            if (HelpClass.retMessage["Status"] == QBDVendor.Status_VendorAdded) {
                                _checkpoint_Vendor = "Adding Vendor To QB And RT";
                                LogWarning(nameof(CheckVendor), $"Vendor Added To QB, Adding To RT", Properties.Settings.Default.LoggingLevel);
                                // retMessage now holds the AddVendor response, so the new local
                                // master row and CusID take the list ID that QuickBooks just
                                // assigned.
                                CusID = AddVendorToRT(globalPm.PersistenceManager, HelpClass.retMessage);
                                _checkpoint_Vendor = "Vendor Added To QB And RT";
                                result.IsMatch = true;
                                result.ErrorMsg = "Vendor Added To QB";
                            }
                            else {
                                _checkpoint_Vendor = "Failed To Add Vendor To QB";
                                string error = "Error In Quickbooks Create VendorName: " + HelpClass.retMessage["FullName"];
                                HelpClass.WriteErrorLogs(error);
                                LogWarning(nameof(CheckVendor), error, Properties.Settings.Default.LoggingLevel);
                                result.ErrorMsg = error;
                            }
                        }
                        else {
                            // Could not pull the vendor
                            _checkpoint_Vendor = "Could Not Pull RT Vendor";
                            // The message uses the raw vendorName, not the cleaned one, so the log
                            // shows exactly what the caller passed.
                            string compErr = string.Format("Could not pull RT Vendor: '{0}' among {1} RT Vendors.", vendorName, vendList?.Count ?? 0);
                            LogWarning(nameof(CheckVendor), compErr, Properties.Settings.Default.LoggingLevel);
                            HelpClass.WriteErrorLogs(compErr);
                            result.ErrorMsg = compErr;
                        }
                    }
                }
                else if (status == QBDVendor.Status_FindVendor) {
                    _checkpoint_Vendor = "Vendor Found";
                    CusID = AddVendorToRT(globalPm.PersistenceManager, HelpClass.retMessage);
                    _checkpoint_Vendor = "Vendor Added To RT";
                    clsCommon.WriteErrorLogs($"Vendor is found in QB;Vendor:{vendorName.RemoveSpecialCharacters("")}");
                    LogTrace(nameof(CheckVendor), $"Vendor is found in QB;Vendor:{vendorName.RemoveSpecialCharacters("")}", Properties.Settings.Default.LoggingLevel);

                    result.IsMatch = true;
                }
                else {
                    // Any other status string is passed back as the error. The raw request and
                    // response are logged to show what QuickBooks returned.
                    _checkpoint_Vendor = "Result Status Unknown";
                    result.ErrorMsg = status;
                    result.IsMatch = false;
                    LoggingService.Instance.LogTrace(nameof(CheckVendor), $"Vendor RAW REQUEST: {QBDVendor.QBRequest}", Properties.Settings.Default.LoggingLevel);
                    LoggingService.Instance.LogTrace(nameof(CheckVendor), $"Vendor RAW RESPONSE: {QBDVendor.QBResponse}", Properties.Settings.Default.LoggingLevel);
                }
            }
            catch (Exception ex) {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                // The message is appended so any text already in LogString is kept.
                result.LogString = result.LogString + Environment.NewLine + $"CheckVendor Exception: {ex.Message}";
                result.ErrorMsg = $"Check Vendor Exception: {ex.Message}, Checkpoint: {_checkpoint_Vendor}";
            }

            return result;
        }

        /// <summary>
        /// Creates a local vendor master row from a QuickBooks vendor response, saves it, and
        /// returns the row's list ID. Both GivenName and DisplayName take the response's FullName.
        /// The checkpoint advances after each field, so a failure in CheckVendor names the field
        /// being set. Fields are read from the collection passed in, which both callers take from
        /// HelpClass.retMessage.
        /// </summary>
        string AddVendorToRT(PersistenceManager manager, NameValueCollection collection) {
            _checkpoint_Vendor = "Creating QB Vendor Entity";
            var qb_vendor = QB_VendorMaster.Create(manager);
            _checkpoint_Vendor = "QB Vendor Entity Created";

            //object type fields
            qb_vendor.CustomerDId = NameValueUtils.GetValue(collection, "ListID");
            _checkpoint_Vendor = "QB Vendor CustomerDId Set";
            //object type fields with clean
            qb_vendor.GivenName = NameValueUtils.GetValue_WithCleanup(collection, "FullName");
            _checkpoint_Vendor = "QB Vendor GivenName Set";
            qb_vendor.FamilyName = NameValueUtils.GetValue_WithCleanup(collection, "LastName");
            _checkpoint_Vendor = "QB Vendor FamilyName Set";
            qb_vendor.DisplayName = NameValueUtils.GetValue_WithCleanup(collection, "FullName");
            _checkpoint_Vendor = "QB Vendor DisplayName Set";
            qb_vendor.CompanyName = NameValueUtils.GetValue_WithCleanup(collection, "CompanyName");
            _checkpoint_Vendor = "QB Vendor CompanyName Set";
            qb_vendor.Line1 = NameValueUtils.GetValue_WithCleanup(collection, "Addr1");
            _checkpoint_Vendor = "QB Vendor Line1 Set";
            qb_vendor.Line2 = NameValueUtils.GetValue_WithCleanup(collection, "Addr2");
            _checkpoint_Vendor = "QB Vendor Line2 Set";
            qb_vendor.City = NameValueUtils.GetValue_WithCleanup(collection, "City");
            _checkpoint_Vendor = "QB Vendor City Set";
            qb_vendor.PostalCode = NameValueUtils.GetValue_WithCleanup(collection, "PostalCode");
            _checkpoint_Vendor = "QB Vendor PostalCode Set";
            // Active defaults to true when IsActive is missing, cannot be parsed, or reading it
            // throws. Only a parsable false marks the row inactive. bool.TryParse accepts "false"
            // in any case, while a value such as "0" fails to parse and leaves the vendor active.
            try {
                var sActive = NameValueUtils.GetValue(collection, "IsActive");
                if (bool.TryParse(sActive, out var active)) {
                    qb_vendor.Active = active;
                }
                else {
                    qb_vendor.Active = true;
                }
            }
            catch {
                qb_vendor.Active = true;
            }
            _checkpoint_Vendor = "QB Vendor Active Set";

            // The entity is saved before its ID is returned, so the caller receives an ID that
            // already has a stored local row.
            GlobalPM.Instance.SaveEntitesSafely(new EntityList<Entity>() {qb_vendor}, LoggingService.Instance, Properties.Settings.Default.LoggingLevel);
            _checkpoint_Vendor = "QB Vendor Saved";
            return qb_vendor.CustomerDId;
        }


        /// <summary>
        /// Writes one bill line for a receiving into ItemInfos and reports success through IsMatch.
        /// Failures are logged and returned as ErrorMsg, and the StringBuilder is left unchanged.
        /// </summary>
        public QbCheckResult ItemBillInfo(viewQuickBooksReceivingViewModel dr, ref StringBuilder ItemInfos, string qbItemId)
        {
            QbCheckResult result = new QbCheckResult();

            try
            {
                // A null or zero TotalCost or TotalFreight contributes nothing, so price starts
                // from 0 in that case.
                decimal price = 0;
                string LineDesc = "";

                if (dr.TotalCost != null && dr.TotalCost != 0)
                {
                    price = (decimal)dr.TotalCost;
                }
                if (dr.TotalFreight != null && dr.TotalFreight != 0)
                {
                    price = price + (decimal)dr.TotalFreight;
                }

                // Example: a cost of 100, freight of 10 and a discount of 5 gives a price of 105,
                // which is written as "105.00".
                price -= dr.TotalDiscountAmount;


                // Appends one line as "id==qty=amount=desc", with quantity fixed at 1. Group
                // separators are removed from the amount. A receiving sent as a vendor credit (no
                // positive TotalCost) drops the minus sign, so -1,234.50 is written as 1234.50; a
                // bill keeps it, so a discount above cost and freight stays a credit on the line.
                ItemInfos.Append(qbItemId + "==" + "1" + "=" + (dr.TotalCost > 0 ? price : Math.Abs(price)).ToString("N2").Replace(",", "") + "=" + LineDesc);
                result.IsMatch = true;
            }
            catch (Exception e)
            {
                LoggingService.Instance.LogException(e, GlobalPM.Instance.ExCoreInfo);
                result.LogString = result.LogString + Environment.NewLine + $"ItemsBillInfo Exception: {e.Message}";
                result.ErrorMsg = $"ItemsBillInfo Exception: {e.Message}";

            }
            return result;
        }

        /// <summary>
        /// This overload for receiving payments returns a new result without touching ItemInfos.
        /// </summary>
        public QbCheckResult ItemBillInfo(viewQuickBooksReceivingPaymentViewModel dr, ref StringBuilder ItemInfos, string qbItemId)
        {
            QbCheckResult result = new QbCheckResult();

            try
            {


            }
            catch (Exception e)
            {
                LoggingService.Instance.LogException(e, GlobalPM.Instance.ExCoreInfo);
            }
            return result;
        }



        #region Entities test
        /// <summary>
        /// Each predicate tests one master row against one ID from ConfigVM. Items are compared by
        /// CustomerDId and accounts by QuickBookDId, so each one is shaped to act as a lookup
        /// filter over a list of master rows.
        /// </summary>
        private bool IsConfiguredItem(QB_ItemMaster f) => f.CustomerDId.Equals(ConfigVM.ItemId);

        private bool IsDepositAccount(QB_AccountMaster f) => f.QuickBookDId.Equals(ConfigVM.DepositId);

        private bool IsCogsAccount(QB_AccountMaster f) => f.QuickBookDId.Equals(ConfigVM.CogsAccountId);

        private bool IsInventoryAssetAccount(QB_AccountMaster f) => f.QuickBookDId.Equals(ConfigVM.InventoryAssetAccountId);

        private bool IsSubTotalAccount(QB_AccountMaster f) => f.QuickBookDId.Equals(ConfigVM.SubTotalAccountId);

        private bool IsTaxCollectedAccount(QB_AccountMaster f) => f.QuickBookDId.Equals(ConfigVM.TaxCollectedAccountId);

        private bool IsMerchandiseSalesAccount(QB_AccountMaster f) => f.QuickBookDId.Equals(ConfigVM.MerchandiseSalesAccountId);

        private bool IsTendersAccount(QB_AccountMaster f) => f.QuickBookDId.Equals(ConfigVM.TendersAccountId);

        private bool IsTendersCounterAccount(QB_AccountMaster f) => f.QuickBookDId.Equals(ConfigVM.TendersCounterAccountId);

        private bool IsCashCreditAccount(QB_AccountMaster f) => f.QuickBookDId.Equals(ConfigVM.CashCreditAccountId);

        private bool IsCashDebitAccount(QB_AccountMaster f) => f.QuickBookDId.Equals(ConfigVM.CashDebitAccountId);

        private bool IsEpsCreditAccount(QB_AccountMaster f) => f.QuickBookDId.Equals(ConfigVM.EpsCreditAccountId);

        private bool IsEpsDebitAccount(QB_AccountMaster f) => f.QuickBookDId.Equals(ConfigVM.EpsDebitAccountId);

        private bool IsCheckCreditAccount(QB_AccountMaster f) => f.QuickBookDId.Equals(ConfigVM.CheckCreditAccountId);

        #endregion



        /// <summary>
        /// This and the next two methods only move a stored sync time forward. A null new time is
        /// ignored, and an earlier time never replaces a later one.
        /// </summary>
        void UpdateLastSyncArTime(DateTime? newTime) {
            if (!newTime.HasValue) return;
            if (QbCredential.LastSyncArTime < newTime) QbCredential.LastSyncArTime = newTime;
        }

        void UpdateLastSyncBillTime(DateTime? newTime) {
            if (!newTime.HasValue) return;
            if (QbCredential.LastSyncBillTime < newTime) QbCredential.LastSyncBillTime = newTime;
        }

        void UpdateLastSyncInvoiceTime(DateTime? newTime) {
            if (!newTime.HasValue) return;
            if (QbCredential.LastSyncInvoiceTime < newTime) QbCredential.LastSyncInvoiceTime = newTime;
        }

        /// <summary>
        /// Unlike the other updaters, this one also replaces a stored null, so the first payment
        /// sync always records a time.
        /// </summary>
        void UpdateLastPaymentSyncTime(DateTime newTime) {
            if (QbCredential.LastPaymentTime == null || QbCredential.LastPaymentTime < newTime) {
                QbCredential.LastPaymentTime = newTime;
            }
        }

        /// <summary>
        /// Keeps the later of the stored unpaid-invoice time and the new one.
        /// </summary>
        void UpdateLastUnpaidSynctime(DateTime newTime) {
            if (QbCredential.LastUnpaidInvoiceTime < newTime) {
                QbCredential.LastUnpaidInvoiceTime = newTime;
            }
        }

        /// <summary>
        /// First collapses stacked "&amp;amp;" escapes down to bare "&amp;", then escapes every
        /// "&amp;" once. For example, "A &amp;amp;amp; B" becomes "A &amp;amp; B" after two passes
        /// and ends as "A &amp;amp; B". A raw "A &amp; B" also ends as "A &amp;amp; B". The counter
        /// caps the loop at six replace passes, so very deep nesting is only partly collapsed.
        /// </summary>
        string EscapeSpecialCharacter(string input) {
            var preStr = input;
            var count = 5;
            try {
                while (true) {
                    preStr = preStr.Replace("&amp;", "&");
                    if (!preStr.Contains("&amp;") || count <= 0) break;
                    count--;
                }
                preStr = preStr.Replace("&", "&amp;");
            }
            catch (Exception ex) {
                // On an exception the partly processed string is still returned instead of
                // throwing.
                LoggingService.Instance.LogException(ex, Properties.Settings.Default.LoggingLevel);
            }
            return preStr;
        }
    }
}
