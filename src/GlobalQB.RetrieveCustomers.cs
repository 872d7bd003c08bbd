/*
 * Pulls customer records from QuickBooks Desktop into the local database, counts how many
 * AR-enabled local customers match a QuickBooks customer, and starts a payment fetch from the last
 * recorded payment time. RetrieveQBCustomers opens a session and reloads the cached QuickBooks
 * customers from the database. It then requests customers for a fixed modified-date window and
 * walks the rows of the shared HelpClass.dtCustomer table, creating entities for unknown ListIDs
 * and copying changed fields onto known ones, then saves them as one batch. It depends on shared
 * members: retData, _qbCustomers, HelpClass.dtCustomer and HelpClass.retMessage. MatchAllCustomers
 * runs CheckCustomer over every AR-enabled customer and tallies the outcomes.
 */
using IdeaBlade.Persistence;
using IdeaBlade.Persistence.Rdb;
using QBDCls;
using RT_QbDesktopLink.QBDesktopClasses.BAL;
using RT_QbDesktopLink.QBDesktopClasses.HelperClass;
using RT2_5.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using RT_QbDesktopLink.Properties;
using EntityServices.Services;
using EntityServices.ViewModels;

namespace RT_QbDesktopLink
{
    public sealed partial class GlobalQB
    {
        /// <summary>
        /// Returns nothing; errors are logged rather than thrown, and the QuickBooks connection is
        /// closed on both the normal and the exception path. showMessages is only passed on to
        /// SaveEntities.
        /// </summary>
        public void RetrieveQBCustomers(bool showMessages)
        {
            var gpm = GlobalPM.Instance;

            // Holds only what needs saving: newly created customers and existing ones with at
            // least one changed field. Unchanged rows never enter it, so SaveEntities receives
            // only real changes.
            var customerEntities = new EntityList<Entity>();

            try
            {
                // Start QB Session
                if (Instance.StartQbSession("GetCustomers"))
                {
                    /* *398009 5/30/2022 Always load from DB. Sometimes tracked entities do not get deleted from QB, i.e. CustomerDID = 09C6F6C11*/
                    LoadQBCustomersFull(GlobalPM.Instance.PersistenceManager, QueryStrategy.Normal);

                    // retData is shared, so it is cleared first to drop keys left by earlier
                    // requests. The window runs from 1 January 2019 to one year after today, so
                    // the upper bound sits well past any current modification.
                    retData.Clear();
                    retData.Add("FromModifiedDate", HelpClass.ConvertDate_QBFormat(new DateTime(2019, 1, 1).ToString()));
                    retData.Add("ToModifiedDate", HelpClass.ConvertDate_QBFormat(DateTime.Today.AddYears(1).ToString()));

                    // Retrieve customers from QB
                    var qbResult = QBDCustomer.Retrieve_Customers(retData);
                    // Stores the result dictionary where the warning log below reads it.
                    HelpClass.retMessage = qbResult.dicResult;

                    LogTrace("Retrieve Customers", $"QB Get Customers Count: {HelpClass.dtCustomer.Rows.Count}", Settings.Default.LoggingLevel);
                    LogWarning("Retrieve Customers", $"QB Get Customers Message: {HelpClass.retMessage}", Settings.Default.LoggingLevel);
                    LogTrace("Retrieve Customers", $"QB Get Customers ProcessInfo: {qbResult.ProcessInfo}", Settings.Default.LoggingLevel);

                    // A retrieve exception is only logged; processing continues with whatever rows
                    // dtCustomer holds.
                    if (qbResult.Exception != null)
                    {
                        LogWarning("Retrieve Customers", $"QB Get Customers Exception: {qbResult.Exception.Message}", Settings.Default.LoggingLevel);
                    }

                    // Save customers to local db
                    if (HelpClass.dtCustomer.Rows.Count > 0)
                    {
                        // Each row is one QuickBooks customer, keyed by its ListID.
                        for (var rowIndex = 0; rowIndex < HelpClass.dtCustomer.Rows.Count; rowIndex++)
                        {
                            var dataRow = HelpClass.dtCustomer.Rows[rowIndex];
                            // ListID becomes CustomerDId, the key used to find the customer in
                            // _qbCustomers.
                            string customerDid = HelpClass.dtCustomer.Rows[rowIndex]["ListID"].ToString();
                            // Optional columns go through RowGetValue with a fallback, while
                            // columns such as Name, LastName or Phone are indexed directly. A
                            // DataRow indexer throws for a missing column, so one absent required
                            // column makes the catch block end the whole run.
                            var title = clsCommon.NameRemoveSpecialChar(RowGetValue(dataRow, "Title") ?? string.Empty);
                            var givenName = clsCommon.NameRemoveSpecialChar(HelpClass.dtCustomer.Rows[rowIndex]["Name"].ToString());
                            var familyName = clsCommon.NameRemoveSpecialChar(HelpClass.dtCustomer.Rows[rowIndex]["LastName"].ToString());
                            var suffix = clsCommon.NameRemoveSpecialChar(RowGetValue(dataRow, "Suffix") ?? string.Empty);
                            var companyName = clsCommon.NameRemoveSpecialChar(HelpClass.dtCustomer.Rows[rowIndex]["CompanyName"].ToString());
                            // DisplayName and GivenName both come from the Name column, so they
                            // always hold the same cleaned text.
                            var displayName = clsCommon.NameRemoveSpecialChar(HelpClass.dtCustomer.Rows[rowIndex]["Name"].ToString());
                            var primaryPhone = string.Empty;

                            if (HelpClass.dtCustomer.Rows[rowIndex]["Phone"].ToString() != "")
                            {
                                primaryPhone = HelpClass.dtCustomer.Rows[rowIndex]["Phone"].ToString();
                            }

                            var primaryEmailAddr = HelpClass.dtCustomer.Rows[rowIndex]["Email"].ToString();
                            var line1 = HelpClass.dtCustomer.Rows[rowIndex]["Address1"].ToString();
                            var line2 = HelpClass.dtCustomer.Rows[rowIndex]["Address2"].ToString();
                            var city = HelpClass.dtCustomer.Rows[rowIndex]["City"].ToString();
                            var country = HelpClass.dtCustomer.Rows[rowIndex]["Country"].ToString();
                            var postalCode = HelpClass.dtCustomer.Rows[rowIndex]["PostalCode"].ToString();
                            // A missing Balance falls back to "0", giving 0m; a non-numeric value
                            // makes Convert.ToDecimal throw and ends the run through the catch.
                            var balance = Convert.ToDecimal(RowGetValue(dataRow, "Balance") ?? "0");
                            // Convert.ToBoolean accepts only "True" or "False" (any case); any
                            // other text throws and ends the run.
                            var active = Convert.ToBoolean(HelpClass.dtCustomer.Rows[rowIndex]["IsActive"].ToString());
                            // Other is the preferred value for the entity's Other field, with
                            // RTQBID used only when Other is blank.
                            var qbConnectionId = RowGetValue(dataRow, "Other") ?? string.Empty;
                            var qbRtId = RowGetValue(dataRow, "RTQBID") ?? string.Empty;
                            var qbTerms = RowGetValue(dataRow, "Terms") ?? string.Empty;
                            
                            // Find existing QB customer
                            var cachedQbCustomer = _qbCustomers.Find(x => x.CustomerDId == customerDid);
                            
                            // No cached entry for this ListID means a new local customer is
                            // created.
                            if (cachedQbCustomer == null)
                            {
                                var qbCustomerMaster = QB_CustomerMaster.Create(gpm.PersistenceManager, gpm.CompanyCode, 0, LoggingService.Instance, Settings.Default.LoggingLevel);
                                qbCustomerMaster.CustomerDId = customerDid;
                                qbCustomerMaster.Title = title;
                                qbCustomerMaster.GivenName = givenName;
                                qbCustomerMaster.FamilyName = familyName;
                                qbCustomerMaster.Suffix = suffix;
                                qbCustomerMaster.CompanyName = companyName;
                                qbCustomerMaster.DisplayName = displayName;
                                // Mobile is blanked only on creation; the update path never
                                // touches it.
                                qbCustomerMaster.Mobile = string.Empty;
                                qbCustomerMaster.PrimaryPhone = primaryPhone;
                                qbCustomerMaster.PrimaryEmailAddr = primaryEmailAddr;
                                qbCustomerMaster.Line1 = line1;
                                qbCustomerMaster.Line2 = line2;
                                qbCustomerMaster.City = city;
                                qbCustomerMaster.Country = country;
                                qbCustomerMaster.PostalCode = postalCode;
                                qbCustomerMaster.Balance = balance;
                                qbCustomerMaster.Active = active;
                                qbCustomerMaster.Other = qbConnectionId;
                                qbCustomerMaster.QbTerms = qbTerms;

                                // Example: Other "" and RTQBID "R1" store "R1"; if both are blank,
                                // Other stays blank.
                                if (string.IsNullOrWhiteSpace(qbConnectionId) && !string.IsNullOrWhiteSpace(qbRtId))
                                {
                                    qbCustomerMaster.Other = qbRtId;
                                }

                                // The new customer joins the local list, so the AR sync finds it there.
                                cachedQbCustomer = new QB_CustomerMasterViewModel(qbCustomerMaster);
                                // Adding to the cache also means a later row with the same ListID
                                // in this run takes the update path instead of creating a second
                                // entity.
                                _qbCustomers.Add(cachedQbCustomer);

                                customerEntities.Add(qbCustomerMaster);
                            }
                            else
                            {
                                // Entries whose entity is null or a null entity are skipped
                                // without any update or log.
                                var qbCustomer = cachedQbCustomer.CustomerEntity;
                                
                                if (qbCustomer != null && !qbCustomer.IsNullEntity)
                                {
                                    // Set by any field difference below; only then is the entity
                                    // queued for saving.
                                    var changed = false;

                                    if (qbCustomer.Title != title)
                                    {
                                        qbCustomer.Title = title;
                                        changed = true;
                                    }

                                    if (qbCustomer.GivenName != givenName)
                                    {
                                        qbCustomer.GivenName = givenName;
                                        changed = true;
                                    }

                                    if (qbCustomer.FamilyName != familyName)
                                    {
                                        qbCustomer.FamilyName = familyName;
                                        changed = true;
                                    }

                                    if (qbCustomer.Suffix != suffix)
                                    {
                                        qbCustomer.Suffix = suffix;
                                        changed = true;
                                    }

                                    if (qbCustomer.CompanyName != companyName)
                                    {
                                        qbCustomer.CompanyName = companyName;
                                        changed = true;
                                    }

                                    if (qbCustomer.DisplayName != displayName)
                                    {
                                        qbCustomer.DisplayName = displayName;
                                        changed = true;
                                    }

                                    if (qbCustomer.PrimaryPhone != primaryPhone)
                                    {
                                        qbCustomer.PrimaryPhone = primaryPhone;
                                        changed = true;
                                    }

                                    if (qbCustomer.PrimaryEmailAddr != primaryEmailAddr)
                                    {
                                        qbCustomer.PrimaryEmailAddr = primaryEmailAddr;
                                        changed = true;
                                    }

                                    if (qbCustomer.Line1 != line1)
                                    {
                                        qbCustomer.Line1 = line1;
                                        changed = true;
                                    }

                                    if (qbCustomer.Line2 != line2)
                                    {
                                        qbCustomer.Line2 = line2;
                                        changed = true;
                                    }

                                    if (qbCustomer.City != city)
                                    {
                                        qbCustomer.City = city;
                                        changed = true;
                                    }

                                    if (qbCustomer.Country != country)
                                    {
                                        qbCustomer.Country = country;
                                        changed = true;
                                    }

                                    if (qbCustomer.PostalCode != postalCode)
                                    {
                                        qbCustomer.PostalCode = postalCode;
                                        changed = true;
                                    }

                                    // Decimal comparison is by value, so 10.0 and 10.00 count as
                                    // equal and cause no update.
                                    if (qbCustomer.Balance != balance)
                                    {
                                        qbCustomer.Balance = balance;
                                        changed = true;
                                    }

                                    if (qbCustomer.Active != active)
                                    {
                                        qbCustomer.Active = active;
                                        changed = true;
                                    }

                                    // A non-blank row Other always overwrites. If both Other and
                                    // RTQBID are blank, a stored value is cleared. Example: stored
                                    // "X" with both columns empty becomes "".
                                    if (qbCustomer.Other != qbConnectionId && (!string.IsNullOrWhiteSpace(qbConnectionId) || string.IsNullOrWhiteSpace(qbRtId)))
                                    {
                                        qbCustomer.Other = qbConnectionId;
                                        changed = true;
                                    }

                                    // When Other is blank and RTQBID is set, the comparison above
                                    // is skipped and Other takes RTQBID here, so a stored value
                                    // equal to RTQBID leaves the customer unchanged.
                                    if (string.IsNullOrWhiteSpace(qbConnectionId) && !string.IsNullOrWhiteSpace(qbRtId))
                                    {
                                        if (qbCustomer.Other != qbRtId)
                                        {
                                            qbCustomer.Other = qbRtId;
                                            changed = true;
                                        }
                                    }

                                    if (qbCustomer.QbTerms != qbTerms)
                                    {
                                        qbCustomer.QbTerms = qbTerms;
                                        changed = true;
                                    }

                                    // The Contains check keeps an entity from being queued twice
                                    // when its ListID repeats in the table. Both operands are
                                    // evaluated because the operator is &.
                                    if (!customerEntities.Contains(qbCustomer) & changed)
                                    {
                                        customerEntities.Add(qbCustomer);
                                    }
                                }
                            }
                        }

                        // Counts every returned row, including unchanged ones, so it can exceed
                        // New plus Updated.
                        var qbCustomerCount = HelpClass.dtCustomer.Rows.Count;
                        // Created entities report Added and edited ones report Modified, giving
                        // the new and updated split for the log.
                        var rtNewCustomerCount = customerEntities.Count(c => c.RowState == DataRowState.Added);
                        var rtUpdatedCustomerCount = customerEntities.Count(c => c.RowState == DataRowState.Modified);
                        LogTrace("Retrieve Customers", $"{qbCustomerCount} Customers Retrieved, New: {rtNewCustomerCount}, Updated: {rtUpdatedCustomerCount}", Settings.Default.LoggingLevel);
                        
                        // Save
                        SaveEntities(customerEntities, "Customers", showMessages);
                    }
                    else
                    {
                        // With no rows returned, nothing is saved. The raw request and the start
                        // of the response are logged for diagnosis.
                        LoggingService.Instance.LogTrace("Retrieve Customers", $"QB Get Customers RAW REQUEST: {QBDCustomer.QBRequest}", Settings.Default.LoggingLevel);
                        LoggingService.Instance.LogTrace("Retrieve Customers", $"QB Get Customers RAW RESPONSE: {QBDCustomer.QBResponseFirst500}", Settings.Default.LoggingLevel);
                    }
                }
                
                // Also reached when StartQbSession returns false, so the close runs even without a
                // started session.
                QBDConnection.Close_QBConnection();
            }
            catch (Exception ex)
            {
                // Closes the connection before logging so a failure mid-loop does not leave it
                // open.
                QBDConnection.Close_QBConnection();
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        /// <summary>
        /// Reports totals through ProcessInfo. On failure, Exception is set and the counts are
        /// dropped from the message.
        /// </summary>
        public QbMethodResult MatchAllCustomers()
        {
            var retVal = new QbMethodResult();
            var gpm = GlobalPM.Instance;

            var totalMatched = 0;
            var totalUnMatched = 0;

            try
            {
                var allDbCustomers = new List<QB_ApiCustomerInfo>();

                using (var viewCustomerPrimaryDetailService = new viewCustomerPrimaryDetailService())
                {
                    var query = new RdbQuery(typeof(viewCustomerPrimaryDetail));
                    // Limits the check to customers with AR enabled.
                    query.AddClause(viewCustomerPrimaryDetailDataRow.AREnabledEntityColumn, EntityQueryOp.EQ, true);
                    var customers = viewCustomerPrimaryDetailService.ToEntityList(gpm.PersistenceManager, LoggingService.Instance, query, QueryStrategy.Normal, Settings.Default.LoggingLevel);
                    // A null or empty result leaves allDbCustomers empty, and the report then
                    // reads Checked: 0, Matched: 0, Unmatched: 0.
                    if (customers?.Count > 0)
                    {
                        foreach (var customer in customers)
                        {
                            allDbCustomers.Add(new QB_ApiCustomerInfo(customer));
                        }
                    }
                }

                if (allDbCustomers?.Count > 0)
                {
                    // These are passed by ref to every call, so anything CheckCustomer writes into
                    // them carries into the next customer's call.
                    var refCustomerDId = string.Empty;
                    var refCustomerName = string.Empty;
                    var qStrategy = QueryStrategy.Normal;
                    foreach (var customer in allDbCustomers)
                    {
                        var matchResult = CheckCustomer(customer, ref refCustomerDId, ref refCustomerName, qStrategy, false);
                        // A null result counts as unmatched. Example: 10 customers with 7 matches
                        // give Matched: 7, Unmatched: 3.
                        if (matchResult?.IsMatch ?? false)
                        {
                            totalMatched++;
                        }
                        else
                        {
                            totalUnMatched++;
                        }
                    }
                }

                // allDbCustomers is created before the try body can fail, so Count is safe here.
                retVal.ProcessInfo = $"QB Customer Matching. Checked: {allDbCustomers.Count}, Matched: {totalMatched}, Unmatched: {totalUnMatched}";
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                // The exception is returned to the caller as well as logged; it is not rethrown.
                retVal.Exception = ex;
                retVal.ProcessInfo = $"QB Customer Matching. Exception: {ex.Message}";
            }

            return retVal;
        }

        /// <summary>
        /// Fetches payments from the last stored payment time up to now.
        /// </summary>
        public void GetQbPayments()
        {
            const string process = "SyncGetPaments";
            
            try
            {
                // With no credential or no stored time, the start falls back to the current time.
                // The two DateTime.Now reads then give a window only as wide as the time between
                // them.
                var lastPaymentTime = QbCredential?.LastPaymentTime ?? DateTime.Now;
                GetQbPayments(lastPaymentTime, DateTime.Now);
            }
            catch (Exception ex)
            {
                // Errors go to both the helper error log and the logging service and are not
                // rethrown.
                HelpClass.WriteErrorLogs($"{process} - {ex.Message}");
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }
    }
}
