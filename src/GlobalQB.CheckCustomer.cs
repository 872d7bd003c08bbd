/*
 * Matches an incoming customer to a QuickBooks Desktop customer and keeps local customer records
 * in step with it, and clears a stored QuickBooks ID when a QuickBooks error says that ID no
 * longer exists. CheckCustomer first looks for a local match. Failing that, it queries QuickBooks
 * by display name and then by company, last or first name, and it can then add the customer to
 * QuickBooks or link the one it found. Both success paths end in AddCustomerToRT, which reads the
 * reply held in the shared QBDCls.HelpClass.retMessage, so it must run right after the QuickBooks
 * call whose reply it should store. _qbCustomers serves as an in-memory list of known ListIDs, and
 * CheckBadQbCustomerError records in _badIdList the customers it unlinks.
 */
using EntityServices.DTO;
using EntityServices.Services;
using IdeaBlade.Persistence;
using RT2_5.Models;
using RT_QbDesktopLink.QBDesktopClasses.HelperClass;
using System;
using System.Data;
using System.Linq;
using static RT_QbDesktopLink.Properties.Settings;

namespace RT_QbDesktopLink
{
    public sealed partial class GlobalQB
    {
        /// <summary>
        /// Sets IsMatch to true when the customer is matched locally, found in QuickBooks or added
        /// to it. CusID and displayName are written only on those paths, and displayName is not
        /// written on the local match, so otherwise the caller's values stay as they were. With
        /// pushToQB false, a customer missing from QuickBooks is not created. Exceptions are caught
        /// and reported through ErrorMsg rather than thrown.
        /// </summary>
        public QBDesktopClasses.QbCustomerResult CheckCustomer(QBDesktopClasses.HelperClass.QB_ApiCustomerInfo customerInfo, ref string CusID, ref string displayName, QueryStrategy strategy, bool pushToQB = true)
        {
            var result = new QBDesktopClasses.QbCustomerResult();
            // checkpoint names the last step reached. It is logged if an exception occurs and
            // becomes ErrorMsg when nothing else set one.
            string checkpoint = "Start";
            try
            {
                GlobalPM.Instance.CheckIsConnected();

                // A non-blank CheckId means a local record already holds this customer's
                // QuickBooks ID, so no QuickBooks request is sent and QbTerms comes from that
                // record.
                var localMatch = Instance.FindCustomerLocal(customerInfo,GlobalPM.Instance.PersistenceManager, strategy);
                if (!string.IsNullOrWhiteSpace(localMatch.CheckId))
                {
                    LogTrace("CheckCustomer", $"Customer Found Locally, CustomerDId: {localMatch.CheckId}", Default.LoggingLevel);

                    CusID = localMatch.CheckId;
                    result.QbTerms = localMatch.QbTerms;
                    result.ErrorMsg = "Customer Matched";
                    result.IsMatch = true;
                }
                else
                {
                    checkpoint = "No Customer In RT";
                    // checkName is the cleaned display name. It is both the first QuickBooks
                    // search key and the Name sent if the customer is added.
                    string checkName = clsCommon.RemoveSpecialCharacters(customerInfo.CustomerDisplayName, "Customer");
                    string companyName = clsCommon.RemoveSpecialCharacters(customerInfo.CustomerCompany, "Customer");
                    
                    // Check By CompanyName
                    if (string.IsNullOrWhiteSpace(companyName))
                        companyName = clsCommon.RemoveSpecialCharacters(customerInfo.CustomerLastName, "Customer");
                    // This is the second fallback: when company and last name both clean to blank,
                    // the first name becomes the alternate search key. For example, a customer
                    // with only FirstName "Ann" is searched again as "Ann".
                    if (string.IsNullOrWhiteSpace(companyName))
                        companyName = clsCommon.RemoveSpecialCharacters(customerInfo.CustomerFirstName, "Customer");
                     
                    // retMessage is shared state. Every QuickBooks call overwrites it, and the
                    // steps below and AddCustomerToRT read whatever reply it holds at that moment.
                    QBDCls.HelpClass.retMessage = QBDCls.QBDCustomer.CheckCustomer_Exists_ByName(checkName);
                    checkpoint = "Checked QB Customer Exists";
                    var statusMessage = QBDCls.HelpClass.retMessage["statusMessage"];
                    LogTrace("CheckCustomer", $"Customer Find statusMessage: {statusMessage}", Default.LoggingLevel);
                    LogTrace("CheckCustomer", $"Customer Find companyName: {companyName}", Default.LoggingLevel);
                    if (!string.IsNullOrWhiteSpace(statusMessage))
                    {
                        // Only QuickBooks' no-match message triggers a second search. Any other
                        // status message leaves the display-name reply in place.
                        if (statusMessage.Contains("A query request did not find a matching object in QuickBooks"))
                        {
                            // Check By CompanyName
                            if (!string.IsNullOrWhiteSpace(companyName))
                            {
                                result.ErrorMsg = $"Customer Find, Checking By Company Name";
                                LogTrace("CheckCustomer", $"Customer Find, Checking By Company Name", Default.LoggingLevel);

                                // This overwrites retMessage, so the Status read below comes from
                                // the company-name search, not the display-name one.
                                QBDCls.HelpClass.retMessage = QBDCls.QBDCustomer.CheckCustomer_Exists_ByName(companyName);
                            }
                            else
                            {
                                result.ErrorMsg = $"Customer Find companyName Is Blank";
                                LogTrace("CheckCustomer", $"Customer Find companyName Is Blank", Default.LoggingLevel);
                            }
                        }
                        else
                        {
                            result.ErrorMsg = $"Customer Find statusMessage Is Not NO Match";
                            LogTrace("CheckCustomer", $"Customer Find statusMessage Is Not NO Match", Default.LoggingLevel);
                        }
                    }
                    else
                    {
                        result.ErrorMsg = $"Customer Find statusMessage Is Blank";
                        LogTrace("CheckCustomer", $"Customer Find statusMessage Is Blank", Default.LoggingLevel);
                    }
                    // status comes from the latest reply: the company-name search if it ran,
                    // otherwise the display-name search.
                    string status = QBDCls.HelpClass.retMessage["Status"];
                    checkpoint = "Pulled QB Query Status";
                    // The null-conditional test treats a missing Status as not found. When
                    // pushToQB is false, a not-found status falls through to the final error
                    // branch instead of creating the customer.
                    if (status?.Contains("No Customer Found") == true && pushToQB)
                    {
                        checkpoint = "No Customer Found In QB";
                        result.ErrorMsg = "No Customer Found In QB";

                        // custData is reused across calls, so it is cleared first. Optional fields
                        // are added only when the source value is non-blank, so blank values are
                        // left out of the add request.
                        custData.Clear();
                        custData.Add("Name", clsCommon.RemoveSpecialCharacters(checkName, "Address", 41));
                        custData.Add("FirstName", clsCommon.RemoveSpecialCharacters(customerInfo.CustomerFirstName, "Address", 25));
                        custData.Add("LastName", clsCommon.RemoveSpecialCharacters(customerInfo.CustomerLastName, "Address", 25));
                        if (!string.IsNullOrWhiteSpace(customerInfo.CustomerId)) custData.Add("Other", clsCommon.RemoveSpecialCharacters(customerInfo.CustomerId, ""));
                        if (!string.IsNullOrWhiteSpace(customerInfo.CustomerCompany)) custData.Add("CompanyName", clsCommon.RemoveSpecialCharacters(customerInfo.CustomerCompany, "Address", 41));
                        if (!string.IsNullOrWhiteSpace(customerInfo.CustomerPhone))
                        {
                            custData.Add("Phone", clsCommon.RemoveSpecialCharacters(customerInfo.CustomerPhone, "Phone", 21));
                        }
                        if (!string.IsNullOrWhiteSpace(customerInfo.Mobile))
                        {
                            custData.Add("AltPhone", clsCommon.RemoveSpecialCharacters(customerInfo.Mobile, "Phone", 21));
                        }
                        if (!string.IsNullOrWhiteSpace(customerInfo.CustomerEmail)) custData.Add("Email", clsCommon.RemoveSpecialCharacters(customerInfo.CustomerEmail, "Email", 1023));
                        custData.Add("BillAddress", "");
                        if (!string.IsNullOrWhiteSpace(customerInfo.CustomerAddress1)) custData.Add("Addr1", clsCommon.RemoveSpecialCharacters(customerInfo.CustomerAddress1, "Address", 41));
                        if (!string.IsNullOrWhiteSpace(customerInfo.CustomerAddress2)) custData.Add("Addr2", clsCommon.RemoveSpecialCharacters(customerInfo.CustomerAddress2, "Address", 41));
                        if (!string.IsNullOrWhiteSpace(customerInfo.CustomerCity)) custData.Add("City", clsCommon.RemoveSpecialCharacters(customerInfo.CustomerCity, "City", 31));
                        if (!string.IsNullOrWhiteSpace(customerInfo.CustomerState)) custData.Add("State", clsCommon.RemoveSpecialCharacters(customerInfo.CustomerState, "State", 21));
                        if (!string.IsNullOrWhiteSpace(customerInfo.CustomerZip)) custData.Add("PostalCode", clsCommon.RemoveSpecialCharacters(customerInfo.CustomerZip, "Zip", 13));
                        if (!string.IsNullOrWhiteSpace(customerInfo.Balance)) custData.Add("OpenBalance", clsCommon.RemoveSpecialCharacters(customerInfo.Balance, "City"));

                        QBDCls.HelpClass.retMessage = QBDCls.QBDCustomer.AddCustomer(custData);
                        checkpoint = "Add Customer To QB Processed";
                        status = QBDCls.HelpClass.retMessage["Status"];
                        // Only the exact status "Customer Added" counts as success, and in that
                        // case the reply carries the new ListID.
                        if (status == "Customer Added")
                        {
                            CusID = QBDCls.HelpClass.retMessage["ListID"];
                            result.ErrorMsg = "Starting Add Customer To RT";
                            checkpoint = "Starting Add Customer To RT";
                            // AddCustomerToRT reads the same AddCustomer reply from retMessage and
                            // returns that reply's ListID, which is already stored in CusID, so
                            // its return value is not used here.
                            Instance.AddCustomerToRT(GlobalPM.Instance.PersistenceManager, QbCredential, checkName, customerInfo.RtCustomerCode);
                            displayName = checkName;
                            result.IsMatch = true;
                        }
                        else
                        {
                            // Both raw messages are logged so that a rejected add can be traced;
                            // result.IsMatch stays false.
                            EntityServices.Services.LoggingService.Instance.LogTrace($"Customer Add RAW REQUEST: {QBDCls.QBDCustomer.QBRequest}", Default.LoggingLevel);
                            EntityServices.Services.LoggingService.Instance.LogTrace($"Customer Add RAW RESPONSE: {QBDCls.QBDCustomer.QBResponse}", Default.LoggingLevel);
                            result.ErrorMsg = $"Error In Add Customer To QB";
                            checkpoint = $"Error In Add Customer To QB";

                            QBDCls.HelpClass.WriteErrorLogs($"Error In Quickbook Create CustomerName:-{NameValueUtils.GetValue(QBDCls.HelpClass.retMessage, "FullName")}");
                            result.ErrorMsg = $"Error In Quickbook Create CustomerName:-{NameValueUtils.GetValue(QBDCls.HelpClass.retMessage, "FullName")}";
                        }
                    }
                    else if (status == "Find Customer" || status?.Contains("Customer is found in QB") == true)
                    {
                        // Either status string marks a customer found in QuickBooks. The ListID,
                        // stored fields and Terms all come from the query reply now in retMessage.
                        result.ErrorMsg = "Customer Found Adding To RT";
                        checkpoint = "Customer Found Adding To RT";
                        // Here CusID is the return value: the reply's ListID, returned even when
                        // that ID is already in _qbCustomers and nothing new is saved.
                        CusID = Instance.AddCustomerToRT(GlobalPM.Instance.PersistenceManager, QbCredential, checkName, customerInfo.RtCustomerCode);
                        EntityServices.Services.LoggingService.Instance.LogInfo($"Customer is found in QB;Customer: {clsCommon.RemoveSpecialCharacters(customerInfo.CustomerDisplayName, "")}", Default.LoggingLevel);

                        displayName = checkName;
                        result.IsMatch = true;

                        result.QbTerms = NameValueUtils.GetValue(QBDCls.HelpClass.retMessage, "Terms");
                    }
                    else
                    {
                        // Any other status ends here, including not-found when pushToQB is false.
                        // QuickBooks' own statusMessage replaces the generic text when it is
                        // present.
                        result.ErrorMsg = $"Error in Customer Find";
                        checkpoint = "Error in Customer Find";
                        if (!string.IsNullOrWhiteSpace(QBDCls.HelpClass.retMessage["statusMessage"]))
                        {
                            result.ErrorMsg = QBDCls.HelpClass.retMessage["statusMessage"];
                        }
                        EntityServices.Services.LoggingService.Instance.LogWarning(status, Default.LoggingLevel);
                        EntityServices.Services.LoggingService.Instance.LogTrace($"Customer Find RAW REQUEST: {QBDCls.QBDCustomer.QBRequest}", Default.LoggingLevel);
                        EntityServices.Services.LoggingService.Instance.LogTrace($"Customer Find RAW RESPONSE: {QBDCls.QBDCustomer.QBResponse}", Default.LoggingLevel);
                    }

                    checkpoint = "Final";
                }
            }
            catch (System.Exception ex)
            {
                // The checkpoint shows how far the method got before the exception.
                EntityServices.Services.LoggingService.Instance.LogWarning($"CheckCustomer Error Checkpoing: {checkpoint}", Default.LoggingLevel);
                EntityServices.Services.LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                result.ErrorMsg = $"Exception: " + ex.Message;
            }

            // If no branch set a message, the last checkpoint reached is returned as ErrorMsg.
            if (string.IsNullOrWhiteSpace(result.ErrorMsg))
            {
                result.ErrorMsg = checkpoint;
            }

            return result;
        }
        /// <summary>
        /// Creates A New QB Customer Entity
        /// </summary>
        public string AddCustomerToRT(PersistenceManager pm, QBD_Config _qbConfig, string customerDisplayName, long? rtCustomerCode)
        {
            // Reads the ListID from the shared retMessage, so the caller must invoke this right
            // after a QuickBooks add or query reply. A blank ListID is returned at once and
            // nothing is written.
            string customerDId = NameValueUtils.GetValue(QBDCls.HelpClass.retMessage, "ListID");
            if (!string.IsNullOrWhiteSpace(customerDId))
            {
                // An existing entry with the same CustomerDId means no entity is created, but the
                // ID is still returned, so repeated calls do not add duplicates.
                var found = _qbCustomers.FirstOrDefault(f => f.CustomerDId.Equals(customerDId));
                if (found == null)
                {
                    
                        // The new entity takes its fields from the reply, and rtCustomerCode links
                        // it to the caller's customer.
                        var newQbCustomer = QB_CustomerMaster.Create(pm: pm, companyCode: _qbConfig.CompanyCode, 0, LoggingService.Instance, Default.LoggingLevel);

                        newQbCustomer.CustomerDId = customerDId;
                        // QuickBooks returns XML-escaped text. For example, "A &amp; B" becomes "A
                        // & B", and a leftover "amp;" is stripped.
                        newQbCustomer.GivenName = NameValueUtils.GetValue(QBDCls.HelpClass.retMessage, "FullName")?.Replace("&amp;", "&").Replace("amp;", "");
                        newQbCustomer.CompanyName = NameValueUtils.GetValue(QBDCls.HelpClass.retMessage, "CompanyName")?.Replace("&amp;", "&").Replace("amp;", "");
                        newQbCustomer.DisplayName = customerDisplayName.Replace("&amp;", "&").Replace("amp;", "");
                        // Spaces are removed from the phone, so "555 123 4567" becomes
                        // "5551234567".
                        newQbCustomer.PrimaryPhone = NameValueUtils.GetValue(QBDCls.HelpClass.retMessage, "Phone").Replace(" ", "");
                        newQbCustomer.Line1 = NameValueUtils.GetValue(QBDCls.HelpClass.retMessage, "Addr1");
                        newQbCustomer.Line2 = NameValueUtils.GetValue(QBDCls.HelpClass.retMessage, "Addr2");
                        newQbCustomer.City = NameValueUtils.GetValue(QBDCls.HelpClass.retMessage, "City");
                        newQbCustomer.PostalCode = NameValueUtils.GetValue(QBDCls.HelpClass.retMessage, "PostalCode");
                        // Convert.ToBoolean accepts "true" or "false" in any case and returns
                        // false for null. Any other text throws FormatException.
                        newQbCustomer.Active = Convert.ToBoolean(NameValueUtils.GetValue(QBDCls.HelpClass.retMessage, "IsActive"));
                        newQbCustomer.Other = NameValueUtils.GetValue(QBDCls.HelpClass.retMessage, "Other");
                        newQbCustomer.RtCustomerCode = rtCustomerCode;
                        newQbCustomer.QbTerms = NameValueUtils.GetValue(QBDCls.HelpClass.retMessage, "Terms");  
                         // The view model goes into _qbCustomers before the save, so a later call
                         // for the same ListID in this run skips creation.
                         var entities = new EntityList<Entity>();
                        entities.Add(newQbCustomer);
                        _qbCustomers.Add(new EntityServices.ViewModels.QB_CustomerMasterViewModel(newQbCustomer));
                        GlobalPM.Instance.SaveEntitesSafely(entities, LoggingService.Instance, Default.LoggingLevel);
                }
            }
            return customerDId;
        }
        /// <summary>
        /// Decides whether a QuickBooks error message says CustomerId is not a valid QuickBooks ID.
        /// If it does, it clears that ID on the matching local record and returns true. It returns
        /// false when the message does not match, no record is found, or an exception occurs.
        /// </summary>
        public bool CheckBadQbCustomerError(string Message, string CustomerId)
        {
            bool result = false;
            try
            {
                var gPM = GlobalPM.Instance;
                // When connected, the search goes to the data source before the cache, so the
                // record's current state is read.
                var strategy = QueryStrategy.Normal;
                if (gPM.IsConnected)
                {
                    strategy = QueryStrategy.DataSourceThenCache;
                }

                string findObjectError= "Object ";
                string findObjectError2 = " specified in the request cannot be found.";

                string findGivenValueObjectError = "The given object ID ";
                string findGivenValueObjectError2 = " in the field \"list id\" is invalid.";

                // Any message containing the ID in double quotes followed by a space matches. With
                // CustomerId ABC, the text "ABC" was rejected counts as a bad-ID error.
                string findEntityError = $"\"{CustomerId}\" ";
                string errorContainCustomerId = $"Object \"{CustomerId}\" specified in the request cannot be found.";

                // Any one of five tests is enough: the exact not-found sentence for this ID, both
                // not-found fragments, both invalid list ID fragments, the quoted ID, or the
                // record-does-not-exist text. A null Message throws and ends in the catch with
                // false.
                if (Message.Contains(errorContainCustomerId) || (Message.Contains(findObjectError) && Message.Contains(findObjectError2)) || (Message.Contains(findGivenValueObjectError) && Message.Contains(findGivenValueObjectError2)) || Message.Contains(findEntityError) || Message.Contains("The specified record does not exist in the list."))
                {
                    LogTrace("Error Test", $"Error is Invalid QB Id ({CustomerId}), Deleting Customer from RT database", Default.LoggingLevel);

                    using (var client = new QB_CustomerMasterService())
                    {
                        var dto = new QB_CustomerMasterSearchDTO(0) { CustomerDid = CustomerId };
                        var dbCustomer = client.SearchBy(gPM.PersistenceManager, dto, EntityServices.Services.LoggingService.Instance, strategy, Default.LoggingLevel)?.FirstOrDefault();
                        if (dbCustomer != null && !dbCustomer.IsNullEntity)
                        {
                            // _badIdList collects the local CustomerId of each unlinked record,
                            // not the QuickBooks ID.
                            _badIdList.Add(dbCustomer.CustomerId);

                            LogTrace("Error Test", $"Blanking Out Bad CustomerDId, Bad Id: {CustomerId}, Customer Id: {dbCustomer.CustomerDId}", Default.LoggingLevel);
                            // The record is not deleted. Only its QuickBooks ID is cleared and
                            // saved.
                            dbCustomer.CustomerDId = string.Empty;
                            var saveResult = gPM.SaveChanges(3);
                            
                            LogTrace("Error Test", $"Customer Save Result: {saveResult?.Ok ?? false}", Default.LoggingLevel);

                            // result becomes true once the ID is cleared, whatever the save
                            // reported.
                            result = true;

                            if (dbCustomer == null)
                            {
                                LogTrace("Error Test", $"After Delete Customer Is Null", Default.LoggingLevel);
                            }
                            else if (dbCustomer.IsNullEntity)
                            {
                                LogTrace("Error Test", $"After Delete Customer Is Null Entity", Default.LoggingLevel);
                            }
                            else if (dbCustomer.RowState == DataRowState.Deleted)
                            {
                                LogTrace("Error Test", $"After Delete Customer Row State Is Deleted", Default.LoggingLevel);
                            }
                            else if (dbCustomer.RowState == DataRowState.Detached)
                            {
                                LogTrace("Error Test", $"After Delete Customer Row State Is Detached", Default.LoggingLevel);
                            }
                            else
                            {
                                LogTrace("Error Test", $"After Delete Customer Row State Is Valid Type", Default.LoggingLevel);
                            }
                            try
                            {
                                LogTrace("Error Test", $"Removing Deleted Customer From Cache", Default.LoggingLevel);
                                // Any failure while detaching the entity from its manager is
                                // swallowed, so the true result still stands.
                                dbCustomer.RemoveFromManager();

                            }
                            catch { }
                        }
                        else
                        {
                            LogTrace("Error Test", "Could not retrieve QB Customer for deletion.", Default.LoggingLevel);
                        }
                    }
                }
                else
                {
                    LogTrace("Error Test", "Error is NOT Invalid QB Id.", Default.LoggingLevel);
                }
            }
            catch (System.Exception ex)
            {
                // The error goes to both logs, and result keeps the value it had when the
                // exception occurred.
                QBDCls.HelpClass.WriteErrorLogs($"Error Test - Exception: {ex.Message}");
                EntityServices.Services.LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);           
            }
            return result;
        }
    }
}
