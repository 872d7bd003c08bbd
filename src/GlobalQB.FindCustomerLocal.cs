/*
 * Looks up a QuickBooks customer for an incoming customer record by searching the in-memory
 * _qbCustomers list. It tries a fixed sequence of criteria, from the most specific
 * (RtCustomerCode, then the website id held in Other) down to looser ones such as email alone,
 * phone alone, display name and company name. The first criterion that yields a record returns
 * that record's CustomerDId and QbTerms. Matches found by anything but RtCustomerCode call
 * UpdateQbCustomerCode, which stores the incoming code on the record when it had none. Each step
 * appends a status line, and the whole history is traced in the finally block.
 */
using EntityServices.Services;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using RT2_5.Models;
using RT2_5.Models.Utilities;
using RT_QbDesktopLink.Properties;
using RT_QbDesktopLink.QBDesktopClasses;
using RT_QbDesktopLink.QBDesktopClasses.HelperClass;
using System;
using System.Linq;

namespace RT_QbDesktopLink
{
    public sealed partial class GlobalQB
    {
        #region FindCustomerLocal

        /// <summary>
        /// Returns a QbCustomerResult filled from the first cached customer that passes a check. If
        /// no check matches, or an exception occurs, it returns the result as constructed or as it
        /// stood, so the returned object is never null and callers must look at CheckId. The lookup
        /// reads the instance fields _qbCustomers and _badIdList. The pm argument is only read for
        /// the debug text.
        /// </summary>
        public QbCustomerResult FindCustomerLocal(QB_ApiCustomerInfo customerInfo, PersistenceManager pm, QueryStrategy strategy)
        {
            // Created up front so that the success paths and the final return after the catch hand
            // back this same instance.
            QbCustomerResult qbResult = new QbCustomerResult();
            // Accumulates one line per step. The finally block logs it, so early returns and
            // exceptions still leave a record of which checks ran and how each ended.
            var debugStatus = "Filter Customer Fields:";

            try
            {
                if (GlobalPM.Instance.IsConnected)
                {
                    strategy = QueryStrategy.DataSourceThenCache;
                }                    

                // Records the state of the passed manager; pm takes no other part in this method.
                debugStatus += string.Format("{0}PM Connection Status: {1}", Environment.NewLine, pm.IsConnected);
                // Logs -1 when _qbCustomers is null, which tells a missing list apart from an
                // empty one that logs 0.
                debugStatus += string.Format("{0}Existing QbCustomer Count: {1}", Environment.NewLine, _qbCustomers?.Count ?? -1);

                // Shared by every check; each check overwrites it, so only the current check's
                // result decides whether the method returns.
                QB_CustomerMasterViewModel foundQbCustomer = null;

                #region Validate Incoming Info

                // Email and CustomerId are only null-coalesced, while the name, company, zip and
                // phone fields go through the clean helpers. The comparisons below use the values
                // as prepared here.
                var rtCustomerCode = customerInfo.RtCustomerCode;
                var customerId = customerInfo.CustomerId ?? string.Empty;
                var firstName = clsCommon.CleanStringName(customerInfo.CustomerFirstName);
                var lastName = clsCommon.CleanStringName(customerInfo.CustomerLastName);
                var company = clsCommon.CleanStringName(customerInfo.CustomerCompany);
                // Phone has its own cleaning helper, and every phone test below goes through
                // ComparePhone rather than string equality.
                var phone = clsCommon.CleanStringPhone(customerInfo.CustomerPhone);
                var email = customerInfo.CustomerEmail ?? string.Empty;
                var zip = clsCommon.CleanStringName(customerInfo.CustomerZip);
                var displayName = clsCommon.CleanStringName(customerInfo.CustomerDisplayName);

                // Dumps every prepared value, so the trace shows exactly what the checks compared
                // against after cleaning.
                debugStatus += string.Format("{0}RtCustomerCode: {1}", Environment.NewLine, rtCustomerCode) +
                    Environment.NewLine + "CustomerId: " + customerId +
                    Environment.NewLine + "FirstName: " + firstName +
                    Environment.NewLine + "LastName: " + lastName +
                    Environment.NewLine + "Company: " + company +
                    Environment.NewLine + "Phone: " + phone +
                    Environment.NewLine + "Email: " + email +
                    Environment.NewLine + "ZipCode: " + zip +
                    Environment.NewLine + "DisplayName: " + displayName +
                    Environment.NewLine;

                #endregion
                
                #region RTCUSTOMERCODE

                // RtCustomerCode is compared as a nullable number, so null and zero both fail this
                // test. For example, null > 0 is false, so a missing code takes the Invalid branch
                // instead of throwing.
                if (rtCustomerCode > 0)
                {
                    // Matches on the internal customer code. Records listed in _badIdList or
                    // lacking a CustomerDId are skipped here and in every later check, so a
                    // returned CheckId is never blank.
                    foundQbCustomer = _qbCustomers.FirstOrDefault(f => f.RtCustomerCode == rtCustomerCode &&
                                                                            !_badIdList.Contains(f.Id) &&
                                                                            !string.IsNullOrWhiteSpace(f.CustomerDId));
                    if (foundQbCustomer != null)
                    {
                        LogTrace("FindCustomerLocal", "Found CustomerDId via RtCustomerCode: " + foundQbCustomer.CustomerDId, Settings.Default.LoggingLevel);

                        // UpdateQbCustomerCode is not called on this path because the matched
                        // record already carries this code.
                        qbResult.CheckId = foundQbCustomer.CustomerDId;
                        qbResult.QbTerms = foundQbCustomer.QbTerms;
                        debugStatus += Environment.NewLine + "RtCustomerCode Check: Success";
                        // Returning inside try still runs the finally block, so the Success line
                        // just appended is logged.
                        return qbResult;
                    }
                    else
                    {
                        // A miss here only adds to the trace; control falls through to the
                        // CustomerId check.
                        debugStatus += Environment.NewLine + "RtCustomerCode Check: Failed";
                    }
                }
                else
                {
                    debugStatus += Environment.NewLine + "RtCustomerCode Check: Invalid RtCustomerCode";
                }

                #endregion

                #region WEBSITE CUSTOMER ID

                // The website id is compared with each record's Other field. A blank id skips
                // straight to the field-based checks.
                if (!string.IsNullOrWhiteSpace(customerId))
                {
                    foundQbCustomer = _qbCustomers.FirstOrDefault(f => BoolCompare.IsEqual(f.Other, customerId) &&
                                                                            !_badIdList.Contains(f.Id) &&
                                                                            !string.IsNullOrWhiteSpace(f.CustomerDId));
                    if (foundQbCustomer != null)
                    {
                        LogTrace("FindCustomerLocal", "Found CustomerDId via CustomerId: " + foundQbCustomer.CustomerDId, Settings.Default.LoggingLevel);

                        // Backfills the record's RtCustomerCode when it has none, so a later
                        // lookup for the same customer can stop at the first check. It swallows
                        // its own exceptions, so a failed save does not lose this match.
                        UpdateQbCustomerCode(foundQbCustomer, customerInfo);
                        qbResult.CheckId = foundQbCustomer.CustomerDId;
                        qbResult.QbTerms = foundQbCustomer.QbTerms;
                        debugStatus += Environment.NewLine + "CustomerId Check: Success";
                        return qbResult;
                    }
                    else
                    {
                        debugStatus += Environment.NewLine + "CustomerId Check: Failed";
                    }
                }
                else
                {
                    debugStatus += Environment.NewLine + "CustomerId Check: Invalid CustomerId";
                }

                #endregion

                #region COMPANY,PHONE,EMAIL,ZIP

                // All four fields must be non-blank. The following checks drop fields one at a
                // time, so a record that fails here can still match by company, email and zip,
                // then by company and email, then by email alone.
                if (!string.IsNullOrWhiteSpace(company) &&
                    !string.IsNullOrWhiteSpace(phone) &&
                    !string.IsNullOrWhiteSpace(email) &&
                    !string.IsNullOrWhiteSpace(zip))
                {
                    // Uses BoolCompare.IsEqual field comparisons plus ComparePhone. FirstOrDefault
                    // returns the first qualifying record in list order, so when records are
                    // duplicated the earlier cached one wins.
                    foundQbCustomer = _qbCustomers.FirstOrDefault(f => BoolCompare.IsEqual(f.CompanyName, company) &&
                                                                            clsCommon.ComparePhone(f.PrimaryPhone, phone) &&
                                                                            BoolCompare.IsEqual(f.PrimaryEmailAddr, email) &&
                                                                            BoolCompare.IsEqual(f.PostalCode, zip) &&
                                                                            !_badIdList.Contains(f.Id) &&
                                                                            !string.IsNullOrWhiteSpace(f.CustomerDId));

                    if (foundQbCustomer != null)
                    {
                        LogTrace("FindCustomerLocal", "Found CustomerDId via Company, Phone, Email, and Zip: " + foundQbCustomer.CustomerDId, Settings.Default.LoggingLevel);

                        UpdateQbCustomerCode(foundQbCustomer, customerInfo);
                        qbResult.CheckId = foundQbCustomer.CustomerDId;
                        qbResult.QbTerms = foundQbCustomer.QbTerms;
                        debugStatus += Environment.NewLine + "Company,Phone,Email,Zip Check: Success";
                        return qbResult;
                    }
                    else
                    {
                        debugStatus += Environment.NewLine + "Company,Phone,Email,Zip Check: Failed";
                    }
                }
                else
                {
                    debugStatus += Environment.NewLine + "Company,Phone,Email,Zip Check: Not Enough Data To Check";
                }

                #endregion

                #region COMPANY,EMAIL,ZIP

                // Same test as the previous one without the phone, so it catches records that
                // failed that check only on phone.
                if (!string.IsNullOrWhiteSpace(company) &&
                    !string.IsNullOrWhiteSpace(email) &&
                    !string.IsNullOrWhiteSpace(zip))
                {
                    foundQbCustomer = _qbCustomers.FirstOrDefault(f => BoolCompare.IsEqual(f.CompanyName, company) &&
                                                                            BoolCompare.IsEqual(f.PrimaryEmailAddr, email) &&
                                                                            BoolCompare.IsEqual(f.PostalCode, zip) &&
                                                                            !_badIdList.Contains(f.Id) &&
                                                                            !string.IsNullOrWhiteSpace(f.CustomerDId));

                    if (foundQbCustomer != null)
                    {
                        LogTrace("FindCustomerLocal", "Found CustomerDId via Company, Email, and Zip: " + foundQbCustomer.CustomerDId, Settings.Default.LoggingLevel);

                        UpdateQbCustomerCode(foundQbCustomer, customerInfo);
                        qbResult.CheckId = foundQbCustomer.CustomerDId;
                        qbResult.QbTerms = foundQbCustomer.QbTerms;
                        debugStatus += Environment.NewLine + "Company,Email,Zip Check: Success";
                        return qbResult;
                    }
                    else
                    {
                        debugStatus += Environment.NewLine + "Company,Email,Zip Check: Failed";
                    }
                }
                else
                {
                    debugStatus += Environment.NewLine + "Company,Email,Zip Check: Not Enough Data To Check";
                }

                #endregion

                #region COMPANY,EMAIL

                // Also drops the zip, catching records that differ from the previous check only in
                // postal code.
                if (!string.IsNullOrWhiteSpace(company) &&
                    !string.IsNullOrWhiteSpace(email))
                {
                    foundQbCustomer = _qbCustomers.FirstOrDefault(f => BoolCompare.IsEqual(f.CompanyName, company) &&
                                                                            BoolCompare.IsEqual(f.PrimaryEmailAddr, email) &&
                                                                            !_badIdList.Contains(f.Id) &&
                                                                            !string.IsNullOrWhiteSpace(f.CustomerDId));

                    if (foundQbCustomer != null)
                    {
                        LogTrace("FindCustomerLocal", "Found CustomerDId via Company and Email: " + foundQbCustomer.CustomerDId, Settings.Default.LoggingLevel);

                        UpdateQbCustomerCode(foundQbCustomer, customerInfo);
                        qbResult.CheckId = foundQbCustomer.CustomerDId;
                        qbResult.QbTerms = foundQbCustomer.QbTerms;
                        debugStatus += Environment.NewLine + "Company,Email Check: Success";
                        return qbResult;
                    }
                    else
                    {
                        debugStatus += Environment.NewLine + "Company,Email Check: Failed";
                    }
                }
                else
                {
                    debugStatus += Environment.NewLine + "Company,Email Check: Not Enough Data To Check";
                }

                #endregion

                #region EMAIL

                // Email alone runs before any phone or name check. Two cached customers sharing
                // one address therefore resolve to whichever comes first in the list.
                if (!string.IsNullOrWhiteSpace(email))
                {
                    foundQbCustomer = _qbCustomers.FirstOrDefault(f => BoolCompare.IsEqual(f.PrimaryEmailAddr, email) &&
                                                                            !_badIdList.Contains(f.Id) &&
                                                                            !string.IsNullOrWhiteSpace(f.CustomerDId));

                    if (foundQbCustomer != null)
                    {
                        LogTrace("FindCustomerLocal", "Found CustomerDId via Email: " + foundQbCustomer.CustomerDId, Settings.Default.LoggingLevel);

                        UpdateQbCustomerCode(foundQbCustomer, customerInfo);
                        qbResult.CheckId = foundQbCustomer.CustomerDId;
                        qbResult.QbTerms = foundQbCustomer.QbTerms;
                        debugStatus += Environment.NewLine + "Email Check: Success";
                        return qbResult;
                    }
                    else
                    {
                        debugStatus += Environment.NewLine + "Email Check: Failed";
                    }
                }
                else
                {
                    debugStatus += Environment.NewLine + "Email Check: Not Enough Data To Check";
                }

                #endregion

                #region COMPANY,PHONE,ZIP

                // Only company is required to enter this check; phone and zip may be blank.
                if (!string.IsNullOrWhiteSpace(company))
                {
                    // This check tests whether the trimmed, lowercased DisplayName contains the
                    // company text, rather than whether CompanyName equals it. The incoming value
                    // is used as prepared above. An empty zip passes the postal test for any
                    // record, because Contains("") is true. For example, company "acme" with zip
                    // "" matches DisplayName "Acme Tools" at any postal code, if the phone
                    // compares equal.
                    foundQbCustomer = _qbCustomers.FirstOrDefault(f => f.DisplayName.Trim().ToLower().Contains(company) &&
                                                                            clsCommon.ComparePhone(f.PrimaryPhone, phone) &&
                                                                            (f.PostalCode ?? string.Empty).Trim().ToLower().Contains(zip) &&
                                                                            !_badIdList.Contains(f.Id) &&
                                                                            !string.IsNullOrWhiteSpace(f.CustomerDId));
                    if (foundQbCustomer != null)
                    {
                        LogTrace("FindCustomerLocal", "Found CustomerDId via Company, Phone, and Postal Code: " + foundQbCustomer.CustomerDId, Settings.Default.LoggingLevel);

                        UpdateQbCustomerCode(foundQbCustomer, customerInfo);
                        qbResult.CheckId = foundQbCustomer.CustomerDId;
                        qbResult.QbTerms = foundQbCustomer.QbTerms;
                        debugStatus += Environment.NewLine + "Company,Phone,Zip Check: Success";
                        return qbResult;
                    }
                    else
                    {
                        debugStatus += Environment.NewLine + "Company,Phone,Zip Check: Failed";
                    }
                }
                else
                {
                    debugStatus += Environment.NewLine + "Company,Phone,Zip Check: Not Enough Data To Check";
                }

                #endregion

                #region NAME,PHONE,ZIP

                // Runs when at least one name part is present; the other part may be empty.
                if (!string.IsNullOrWhiteSpace(firstName) || !string.IsNullOrWhiteSpace(lastName))
                {
                    // Both name parts are substring tests on the lowercased DisplayName, so an
                    // empty part matches anything. For example, firstName "" and lastName "smith"
                    // match DisplayName "John Smith" on the last name alone, provided phone and
                    // zip also pass.
                    foundQbCustomer = _qbCustomers.FirstOrDefault(f => f.DisplayName.Trim().ToLower().Contains(firstName) &&
                                                                            f.DisplayName.Trim().ToLower().Contains(lastName) &&
                                                                            clsCommon.ComparePhone(f.PrimaryPhone, phone) &&
                                                                            (f.PostalCode ?? string.Empty).Trim().ToLower().Contains(zip) &&
                                                                            !_badIdList.Contains(f.Id) &&
                                                                            !string.IsNullOrWhiteSpace(f.CustomerDId));
                    if (foundQbCustomer != null)
                    {
                        LogTrace("FindCustomerLocal", "Found CustomerDId via Name, Phone, and Postal Code: " + foundQbCustomer.CustomerDId, Settings.Default.LoggingLevel);

                        UpdateQbCustomerCode(foundQbCustomer, customerInfo);
                        qbResult.CheckId = foundQbCustomer.CustomerDId;
                        qbResult.QbTerms = foundQbCustomer.QbTerms;
                        debugStatus += Environment.NewLine + "Name,Phone,Zip Check: Success";
                        return qbResult;
                    }
                    else
                    {
                        debugStatus += Environment.NewLine + "Name,Phone,Zip Check: Failed";

                        // Fallback inside the name branch that drops the zip test, so it reaches
                        // records whose postal code differs. Both name parts and the phone must
                        // still pass.
                        foundQbCustomer = _qbCustomers.FirstOrDefault(f => f.DisplayName.Trim().ToLower().Contains(firstName) &&
                                                                                f.DisplayName.Trim().ToLower().Contains(lastName) &&
                                                                                clsCommon.ComparePhone(f.PrimaryPhone, phone) &&
                                                                                !_badIdList.Contains(f.Id) &&
                                                                                !string.IsNullOrWhiteSpace(f.CustomerDId));
                        if (foundQbCustomer != null)
                        {
                            LogTrace("FindCustomerLocal", "Found CustomerDId via Name and Phone: " + foundQbCustomer.CustomerDId, Settings.Default.LoggingLevel);

                            UpdateQbCustomerCode(foundQbCustomer, customerInfo);
                            qbResult.CheckId = foundQbCustomer.CustomerDId;
                            qbResult.QbTerms = foundQbCustomer.QbTerms;
                            debugStatus += Environment.NewLine + "Name,Phone Check: Success";
                            return qbResult;
                        }
                        else
                        {
                            debugStatus += Environment.NewLine + "Name,Phone Check: Failed";
                        }
                    }
                }
                else
                {
                    debugStatus += Environment.NewLine + "Name,Phone,Zip Check: Not Enough Data To Check";
                }

                #endregion

                #region LASTNAME,PHONE

                // Needs both last name and phone. Unlike the other checks there is no else branch,
                // so missing data adds no line to the trace.
                if (!string.IsNullOrWhiteSpace(lastName) && !string.IsNullOrWhiteSpace(phone))
                {
                    // Exact equality this time: the trimmed, lowercased DisplayName or FamilyName
                    // must equal lastName. For example, a record with FamilyName "Smith" and
                    // DisplayName "Smith Plumbing" passes through FamilyName.
                    foundQbCustomer = _qbCustomers.FirstOrDefault(f => (f.DisplayName.Trim().ToLower().Equals(lastName) || (f.FamilyName ?? string.Empty).Trim().ToLower().Equals(lastName)) &&
                                                                            (clsCommon.ComparePhone(f.PrimaryPhone, phone) && !_badIdList.Contains(f.Id)) &&
                                                                            !string.IsNullOrWhiteSpace(f.CustomerDId));
                    if (foundQbCustomer != null)
                    {
                        LogTrace("FindCustomerLocal", "Found CustomerDId via LastName and Phone: " + foundQbCustomer.CustomerDId, Settings.Default.LoggingLevel);

                        UpdateQbCustomerCode(foundQbCustomer, customerInfo);
                        qbResult.CheckId = foundQbCustomer.CustomerDId;
                        qbResult.QbTerms = foundQbCustomer.QbTerms;
                        debugStatus += Environment.NewLine + "LastName,Phone Check: Success";
                        return qbResult;
                    }
                    else
                    {
                        debugStatus += Environment.NewLine + "LastName,Phone Check: Failed";
                    }
                }

                #endregion

                #region PHONE

                if (!string.IsNullOrWhiteSpace(phone))
                {
                    // Phone alone. Records with a blank PrimaryPhone are excluded before
                    // ComparePhone is called.
                    foundQbCustomer = _qbCustomers.FirstOrDefault(f => !string.IsNullOrWhiteSpace(f.PrimaryPhone) &&
                                                                            clsCommon.ComparePhone(f.PrimaryPhone, phone) &&
                                                                            !_badIdList.Contains(f.Id) &&
                                                                            !string.IsNullOrWhiteSpace(f.CustomerDId));
                    if (foundQbCustomer != null)
                    {
                        LogTrace("FindCustomerLocal", "Found CustomerDId via Phone: " + foundQbCustomer.CustomerDId, Settings.Default.LoggingLevel);

                        UpdateQbCustomerCode(foundQbCustomer, customerInfo);
                        qbResult.CheckId = foundQbCustomer.CustomerDId;
                        qbResult.QbTerms = foundQbCustomer.QbTerms;
                        debugStatus += Environment.NewLine + "Phone Check: Success";
                        return qbResult;
                    }
                    else
                    {
                        debugStatus += Environment.NewLine + "Phone Check: Failed";
                    }
                }
                else
                {
                    debugStatus += Environment.NewLine + "Phone Check: Not Enough Data To Check";
                }

                #endregion

                #region DISPLAY NAME

                // Display name is compared only after every email, name and phone check, so it
                // decides the match only when none of those found a record.
                if (!string.IsNullOrWhiteSpace(displayName))
                {
                    foundQbCustomer = _qbCustomers.FirstOrDefault(f => BoolCompare.IsEqual(f.DisplayName, displayName) &&                                                                            
                                                                            !_badIdList.Contains(f.Id) &&
                                                                            !string.IsNullOrWhiteSpace(f.CustomerDId));
                    if (foundQbCustomer != null)
                    {
                        LogTrace("FindCustomerLocal", "Found CustomerDId via DisplayName: " + foundQbCustomer.CustomerDId, Settings.Default.LoggingLevel);

                        UpdateQbCustomerCode(foundQbCustomer, customerInfo);
                        qbResult.CheckId = foundQbCustomer.CustomerDId;
                        qbResult.QbTerms = foundQbCustomer.QbTerms;
                        debugStatus += Environment.NewLine + "DisplayName Check: Success";
                        return qbResult;
                    }
                    else
                    {
                        debugStatus += Environment.NewLine + "DisplayName Check: Failed";
                    }
                }
                else
                {
                    debugStatus += Environment.NewLine + "DisplayName Check: Not Enough Data To Check";
                }

                #endregion

                #region COMPANYNAME

                if (!string.IsNullOrWhiteSpace(company))
                {
                    // The last and loosest criterion is company name alone. If it fails, control
                    // leaves the try block and the unfilled result is returned.
                    foundQbCustomer = _qbCustomers.FirstOrDefault(f => BoolCompare.IsEqual(f.CompanyName, company) &&
                                                                            !_badIdList.Contains(f.Id) &&
                                                                            !string.IsNullOrWhiteSpace(f.CustomerDId));
                    if (foundQbCustomer != null)
                    {
                        LogTrace("FindCustomerLocal", "Found CustomerDId via CompanyName: " + foundQbCustomer.CustomerDId, Settings.Default.LoggingLevel);

                        UpdateQbCustomerCode(foundQbCustomer, customerInfo);
                        qbResult.CheckId = foundQbCustomer.CustomerDId;
                        qbResult.QbTerms = foundQbCustomer.QbTerms;
                        debugStatus += Environment.NewLine + "CompanyName Check: Success";
                        return qbResult;
                    }
                    else
                    {
                        debugStatus += Environment.NewLine + "CompanyName Check: Failed";
                    }
                }
                else
                {
                    debugStatus += Environment.NewLine + "CompanyName Check: Not Enough Data To Check";
                }

                #endregion
            }
            catch (Exception ex)
            {
                // Any exception thrown by a check is logged and not rethrown, so the caller
                // receives qbResult as it stood when the exception occurred.
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
            finally
            {
                // Runs on every exit, including the early returns, so each call writes one trace
                // entry with the full check history.
                LogTrace("FindCustomerLocal", debugStatus, Settings.Default.LoggingLevel);
            }

            // Reached only when no check matched or after an exception; CheckId then keeps
            // whatever QbCustomerResult gave it at construction.
            return qbResult;
        }

        /// <summary>
        /// Writes the incoming RtCustomerCode onto a matched customer, both in the database and on
        /// the cached view model. It does so only when the cached record has no code and the
        /// incoming code is positive. For example, cached null and incoming 1042 updates, while
        /// cached 77 and incoming 1042 leaves both untouched. It uses the global persistence
        /// manager and query strategy, not the ones passed to FindCustomerLocal.
        /// </summary>
        private void UpdateQbCustomerCode(QB_CustomerMasterViewModel customer, QB_ApiCustomerInfo customerInfo)
        {
            try
            {
                if (customer.RtCustomerCode == null &&
                    customerInfo.RtCustomerCode != null && customerInfo.RtCustomerCode > 0)
                {
                    // The service is disposed when the block ends, after the save call has run.
                    using (QB_CustomerMasterService service = new QB_CustomerMasterService())
                    {
                        // Reloads the stored entity by the view model's Id, because only the
                        // entity is saved. A missing or null-entity result skips the update,
                        // leaving the cached record unchanged.
                        QB_CustomerMaster customerEntity = service.GetById(GlobalPM.Instance.PersistenceManager, customer.Id, LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), Settings.Default.LoggingLevel);
                        if (customerEntity != null && !customerEntity.IsNullEntity)
                        {
                            customerEntity.RtCustomerCode = customerInfo.RtCustomerCode;
                            // Mirrors the change onto the cached view model, so later lookups find
                            // this record through the RtCustomerCode check without reloading the
                            // list. This happens before the save is attempted.
                            customer.RtCustomerCode = customerInfo.RtCustomerCode;

                            // The save method takes a list, so the single changed entity is
                            // wrapped in one.
                            var entities = new EntityList<Entity>();
                            entities.Add(customerEntity);

                            GlobalPM.Instance.SaveEntitesSafely(entities, LoggingService.Instance, Settings.Default.LoggingLevel);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so a write problem never cancels the match
                // that FindCustomerLocal has already found.
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        #endregion
    }
}
