/*
 * Pulls customers, vendors and classes from QuickBooks Desktop into the local entity store for the
 * current company, one button handler per list. Each handler opens a QB session, clears the shared
 * retData field and calls a retrieve routine that fills a static HelpClass DataTable. It then
 * loads the company's local records, matches each QB row to a local record by its QB list id, and
 * either creates a new entity or updates the matched one. The touched entities are collected in
 * one EntityList and passed to SaveEntities, which saves them and reports new and updated counts.
 * The QB connection is closed on the session-failure path, after processing, and in the catch
 * block.
 */
namespace RT_QbDesktopLink.QBDesktopClasses
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using DevExpress.XtraEditors;

    using EntityServices.DTO;
    using EntityServices.Services;
    using EntityServices.ViewModels;

    using IdeaBlade.Persistence;
    using IdeaBlade.Persistence.Rdb;

    using QBDCls;

    using RT_QbDesktopLink.Properties;
    using RT_QbDesktopLink.QBDesktopClasses.BAL;

    using RT2_5.Models;

    public partial class QBD_ConfigForm : XtraForm
    {
        /// <summary>
        /// Imports customers modified within a date window, tracing the raw request and response,
        /// then creates or updates QB_CustomerMaster rows keyed by CustomerDId, which holds the QB
        /// ListID.
        /// </summary>
        private void btnGetCustomers_Click(object sender, EventArgs e)
        {
            var gPM = GlobalPM.Instance;

            // Holds both new and changed entities, typed as the base Entity, so they can be saved
            // in a single call.
            var eList = new EntityList<Entity>();

            try
            {
                // When no session can be started, the connection is still closed and nothing is
                // retrieved or saved.
                if (!GlobalQB.Instance.StartQbSession("GetCustomers"))
                {
                    this.SetMessage("Could not start session", QBDMessageModeEnum.Normal);
                    QBDConnection.Close_QBConnection();
                    return;
                }

                this.SetMessage("Start Process GetCustomers", QBDMessageModeEnum.Done);

                // retData is a form field shared by all three handlers, so it is cleared to drop
                // parameters left by an earlier run.
                this.retData.Clear();

                // The modified-date window runs from a fixed start date to one year after today;
                // both ends pass through HelpClass.ConvertDate_QBFormat before they are sent.
                this.retData.Add("FromModifiedDate", HelpClass.ConvertDate_QBFormat(new DateTime(2019, 1, 1).ToString()));
                this.retData.Add("ToModifiedDate", HelpClass.ConvertDate_QBFormat(DateTime.Today.AddYears(1).ToString()));

                // The rows are read afterwards from HelpClass.dtCustomer, not from result; result
                // supplies the message dictionary, process info and any exception.
                var result = QBDCustomer.Retrieve_Customers(this.retData);

                HelpClass.retMessage = result.dicResult;

                // The request, response, row count and process info are traced, while the message
                // is logged at warning level.
                LoggingService.Instance.LogTrace(
                    $"QB Get Customers RAW REQUEST: {QBDCustomer.QBRequest}",
                    Settings.Default.LoggingLevel);
                LoggingService.Instance.LogTrace(
                    $"QB Get Customers RAW RESPONSE: {QBDCustomer.QBResponseFirst500}",
                    Settings.Default.LoggingLevel);
                LoggingService.Instance.LogTrace(
                    $"QB Get Customers Count: {HelpClass.dtCustomer.Rows.Count}",
                    Settings.Default.LoggingLevel);
                LoggingService.Instance.LogWarning(
                    $"QB Get Customers Message: {HelpClass.retMessage}",
                    Settings.Default.LoggingLevel);
                LoggingService.Instance.LogTrace(
                    $"QB Get Customers ProcessInfo: {result.ProcessInfo}",
                    Settings.Default.LoggingLevel);
                // An exception carried in the result is only logged; processing continues with
                // whatever rows dtCustomer holds.
                if (result.Exception != null)
                {
                    LoggingService.Instance.LogWarning(
                        $"QB Get Customers Exception: {result.Exception.Message}",
                        Settings.Default.LoggingLevel);
                }

                // With zero rows, the user sees "Could not retrieve customers" and no save is
                // attempted.
                if (HelpClass.dtCustomer.Rows.Count > 0)
                {
                    var length = HelpClass.dtCustomer.Rows.Count;
                    this.SetMessage($"Processing {length} Customers", QBDMessageModeEnum.Normal);

                    var vmList = new List<QB_CustomerMasterViewModel>();
                    var qList = new EntityList<QB_CustomerMaster>();

                    // Loads the current company's QB_CustomerMaster records through a paged query
                    // of 10000 rows per page, so matching below is done against that company's
                    // local set.
                    using (var service = new QB_CustomerMasterService())
                    {
                        var query = new RdbQuery(typeof(QB_CustomerMaster));
                        query.AddClause(QB_CustomerMaster.CompanyCodeEntityColumn, EntityQueryOp.EQ, gPM.CompanyCode);
                        var pagedQuery = new PagedRdbQuery(query) { PageSize = 10000, PagesShouldOverlap = true };

                        qList.AddRange(service.ToEntityListPaged(
                            GlobalPM.Instance.PersistenceManager,
                            LoggingService.Instance,
                            pagedQuery,
                            GlobalPM.Instance.GetQueryStrategy(),
                            Settings.Default.LoggingLevel));
                        // vmList is used only to test whether a ListID already exists; changes are
                        // written to the tracked entities in qList.
                        foreach (var customer in qList) vmList.Add(new QB_CustomerMasterViewModel(customer));
                    }

                    for (int i = 0; i < HelpClass.dtCustomer.Rows.Count; i++)
                    {
                        var row = HelpClass.dtCustomer.Rows[i];

                        // The counter is zero-based, so with 250 rows the first message reads
                        // "Processing 0 of 250 Customers" and the last reads "Processing 249 of
                        // 250 Customers".
                        this.SetMessage(
                            $"Processing {i} of {length} Customers",
                            QBDMessageModeEnum.Normal);
                        // Columns read by direct indexing must exist, or DataRow throws
                        // ArgumentException and the catch block ends the import. Title, Suffix,
                        // Balance, Other, RTQBID and Terms go through RowGetValue and fall back to
                        // a default when the column is missing.
                        var listId = HelpClass.dtCustomer.Rows[i]["ListID"].ToString();
                        var title = this.RowGetValue(row, "Title") ?? string.Empty;
                        var givenName = HelpClass.dtCustomer.Rows[i]["Name"].ToString();
                        var familyName = HelpClass.dtCustomer.Rows[i]["LastName"].ToString();
                        var suffix = this.RowGetValue(row, "Suffix") ?? string.Empty;
                        var companyName = HelpClass.dtCustomer.Rows[i]["CompanyName"].ToString();
                        // DisplayName takes the same Name column as givenName.
                        var displayName = HelpClass.dtCustomer.Rows[i]["Name"].ToString();

                        var primaryPhone = string.Empty;
                        if (HelpClass.dtCustomer.Rows[i]["Phone"].ToString() != "")
                            primaryPhone = HelpClass.dtCustomer.Rows[i]["Phone"].ToString();

                        var primaryemailaddr = HelpClass.dtCustomer.Rows[i]["Email"].ToString();
                        var line1 = HelpClass.dtCustomer.Rows[i]["Address1"].ToString();
                        var line2 = HelpClass.dtCustomer.Rows[i]["Address2"].ToString();
                        var city = HelpClass.dtCustomer.Rows[i]["City"].ToString();
                        var country = HelpClass.dtCustomer.Rows[i]["Country"].ToString();
                        var postalcode = HelpClass.dtCustomer.Rows[i]["PostalCode"].ToString();
                        // A missing Balance column gives 0. A present but empty or non-numeric
                        // value makes Convert.ToDecimal throw FormatException, which stops the
                        // whole import.
                        var balance = Convert.ToDecimal(this.RowGetValue(row, "Balance") ?? "0");
                        // Convert.ToBoolean accepts only "True" or "False", ignoring case. A
                        // DBNull cell becomes "" through ToString and throws FormatException.
                        var active = Convert.ToBoolean(HelpClass.dtCustomer.Rows[i]["IsActive"].ToString());
                        var other = this.RowGetValue(row, "Other") ?? string.Empty;

                        var rtQbId = this.RowGetValue(row, "RTQBID") ?? string.Empty;

                        var custTerms = this.RowGetValue(row, "Terms") ?? string.Empty;

                        LoggingService.Instance.LogTrace(
                            "Customer " + givenName + " " + familyName + ", RTQBID: " + rtQbId,
                            Settings.Default.LoggingLevel);

                        // The lookup is a linear scan of vmList for every row, so matching cost
                        // grows with QB rows times local records.
                        var customerVM = vmList.Find(x => x.CustomerDId == listId);

                        if (customerVM == null)
                        {
                            var newCustomer = QB_CustomerMaster.Create(gPM.PersistenceManager, gPM.CompanyCode, 0, LoggingService.Instance, Settings.Default.LoggingLevel);

                            newCustomer.CustomerDId = listId;
                            newCustomer.Title = title;
                            newCustomer.GivenName = givenName;
                            newCustomer.FamilyName = familyName;
                            newCustomer.Suffix = suffix;
                            newCustomer.CompanyName = companyName;
                            newCustomer.DisplayName = displayName;
                            // Mobile is cleared on both the create and update paths; no row column
                            // feeds it.
                            newCustomer.Mobile = string.Empty;
                            newCustomer.PrimaryPhone = primaryPhone;
                            newCustomer.PrimaryEmailAddr = primaryemailaddr;
                            newCustomer.Line1 = line1;
                            newCustomer.Line2 = line2;
                            newCustomer.City = city;
                            newCustomer.Country = country;
                            newCustomer.PostalCode = postalcode;
                            newCustomer.Balance = balance;
                            newCustomer.Active = active;
                            newCustomer.Other = other;

                            // Other falls back to RTQBID only when Other is blank and RTQBID is
                            // not. For example, Other "" with RTQBID "R12" stores "R12", while
                            // Other "X" keeps "X".
                            if (string.IsNullOrWhiteSpace(other) && !string.IsNullOrWhiteSpace(rtQbId)) newCustomer.Other = rtQbId;

                            newCustomer.QbTerms = custTerms;

                            customerVM = new QB_CustomerMasterViewModel(newCustomer);

                            // vmList is not extended here, so a second row with the same ListID in
                            // one run also takes this branch and creates another entity.
                            eList.Add(newCustomer);
                        }
                        else
                        {
                            // The entity is found again in qList because vmList holds view models,
                            // and only the entity is tracked for saving.
                            var customerInQM = qList.FirstOrDefault(f => f.CustomerDId.Equals(customerVM.CustomerDId));

                            // A missing or null-entity match skips the row, with no create and no
                            // update.
                            if (customerInQM == null || customerInQM.IsNullEntity) continue;

                            customerInQM.Title = title;
                            customerInQM.GivenName = givenName;
                            customerInQM.FamilyName = familyName;
                            customerInQM.Suffix = suffix;
                            customerInQM.CompanyName = companyName;
                            customerInQM.DisplayName = displayName;
                            customerInQM.Mobile = string.Empty;
                            customerInQM.PrimaryPhone = primaryPhone;
                            customerInQM.PrimaryEmailAddr = primaryemailaddr;
                            customerInQM.Line1 = line1;
                            customerInQM.Line2 = line2;
                            customerInQM.City = city;
                            customerInQM.Country = country;
                            customerInQM.PostalCode = postalcode;
                            customerInQM.Balance = balance;
                            customerInQM.Active = active;
                            customerInQM.Other = other;

                            if (string.IsNullOrWhiteSpace(other) && !string.IsNullOrWhiteSpace(rtQbId)) customerInQM.Other = rtQbId;

                            customerInQM.QbTerms = custTerms;

                            // Matched customers are added whether or not a field changed. Contains
                            // prevents adding the same entity twice when a ListID repeats.
                            // SaveEntities counts by RowState, so unchanged ones count as neither
                            // new nor updated.
                            if (!eList.Contains(customerInQM)) eList.Add(customerInQM);
                        }
                    }

                    // retrieveCount is the number of QB rows, which can exceed the number of
                    // entities in eList.
                    this.SaveEntities(eList, "Customers", HelpClass.dtCustomer.Rows.Count);
                }
                else this.SetMessage("Could not retrieve customers", QBDMessageModeEnum.Normal);

                QBDConnection.Close_QBConnection();
            }
            catch (Exception ex)
            {
                // In the catch, the connection is closed first, then the exception is logged and
                // its message is shown as an error.
                QBDConnection.Close_QBConnection();
                LoggingService.Instance.LogException(
                    ex,
                    GlobalPM.Instance.ExCoreInfo,
                    false,
                    nameof(this.btnGetCustomers_Click));
                this.SetMessage(ex.Message, QBDMessageModeEnum.Error);
            }
        }

        /// <summary>
        /// Returns null only when the column does not exist. Otherwise it returns the cell's
        /// ToString, which is "" for DBNull. Callers use ?? to pick defaults for optional columns.
        /// </summary>
        private string RowGetValue(DataRow dataRow, string column) =>
            dataRow.Table.Columns.Contains(column) ? dataRow[column].ToString() : null;

        /// <summary>
        /// Saves the collected entities and reports the outcome. adds and updates are taken from
        /// RowState before the save call. For example, 3 Added, 2 Modified and 5 Unchanged
        /// customers among 10 rows report "10 Customers Retrieved, New: 3, Updated: 2".
        /// </summary>
        private void SaveEntities(EntityList<Entity> eList, string typeName, int retrieveCount)
        {
            var adds = eList.Count(c => c.RowState == DataRowState.Added);
            var updates = eList.Count(c => c.RowState == DataRowState.Modified);

            if (eList.Count > 0)
            {
                var saveResult = GlobalPM.Instance.SaveEntitesSafely(
                    eList,
                    LoggingService.Instance,
                    Settings.Default.LoggingLevel);

                // The outcome is logged here; a failed save ends in a failure message instead of
                // the summary below.
                if (saveResult != null && saveResult.SaveResult != null && saveResult.SaveResult.Ok)
                    LoggingService.Instance.LogWarning(
                        "Save Entities Success",
                        Settings.Default.LoggingLevel);
                else if (saveResult?.SaveResult?.Exception != null)
                    LoggingService.Instance.LogWarning(
                        "Save Exception: " + saveResult.SaveResult.Exception.Message,
                        Settings.Default.LoggingLevel);
                else
                    LoggingService.Instance.LogWarning(
                        "SAve Failed, Unknown Error",
                        Settings.Default.LoggingLevel);

                // A null result, a null inner result or Ok false all show "Save Failed" and return
                // before the summary message.
                if (saveResult?.SaveResult?.Ok != true)
                {
                    this.SetMessage("Save Failed", QBDMessageModeEnum.Error);
                    return;
                }
            }
            else
            {
                // An empty list shows a modal box, and execution still falls through to the
                // summary with zero counts.
                XtraMessageBox.Show("No New " + typeName + " to save.");
            }

            this.SetMessage(
                $"{retrieveCount} {typeName} Retrieved, New: {adds}, Updated: {updates}",
                QBDMessageModeEnum.Done);
        }

        /// <summary>
        /// Imports vendors into QB_VendorMaster, matching the QB ListID against CustomerDId. No
        /// date filter is put into retData, so the request carries only what RetriveVendor sets.
        /// </summary>
        private void btnGetVendors_Click(object sender, EventArgs e)
        {
            var gPM = GlobalPM.Instance;

            var eList = new EntityList<Entity>();

            try
            {
                if (!GlobalQB.Instance.StartQbSession("GetVendors"))
                {
                    this.SetMessage("Could not start session", QBDMessageModeEnum.Normal);
                    QBDConnection.Close_QBConnection();
                    return;
                }

                this.SetMessage("Start Process GetVendors", QBDMessageModeEnum.Done);
                this.retData.Clear();

                // RetriveVendor's return value becomes the message, and its rows are read from
                // HelpClass.dtVendor.
                HelpClass.retMessage = QBDVendor.RetriveVendor(this.retData);

                LoggingService.Instance.LogWarning(
                    $"QB Get Vendors Message: {HelpClass.retMessage}",
                    Settings.Default.LoggingLevel);

                // With zero rows, no message beyond the start message is shown; the connection is
                // closed and the handler ends.
                if (HelpClass.dtVendor.Rows.Count > 0)
                {
                    var qbVendor = new EntityList<QB_VendorMaster>();
                    var vmList = new List<QB_VendorMasterViewModel>();

                    using (var service = new QB_VendorMasterService())
                    {
                        GlobalPM.Instance.CheckIsConnected();

                        QB_VendorMasterSearchDTO searchDto = new QB_VendorMasterSearchDTO(gPM.CompanyCode);

                        // The search result replaces the empty list created above; vmList is then
                        // built from it for the ListID lookup.
                        qbVendor = service.SearchBy(
                            gPM.PersistenceManager,
                            searchDto,
                            LoggingService.Instance,
                            gPM.GetQueryStrategy(),
                            Settings.Default.LoggingLevel);

                        foreach (var vendor in qbVendor) vmList.Add(new QB_VendorMasterViewModel(vendor));
                    }

                    for (int i = 0; i < HelpClass.dtVendor.Rows.Count; i++)
                    {
                        DataRow row = HelpClass.dtVendor.Rows[i];
                        // qid is null when the ListID column is absent; Find then matches any view
                        // model whose CustomerDId is null.
                        var qid = this.RowGetValue(row, "ListID");

                        var vendorVM = vmList.Find(x => x.CustomerDId == qid);

                        if (vendorVM == null)
                        {
                            var newVendor = QB_VendorMaster.Create(gPM.PersistenceManager, gPM.CompanyCode, 0, LoggingService.Instance, Settings.Default.LoggingLevel);

                            newVendor.CustomerDId = qid;

                            // "&amp;" becomes "&", then any remaining "amp;" is removed. For
                            // example, "A &amp;amp; B" becomes "A &amp; B" after the first pass
                            // and "A & B" after the second. Name and LastName use plain dot calls,
                            // so a missing column throws NullReferenceException, while CompanyName
                            // uses ?. and becomes null.
                            newVendor.GivenName = this.RowGetValue(row, "Name").Replace("&amp;", "&").Replace("amp;", "");
                            newVendor.FamilyName =
                                this.RowGetValue(row, "LastName").Replace("&amp;", "&").Replace("amp;", "");
                            newVendor.CompanyName =
                                this.RowGetValue(row, "CompanyName")?.Replace("&amp;", "&").Replace("amp;", "");
                            newVendor.DisplayName = this.RowGetValue(row, "Name").Replace("&amp;", "&").Replace("amp;", "");
                            newVendor.PrimaryPhone = this.RowGetValue(row, "Phone");
                            newVendor.Line1 = this.RowGetValue(row, "Address1");
                            newVendor.Line2 = this.RowGetValue(row, "Address2");
                            newVendor.City = this.RowGetValue(row, "City");
                            newVendor.Country = this.RowGetValue(row, "Country");
                            newVendor.PostalCode = this.RowGetValue(row, "PostalCode");
                            // Convert.ToBoolean(null) returns false, so a missing IsActive column
                            // stores an inactive vendor, while an empty cell throws
                            // FormatException.
                            newVendor.Active = Convert.ToBoolean(this.RowGetValue(row, "IsActive"));

                            eList.Add(newVendor);
                        }
                        else
                        {
                            // The tracked entity is taken from qbVendor, because vmList holds view
                            // models rather than saveable entities.
                            QB_VendorMaster vendorInQM = qbVendor.Find(x => x.CustomerDId == qid);

                            if (vendorInQM == null || vendorInQM.IsNullEntity) continue;

                            vendorInQM.GivenName = this.RowGetValue(row, "Name").Replace("&amp;", "&").Replace("amp;", "");
                            vendorInQM.FamilyName =
                                this.RowGetValue(row, "LastName").Replace("&amp;", "&").Replace("amp;", "");
                            vendorInQM.CompanyName =
                                this.RowGetValue(row, "CompanyName")?.Replace("&amp;", "&").Replace("amp;", "");
                            vendorInQM.DisplayName = this.RowGetValue(row, "Name").Replace("&amp;", "&").Replace("amp;", "");
                            vendorInQM.PrimaryPhone = this.RowGetValue(row, "Phone");
                            vendorInQM.Line1 = this.RowGetValue(row, "Address1");
                            vendorInQM.Line2 = this.RowGetValue(row, "Address2");
                            vendorInQM.City = this.RowGetValue(row, "City");
                            vendorInQM.Country = this.RowGetValue(row, "Country");
                            vendorInQM.PostalCode = this.RowGetValue(row, "PostalCode");
                            vendorInQM.Active = Convert.ToBoolean(this.RowGetValue(row, "IsActive"));

                            // Only vendors whose RowState reads Modified after the assignments go
                            // into eList. There is no Contains check, so a repeated ListID adds
                            // the same vendor again.
                            if (vendorInQM.RowState == DataRowState.Modified) eList.Add(vendorInQM);
                        }
                    }

                    this.SaveEntities(eList, "Vendors", HelpClass.dtVendor.Rows.Count);
                }

                QBDConnection.Close_QBConnection();
            }
            catch (Exception ex)
            {
                QBDConnection.Close_QBConnection();

                LoggingService.Instance.LogException(
                    ex,
                    GlobalPM.Instance.ExCoreInfo,
                    false,
                    nameof(this.btnGetVendors_Click));
                this.SetMessage(ex.Message, QBDMessageModeEnum.Error);
            }
        }

        /// <summary>
        /// Imports classes into QB_ClassMaster, matching the QB ListID against QuickBookId. The
        /// create, update and save flow is the same as for vendors.
        /// </summary>
        private void btnGetClasses_Click(object sender, EventArgs e)
        {
            var gPM = GlobalPM.Instance;

            var eList = new EntityList<Entity>();

            try
            {
                if (!GlobalQB.Instance.StartQbSession("GetClasses"))
                {
                    // On session failure this handler closes the connection without setting a
                    // message.
                    QBDConnection.Close_QBConnection();
                    return;
                }

                this.SetMessage("Start Process GetClass", QBDMessageModeEnum.Done);
                this.retData.Clear();

                // The rows are read afterwards from HelpClass.dtClass.
                HelpClass.retMessage = QBSyncData.QBClass.QBDClass.Retrieve_QBClass_Full(this.retData);

                LoggingService.Instance.LogWarning(
                    $"QB Get Classes Message: {HelpClass.retMessage}",
                    Settings.Default.LoggingLevel);

                if (HelpClass.dtClass.Rows.Count > 0)
                {
                    var qbClasses = new EntityList<QB_ClassMaster>();
                    var vmList = new List<QB_ClassMasterViewModel>();

                    using (var service = new QB_ClassMasterService())
                    {
                        GlobalPM.Instance.CheckIsConnected();

                        QB_ClassMasterSearchDTO searchDto = new QB_ClassMasterSearchDTO(GlobalPM.Instance.CompanyCode);

                        qbClasses = service.SearchBy(
                            gPM.PersistenceManager,
                            searchDto,
                            LoggingService.Instance,
                            gPM.GetQueryStrategy(),
                            Settings.Default.LoggingLevel);

                        foreach (var qbClass in qbClasses) vmList.Add(new QB_ClassMasterViewModel(qbClass));
                    }

                    for (var i = 0; i < HelpClass.dtClass.Rows.Count; i++)
                    {
                        DataRow row = HelpClass.dtClass.Rows[i];
                        var qid = this.RowGetValue(row, "ListID");

                        var classVM = vmList.Find(x => x.QuickBookId == qid);

                        if (classVM == null)
                        {
                            // The ListID is passed to Create as an argument, not assigned
                            // afterwards as in the other two handlers.
                            var newClass = QB_ClassMaster.Create(gPM.PersistenceManager, GlobalPM.Instance.CompanyCode, qid, LoggingService.Instance, Settings.Default.LoggingLevel);

                            newClass.Name = this.RowGetValue(row, "Name");
                            // The same IsActive rules as for vendors apply: a missing column gives
                            // false, and an empty or other text throws.
                            newClass.Active = Convert.ToBoolean(this.RowGetValue(row, "IsActive"));

                            eList.Add(newClass);
                        }
                        else
                        {
                            var classInQM = qbClasses.Find(x => x.QuickBookId == qid);

                            if (classInQM == null || classInQM.IsNullEntity) continue;

                            classInQM.Name = this.RowGetValue(row, "Name");
                            classInQM.Active = Convert.ToBoolean(this.RowGetValue(row, "IsActive"));

                            // Unchanged classes are left out of eList, so they count as neither
                            // new nor updated in the summary.
                            if (classInQM.RowState == DataRowState.Modified) eList.Add(classInQM);
                        }
                    }

                    this.SaveEntities(eList, "Classes", HelpClass.dtClass.Rows.Count);
                }

                QBDConnection.Close_QBConnection();
            }
            catch (Exception ex)
            {
                // The connection is closed before logging, so the session ends even when
                // processing threw partway through the rows.
                QBDConnection.Close_QBConnection();

                LoggingService.Instance.LogException(
                    ex,
                    GlobalPM.Instance.ExCoreInfo,
                    false,
                    nameof(this.btnGetClasses_Click));
                this.SetMessage(ex.Message, QBDMessageModeEnum.Error);
            }
        }
    }
}
