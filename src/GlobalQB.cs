/*
 * Holds the single shared QuickBooks link object and the state that its partial parts share: the
 * configuration and its view model, request buffers, outcome counters, and audit ids looked up
 * once at construction. LoadConfigNames copies display names and the deposit type into the view
 * model from locally stored QuickBooks accounts and items, and the payment sync relies on that
 * deposit type. StartQbSession opens a QuickBooks session and leaves the reason for failure in
 * HelpClass.retMessage. The logging and save helpers wrap LoggingService and GlobalPM.
 * AccountInfoJournal builds the "^"-separated journal lines for a daily store summary from the
 * configured accounts.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Text;
using DevExpress.XtraEditors;
using EntityServices.DTO;
using EntityServices.Services;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using QBDCls;
using RT2_5.Models;
using RT_QbDesktopLink.Enums;
using RT_QbDesktopLink.Properties;
using RT_QbDesktopLink.QBDesktopClasses;
using RT_QbDesktopLink.ViewModels;

namespace RT_QbDesktopLink
{
    public sealed partial class GlobalQB
    {
        /// <summary>
        /// Every caller shares this one instance, including its buffers and counters.
        /// </summary>
        public static GlobalQB Instance => lazy.Value;

        /// <summary>
        /// The empty default handler lets SendMessage be raised without a null check when nothing
        /// has subscribed (the configuration forms run the same methods without the main window).
        /// </summary>
        public event MainMessagePumpEvent SendMessage = delegate (MessagePumpSwitchEnum c, string e) { };

        /// <summary>
        /// The company's QuickBooks link settings and their view model. MainForm.LoadQBDConfig sets both
        /// to the same objects it keeps itself, so edits made here are the ones it saves.
        /// </summary>
        public QBD_Config QbCredential;
        /// <summary>
        /// Null until it is set from the main form. LoadConfigNames, AccountInfoJournal and
        /// SyncPayment all dereference it, so it must be set before any of them runs.
        /// </summary>
        public QBD_ConfigViewModel ConfigVM = null;

        /// <summary>
        /// Created on the first customer load and kept across calls (LoadQBCustomersFull).
        /// </summary>
        private List<QB_CustomerMasterViewModel> _qbCustomers = null;

        // Request buffers shared by the parts of this class; each request clears its buffer first.
        private NameValueCollection custData = new NameValueCollection();
        private NameValueCollection retData = new NameValueCollection();
        private NameValueCollection retQueryData = new NameValueCollection();
        private NameValueCollection retUpdateData = new NameValueCollection();
        private NameValueCollection vendData = new NameValueCollection();
        /// <summary>
        /// Passed by ref to the invoice builder and sent as the ItemsInfo string in a payment
        /// request.
        /// </summary>
        private StringBuilder ItemInfo = new StringBuilder();

        private string _checkpoint_Vendor = string.Empty;

        /// <summary>
        /// SyncPayment increments one of these per outcome. A query error counts as a customer
        /// error, and a history hit counts as already synced even when the record is only updated.
        /// </summary>
        private int _count_alreadySynced = 0;
        private int _count_success = 0;
        private int _count_SyncError = 0;
        private int _count_CustomerError = 0;
        private int _count_ItemError = 0;
        private int _count_Exception = 0;

        /// <summary>
        /// Each stays 0 when its lookup below finds no row.
        /// </summary>
        private long _employeeId = 0;
        private long _invGroupId = 0;
        private long _workstationId = 0;
        List<long> _badIdList = new List<long>();

        /// <summary>
        /// Looks up the ids written into AR audit records: the "rtadmin" employee, the first inventory
        /// group and a workstation of that group. Runs on the first read of Instance, so the persistence
        /// manager must exist by then.
        /// </summary>
        private GlobalQB()
        {
            using (var _service = new EmployeeService())
            {
                IdeaBlade.Persistence.Rdb.RdbQuery rdbQuery =
                    new IdeaBlade.Persistence.Rdb.RdbQuery(typeof(Employee));

                // Only the employee whose user name is exactly "rtadmin" is matched; with several
                // matches, the first returned is used.
                rdbQuery.AddClause(EmployeeDataRow.UserNameEntityColumn, IdeaBlade.Persistence.EntityQueryOp.EQ, "rtadmin");

                var employee = _service.ToEntityList(GlobalPM.Instance.PersistenceManager, LoggingService.Instance,
                    rdbQuery, QueryStrategy.Normal, Settings.Default.LoggingLevel)?.FirstOrDefault();

                if (employee != null && !employee.IsNullEntity)
                {
                    _employeeId = employee.EmployeeId;
                }
            }

            using (var _service = new InvGroupService())
            {
                // The query has no clause, so whichever inventory group comes back first is used.
                IdeaBlade.Persistence.Rdb.RdbQuery rdbQuery =
                    new IdeaBlade.Persistence.Rdb.RdbQuery(typeof(InvGroup));

                var invGroup = _service.ToEntityList(GlobalPM.Instance.PersistenceManager, LoggingService.Instance,
                    rdbQuery, QueryStrategy.Normal, Settings.Default.LoggingLevel)?.FirstOrDefault();

                if (invGroup != null && !invGroup.IsNullEntity)
                {
                    _invGroupId = invGroup.InvGroupId;
                }
            }

            using (var _service = new WorkstationService())
            {
                IdeaBlade.Persistence.Rdb.RdbQuery rdbQuery =
                    new IdeaBlade.Persistence.Rdb.RdbQuery(typeof(Workstation));

                // Depends on the inventory group query having run first.
                rdbQuery.AddClause(WorkstationDataRow.InvGroupIdEntityColumn, IdeaBlade.Persistence.EntityQueryOp.EQ, _invGroupId);

                // When no inventory group was found, this searches for group id 0.
                var workstation = _service.ToEntityList(GlobalPM.Instance.PersistenceManager, LoggingService.Instance,
                    rdbQuery, QueryStrategy.Normal, Settings.Default.LoggingLevel)?.FirstOrDefault();

                if (workstation != null && !workstation.IsNullEntity)
                {
                    _workstationId = workstation.WorkstationId;
                }
            }
        }

        /// <summary>
        /// Fills the names and the deposit type that the view model does not load itself, from the
        /// QuickBooks accounts and items held in the store database (the lists the mapping form offers).
        /// A configured id with no matching row leaves its name null.
        /// </summary>
        public void LoadConfigNames()
        {
            // Any exception is logged and swallowed. Names assigned before the failure keep their
            // new values, and the rest keep their old ones.
            try
            {
                var gpm = GlobalPM.Instance;
                // The strategy comes from GlobalPM, so lookups follow its current connection
                // state.
                var strategy = gpm.GetQueryStrategy();
                EntityList<QB_AccountMaster> accounts;
                EntityList<QB_ItemMaster> items;

                using (var service = new QB_AccountMasterService())
                {
                    accounts = service.SearchBy(gpm.PersistenceManager, new QB_AccountMasterSearchDTO(0), LoggingService.Instance, strategy, Settings.Default.LoggingLevel);
                }

                using (var service = new QB_ItemMasterService())
                {
                    items = service.SearchBy(gpm.PersistenceManager, new QB_ItemMasterSearchDTO(0), LoggingService.Instance, strategy, Settings.Default.LoggingLevel);
                }

                // Each name is taken from the first row its predicate matches, or left null when
                // none does.
                ConfigVM.ItemName = items.Find(IsConfiguredItem)?.Name;

                // Both the deposit name and the deposit type come from the same account row.
                // SyncPayment checks this type before sending a deposit account.
                var deposit = accounts.Find(IsDepositAccount);
                ConfigVM.DepositName = deposit?.Name;
                ConfigVM.DepositType = deposit?.AccountType;

                ConfigVM.CogsAccountName = accounts.Find(IsCogsAccount)?.Name;
                ConfigVM.InventoryAssetAccountName = accounts.Find(IsInventoryAssetAccount)?.Name;
                ConfigVM.SubTotalAccountName = accounts.Find(IsSubTotalAccount)?.Name;
                ConfigVM.TaxCollectedAccountName = accounts.Find(IsTaxCollectedAccount)?.Name;
                ConfigVM.MerchandiseSalesAccountName = accounts.Find(IsMerchandiseSalesAccount)?.Name;
                ConfigVM.TendersAccountName = accounts.Find(IsTendersAccount)?.Name;
                ConfigVM.TendersCounterAccountName = accounts.Find(IsTendersCounterAccount)?.Name;
                ConfigVM.CashCreditAccountName = accounts.Find(IsCashCreditAccount)?.Name;
                ConfigVM.CashDebitAccountName = accounts.Find(IsCashDebitAccount)?.Name;
                ConfigVM.EpsCreditAccountName = accounts.Find(IsEpsCreditAccount)?.Name;
                ConfigVM.EpsDebitAccountName = accounts.Find(IsEpsDebitAccount)?.Name;
                ConfigVM.CheckCreditAccountName = accounts.Find(IsCheckCreditAccount)?.Name;
                ConfigVM.CheckDebitAccountName = accounts.Find(IsCheckDebitAccount)?.Name;
                ConfigVM.StoreCreditCreditAccountName = accounts.Find(IsStoreCreditCreditAccount)?.Name;
                ConfigVM.StoreCreditDebitAccountName = accounts.Find(IsStoreCreditDebitAccount)?.Name;
                ConfigVM.GiftCardCreditAccountName = accounts.Find(IsGiftCardCreditAccount)?.Name;
                ConfigVM.GiftCardDebitAccountName = accounts.Find(IsGiftCardDebitAccount)?.Name;
                ConfigVM.ArChargeCreditAccountName = accounts.Find(IsArChargeCreditAccount)?.Name;
                ConfigVM.ArChargeDebitAccountName = accounts.Find(IsArChargeDebitAccount)?.Name;
                ConfigVM.CustomTenderCreditAccountName = accounts.Find(IsCustomTenderCreditAccount)?.Name;
                ConfigVM.CustomTenderDebitAccountName = accounts.Find(IsCustomTenderDebitAccount)?.Name;

                // These flags are copied from QbCredential, so QbCredential must also be set
                // before this runs.
                ConfigVM.SyncPayments = QbCredential.SyncPayments;
                ConfigVM.SyncFinanceCharges = QbCredential.SyncFinanceCharges;
            }
            catch (Exception ex)
            {
                // The exception is logged without being rethrown, so callers cannot tell that some
                // names may not have loaded.
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        /// <summary>
        /// Opens a QuickBooks session on the company file and version held in HelpClass (copied there
        /// from the configuration; a blank file, as Get Access leaves it, opens the file QuickBooks has
        /// open). Returns true when the session is open; otherwise the reason is in
        /// HelpClass.retMessage["Status"]. Callers close the connection afterwards either way.
        /// </summary>
        public bool StartQbSession(string caller)
        {
            bool sessionOpen = false;
            try
            {
                LogTrace(nameof(StartQbSession), $"{caller}: QB File: {HelpClass.QBCompanyFile}, QB Version: {HelpClass.QBVersion}", Settings.Default.LoggingLevel);

                // HelpClass.QBCompanyFile and QBVersion must already be copied from the
                // configuration before this call.
                sessionOpen = HelpClass.SessBegin();
                // Guarantees a readable Status for callers and for the trace below when SessBegin
                // fails without setting one.
                if (!sessionOpen && string.IsNullOrWhiteSpace(HelpClass.retMessage?["Status"]))
                {
                    HelpClass.retMessage = new NameValueCollection { { "Status", $"Could not open a QuickBooks session on '{HelpClass.QBCompanyFile}'" } };
                }
            }
            catch (Exception ex)
            {
                // A thrown exception leaves sessionOpen false, with the exception message as the
                // status.
                HelpClass.retMessage = new NameValueCollection { { "Status", ex.Message } };
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }

            // Reads retMessage only when the session failed, and both failure paths above have set
            // it.
            LogTrace(nameof(StartQbSession), $"{caller}: Session Open: {sessionOpen}" + (sessionOpen ? string.Empty : $", Status: {HelpClass.retMessage["Status"]}"), Settings.Default.LoggingLevel);
            return sessionOpen;
        }

        /// <summary>
        /// Passes a progress message to the main window's worker through SendMessage.
        /// </summary>
        public void ReportProgress(string message)
        {
            // Progress is always tagged for the bgwQbSync worker, whatever the caller is.
            SendMessage(MessagePumpSwitchEnum.bgwQbSync, message);
        }

        /// <summary>
        /// Writes to both the logging service and the HelpClass error log. The warning and debug
        /// helpers below write only to the logging service.
        /// </summary>
        public void LogTrace(string methodName, string message, string loggingLevel)
        {
            LoggingService.Instance.LogTrace(methodName, message, loggingLevel);
            HelpClass.WriteErrorLogs(methodName + " - " + message);
        }

        public void LogWarning(string methodName, string message, string loggingLevel)
        {
            LoggingService.Instance.LogWarning(methodName, message, loggingLevel);
        }

        public void LogDebug(string methodName, string message, string loggingLevel)
        {
            LoggingService.Instance.LogDebug(methodName, message, loggingLevel);
        }

        /// <summary>
        /// Returns null when the table has no such column, so a missing column can be told from an
        /// empty value.
        /// </summary>
        public string RowGetValue(DataRow row, string column) => DataRowUtils.GetValue(row, column);

        /// <summary>
        /// Saves the collected entities in one call and returns whether the save succeeded; the row
        /// states of the saved entities are reset by the save. An empty list has nothing to fail.
        /// </summary>
        public bool SaveEntities(EntityList<Entity> eList, string typeName, bool showMessages)
        {
            // An empty list reports success without touching the database or the connection.
            if (eList.Count == 0)
            {
                if (showMessages) XtraMessageBox.Show("No New " + typeName + " to save.");
                return true;
            }

            // The connection check runs before the save, so the save uses the current connection
            // state.
            GlobalPM.Instance.CheckIsConnected();
            var rslt = GlobalPM.Instance.SaveEntitesSafely(eList, LoggingService.Instance, Settings.Default.LoggingLevel);
            // Success requires SaveResult.Ok to be true, so a missing result or a missing
            // SaveResult counts as a failure.
            bool saved = rslt?.SaveResult?.Ok == true;

            if (saved)
                LogTrace("Save " + typeName, $"{eList.Count} {typeName} Saved", Settings.Default.LoggingLevel);
            else
                LogWarning("Save " + typeName, "Save Failed: " + (rslt?.SaveResult?.Exception?.Message ?? "Unknown Error"), Settings.Default.LoggingLevel);

            if (showMessages) XtraMessageBox.Show(saved ? typeName + " Saved" : typeName + " Save Failed");
            return saved;
        }

        #region AccountInfoJournal...
        //adding the store comment for journals to attribute QB sync errors
        public QbCheckResult AccountInfoJournal(viewQuickBooksStoreDailySummaryViewModel dr, ref StringBuilder ItemInfos)
        {
            // IsMatch is set to true only after every section finishes; an exception returns the
            // result without that step.
            QbCheckResult result = new QbCheckResult();
            try
            {
                // Every line is written as "Side=Account=Store=Amount", and lines are joined by
                // "^". Because ItemInfos is checked before each append, a caller passing a
                // non-empty builder gets a "^" before the first new line.
                string credit = "Credit";
                string debit = "Debit";
                #region ...Do COGS...
                if (!string.IsNullOrWhiteSpace(ConfigVM.CogsAccountName))
                {
                    // The amount is the absolute value, formatted with two decimals, with commas
                    // and any minus sign removed. For example, -1234.5 becomes "1234.50" on the
                    // credit side, and a positive value goes on the debit side. A null cost counts
                    // as 0 and writes a 0.00 debit.
                    decimal cogsAmt = Math.Abs((dr.CostOfGoodsSold == null ? 0 : dr.CostOfGoodsSold.Value));
                    string cogsDebitCredit = ((dr.CostOfGoodsSold == null ? 0 : dr.CostOfGoodsSold.Value) < 0 ? credit : debit);
                    if (ItemInfos.ToString() == "")
                        ItemInfos.Append(cogsDebitCredit + "=" + ConfigVM.CogsAccountName + "=" + dr.StoreName + "=" + cogsAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                    else
                        ItemInfos.Append("^" + cogsDebitCredit + "=" + ConfigVM.CogsAccountName + "=" + dr.StoreName + "=" + cogsAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                }
                #endregion
                #region ...Do Inventory Asset...
                if (!string.IsNullOrWhiteSpace(ConfigVM.InventoryAssetAccountName))
                {
                    decimal assetRetailAmt = Math.Abs((dr.CostOfGoodsSold == null ? 0 : dr.CostOfGoodsSold.Value));
                    // Uses the same amount as COGS on the opposite side, so the two lines balance:
                    // a cost of 40 debits COGS 40 and credits inventory asset 40.
                    string assetRetailDebitCredit = ((dr.CostOfGoodsSold == null ? 0 : dr.CostOfGoodsSold.Value) < 0 ? debit : credit);
                    if (ItemInfos.ToString() == "")
                        ItemInfos.Append(assetRetailDebitCredit + "=" + ConfigVM.InventoryAssetAccountName + "=" + dr.StoreName + "=" + assetRetailAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                    else
                        ItemInfos.Append("^" + assetRetailDebitCredit + "=" + ConfigVM.InventoryAssetAccountName + "=" + dr.StoreName + "=" + assetRetailAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                }
                #endregion
                #region ...Do Merchandise Subtotal...
                if (!string.IsNullOrWhiteSpace(ConfigVM.SubTotalAccountName))
                {
                    decimal subTotalAmt = Math.Abs((dr.TransactionSubTotal == null ? 0 : dr.TransactionSubTotal.Value));
                    // A positive subtotal is a credit and a negative one is a debit.
                    string subTotalDebitCredit = ((dr.TransactionSubTotal == null ? 0 : dr.TransactionSubTotal.Value) < 0 ? debit : credit);
                    if (ItemInfos.ToString() == "")
                        ItemInfos.Append(subTotalDebitCredit + "=" + ConfigVM.SubTotalAccountName + "=" + dr.StoreName + "=" + subTotalAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                    else
                        ItemInfos.Append("^" + subTotalDebitCredit + "=" + ConfigVM.SubTotalAccountName + "=" + dr.StoreName + "=" + subTotalAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                }
                #endregion
                #region ...Do Sales Tax...
                // Unlike the other sections, tax is written only when its amount is nonzero.
                decimal taxAmt = Math.Abs((dr.Tax == null ? 0 : dr.Tax.Value));
                if (!string.IsNullOrWhiteSpace(ConfigVM.TaxCollectedAccountName) && (taxAmt > 0.00M))
                {
                    string taxDebitCredit = ((dr.Tax == null ? 0 : dr.Tax.Value) < 0 ? debit : credit);
                    if (ItemInfos.ToString() == "")
                        ItemInfos.Append(taxDebitCredit + "=" + ConfigVM.TaxCollectedAccountName + "=" + dr.StoreName + "=" + taxAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                    else
                        ItemInfos.Append("^" + taxDebitCredit + "=" + ConfigVM.TaxCollectedAccountName + "=" + dr.StoreName + "=" + taxAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                }
                #endregion
                #region ...Do Merchandise Sales Assets...
                if (!string.IsNullOrWhiteSpace(ConfigVM.MerchandiseSalesAccountName))
                {
                    // Subtotal plus tax is posted on the opposite side to those two lines. For
                    // example, a subtotal of 100 and tax of 8 give credits of 100 and 8 and one
                    // debit of 108.
                    decimal merchandiseSalesAmt = Math.Abs((((dr.TransactionSubTotal == null ? 0 : dr.TransactionSubTotal.Value) + (dr.Tax == null ? 0 : dr.Tax.Value))));
                    string merchandiseSalesDebitCredit = ((((dr.TransactionSubTotal == null ? 0 : dr.TransactionSubTotal.Value) + (dr.Tax == null ? 0 : dr.Tax.Value))) < 0 ? credit : debit);
                    if (ItemInfos.ToString() == "")
                        ItemInfos.Append(merchandiseSalesDebitCredit + "=" + ConfigVM.MerchandiseSalesAccountName + "=" + dr.StoreName + "=" + merchandiseSalesAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                    else
                        ItemInfos.Append("^" + merchandiseSalesDebitCredit + "=" + ConfigVM.MerchandiseSalesAccountName + "=" + dr.StoreName + "=" + merchandiseSalesAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                }
                #endregion
                #region ...Do Accounts Receivable...
                // The test uses the configured account ids, but the lines carry the account names.
                // This branch takes precedence over the cash breakdown below.
                if (!string.IsNullOrWhiteSpace(ConfigVM.TendersAccountId) && !string.IsNullOrWhiteSpace(ConfigVM.TendersCounterAccountId))
                {
                    // TendersCollected is not nullable, unlike the amounts above. A positive value
                    // debits the tenders account and credits its counter account for the same
                    // amount.
                    decimal arAmt = Math.Abs(dr.TendersCollected);
                    string reverseDebitCredit = (dr.TendersCollected < 0 ? credit : debit);
                    if (ItemInfos.ToString() == "")
                        ItemInfos.Append(reverseDebitCredit + "=" + ConfigVM.TendersAccountName + "=" + dr.StoreName + "=" + arAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                    else
                        ItemInfos.Append("^" + reverseDebitCredit + "=" + ConfigVM.TendersAccountName + "=" + dr.StoreName + "=" + arAmt.ToString("N2").Replace(",", "").Replace("-", ""));

                    decimal toAmt = Math.Abs(dr.TendersCollected);
                    string toDebitCredit = (dr.TendersCollected < 0 ? debit : credit);
                    if (ItemInfos.ToString() == "")
                        ItemInfos.Append(toDebitCredit + "=" + ConfigVM.TendersCounterAccountName + "=" + dr.StoreName + "=" + toAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                    else
                        ItemInfos.Append("^" + toDebitCredit + "=" + ConfigVM.TendersCounterAccountName + "=" + dr.StoreName + "=" + toAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                    LogTrace("Store Summary", "Tender Summary Added To Sync", Properties.Settings.Default.LoggingLevel);
                }
                else if (!string.IsNullOrWhiteSpace(ConfigVM.CashCreditAccountId) && !string.IsNullOrWhiteSpace(ConfigVM.CashDebitAccountId))
                {
                    // Only used when the combined tender accounts are not configured. The credit
                    // and debit sums include only rows that name an account on that side.
                    decimal sumTenderCredit = dr.TendersBreakdown.Where(w => !string.IsNullOrWhiteSpace(w.CreditAccountName)).Sum(s => s.Amount);
                    decimal sumTenderDebit = dr.TendersBreakdown.Where(w => !string.IsNullOrWhiteSpace(w.DebitAccountName)).Sum(s => s.Amount);
                    // When the sums differ, no tender lines are written at all. The method still
                    // reports IsMatch, and only the trace records why.
                    if (sumTenderCredit == sumTenderDebit)
                    {
                        // Rows are grouped by credit account name. For example, Cash 50 and Card
                        // 30 that share credit account A give a single line of 80 on A.
                        var groupedCredits = dr.TendersBreakdown.Where(w => !string.IsNullOrWhiteSpace(w.CreditAccountName)).GroupBy(g => g.CreditAccountName).ToDictionary(x => x.Key, y => y.Sum(s => s.Amount));
                        foreach (var ac in groupedCredits)
                        {
                            decimal creditAmt = Math.Abs(ac.Value);
                            // A group total of zero is written as a credit of 0.00.
                            string creditDebitCredit = (ac.Value < 0 ? debit : credit);
                            if (ItemInfos.ToString() == "")
                                ItemInfos.Append(creditDebitCredit + "=" + ac.Key + "=" + dr.StoreName + "=" + creditAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                            else
                                ItemInfos.Append("^" + creditDebitCredit + "=" + ac.Key + "=" + dr.StoreName + "=" + creditAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                            LogTrace("Store Summary", "Credit for " + ac.Key + " Added To Sync", Properties.Settings.Default.LoggingLevel);
                        }

                        // The same rows are grouped again by debit account name. For example, Cash
                        // 50 to account B and Card 30 to account C give separate debit lines of 50
                        // and 30.
                        var groupedDebits = dr.TendersBreakdown.Where(w => !string.IsNullOrWhiteSpace(w.DebitAccountName)).GroupBy(g => g.DebitAccountName).ToDictionary(x => x.Key, y => y.Sum(s => s.Amount));
                        foreach (var ad in groupedDebits)
                        {
                            decimal debitAmt = Math.Abs(ad.Value);
                            // Only a positive total is a debit, so a zero total is written as a
                            // credit here, just as on the credit side.
                            string debitDebitCredit = (ad.Value > 0 ? debit : credit);
                            if (ItemInfos.ToString() == "")
                                ItemInfos.Append(debitDebitCredit + "=" + ad.Key + "=" + dr.StoreName + "=" + debitAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                            else
                                ItemInfos.Append("^" + debitDebitCredit + "=" + ad.Key + "=" + dr.StoreName + "=" + debitAmt.ToString("N2").Replace(",", "").Replace("-", ""));
                            LogTrace("Store Summary", "Debit for " + ad.Key + " Added To Sync", Properties.Settings.Default.LoggingLevel);
                        }
                    }
                    else
                    {
                        // A mismatch is only traced, so it does not appear in the result's
                        // ErrorMsg or LogString.
                        LogTrace("Store Summary", string.Format("Cannot add Tender Breakdown, Credits {0} do not match Debits {1}", sumTenderCredit, sumTenderDebit), Properties.Settings.Default.LoggingLevel);
                    }

                }

                #endregion
                // Reaching here means every section either wrote its lines or was skipped,
                // including the skipped tender breakdown case.
                result.IsMatch = true;
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, Properties.Settings.Default.LoggingLevel);
                // On an exception, ItemInfos keeps whatever lines were appended before the
                // failure.
                result.LogString = result.LogString + Environment.NewLine + "AccountInfoJournal Exception: " + ex.Message;
                result.ErrorMsg = "AccountInfoJournal Exception: " + ex.Message;
            }
            return result;
        }
        #endregion
    }
}
