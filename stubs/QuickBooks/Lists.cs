// Stands in for the maker's QuickBooks wrapper (QBDCls, QBDCls.QBClass, QBDCls.Models, QBSyncData.QBClass):
// the list requests (customers, vendors, accounts, classes, sales tax codes, items), done on the company file
// of QuickBooks Desktop's stand-in (QBCompany).
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using static QBDCls.QBCompany;

namespace QBDCls
{
    public static class QBDCustomer
    {
        public static string QBRequest => Request;
        public static string QBResponse => Response;
        public static string QBResponseFirst500 => Response.Length > 500 ? Response.Substring(0, 500) : Response;

        /// <summary>The customer whose name is the given one: "Find Customer", else "No Customer Found".</summary>
        public static NameValueCollection CheckCustomer_Exists_ByName(string name) =>
            Run("CustomerQuery", new NameValueCollection { ["FullName"] = name }, req =>
            {
                var c = Blank(name) ? null : Rows("Customer").FirstOrDefault(r => Eq(S(r, "Name"), name));
                return c == null
                    ? new NameValueCollection { ["Status"] = "No Customer Found", ["statusMessage"] = NoMatchText }
                    : Keys(c, "Find Customer");
            });

        public static NameValueCollection AddCustomer(NameValueCollection request) =>
            Run("CustomerAdd", request, req =>
            {
                var fields = new NameValueCollection(req);
                if (!Blank(req["OpenBalance"])) fields["Balance"] = Fmt(Amt(req["OpenBalance"]));
                return Keys(AddList("Customer", req["Name"], fields), "Customer Added");
            });

        /// <summary>Fills HelpClass.dtCustomer with the customers modified in the window.</summary>
        public static QbMethodResult Retrieve_Customers(NameValueCollection request)
        {
            HelpClass.dtCustomer.Clear();
            var answer = Run("CustomerQuery", request, req =>
            {
                Fill(HelpClass.dtCustomer, ListQuery("Customer", req), "ListID", "EditSequence", "TimeModified", "Name", "FirstName", "LastName",
                    "CompanyName", "Title", "Suffix", "Phone", "AltPhone", "Email", "Address1=Addr1", "Address2=Addr2", "City", "State", "Country",
                    "PostalCode", "IsActive", "Balance", "Other", "Terms");
                return Listed("Get Customers", HelpClass.dtCustomer);
            });
            return QbMethodResult.From("Retrieve_Customers", answer, HelpClass.dtCustomer.Rows.Count);
        }

        static NameValueCollection Keys(DataRow c, string status)
        {
            var keys = new NameValueCollection { ["Status"] = status, ["statusMessage"] = "Status OK", ["FullName"] = S(c, "Name") };
            foreach (var k in new[] { "ListID", "EditSequence", "Name", "FirstName", "LastName", "CompanyName", "Phone", "AltPhone", "Email",
                         "Addr1", "Addr2", "City", "State", "PostalCode", "Country", "Balance", "Other", "Terms" })
                keys[k] = S(c, k);
            keys["IsActive"] = Active(c) ? "true" : "false";
            return keys;
        }
    }

    public static class QBDVendor
    {
        public const string Status_NoVendorFound = "No Vendor Found";
        public const string Status_FindVendor = "Find Vendor";
        public const string Status_VendorAdded = "Vendor Added";

        public static string QBRequest => Request;
        public static string QBResponse => Response;

        public static NameValueCollection CheckVendor_Exists_ByName(string name) =>
            Run("VendorQuery", new NameValueCollection { ["FullName"] = name }, req =>
            {
                var v = Blank(name) ? null : Rows("Vendor").FirstOrDefault(r => Eq(S(r, "Name"), name));
                return v == null
                    ? new NameValueCollection { ["Status"] = Status_NoVendorFound, ["statusMessage"] = NoMatchText }
                    : Keys(v, Status_FindVendor);
            });

        /// <summary>Adds a vendor; the bill address comes as BAddr1, BAddr2, BCity, BPostalCode.</summary>
        public static NameValueCollection AddVendor(NameValueCollection request) =>
            Run("VendorAdd", request, req =>
            {
                var fields = new NameValueCollection(req);
                foreach (var k in new[] { "Addr1", "Addr2", "City", "PostalCode", "Country" }) fields[k] = req["B" + k];
                return Keys(AddList("Vendor", req["Name"], fields), Status_VendorAdded);
            });

        /// <summary>Fills HelpClass.dtVendor with every vendor.</summary>
        public static NameValueCollection RetriveVendor(NameValueCollection request)
        {
            HelpClass.dtVendor.Clear();
            return Run("VendorQuery", request, req =>
            {
                Fill(HelpClass.dtVendor, ListQuery("Vendor", req), "ListID", "EditSequence", "Name", "FirstName", "LastName", "CompanyName",
                    "Phone", "Email", "Address1=Addr1", "Address2=Addr2", "City", "State", "Country", "PostalCode", "IsActive");
                return Listed("Get Vendors", HelpClass.dtVendor);
            });
        }

        static NameValueCollection Keys(DataRow v, string status)
        {
            var keys = new NameValueCollection { ["Status"] = status, ["statusMessage"] = "Status OK", ["FullName"] = S(v, "Name") };
            foreach (var k in new[] { "ListID", "EditSequence", "Name", "FirstName", "LastName", "CompanyName", "Phone", "Email",
                         "Addr1", "Addr2", "City", "PostalCode" })
                keys[k] = S(v, k);
            keys["IsActive"] = Active(v) ? "true" : "false";
            return keys;
        }
    }

    public static class QBDAccount
    {
        public static string QBRequest => Request;

        /// <summary>Fills HelpClass.dtAccount (modified-date window, or all) and saves the accounts into the store.</summary>
        public static NameValueCollection Get_QBAccounts(NameValueCollection request)
        {
            HelpClass.dtAccount.Clear();
            var answer = Run("AccountQuery", request, req =>
            {
                Fill(HelpClass.dtAccount, ListQuery("Account", req), "ListID", "EditSequence", "Name", "AccountType", "ParentAccount", "IsActive");
                return Listed("Get Accounts", HelpClass.dtAccount);
            });
            return StoreLists.Save(answer, StoreLists.Accounts, HelpClass.dtAccount);
        }
    }
}

namespace QBDCls.QBClass
{
    public static class QBDSalesTaxCode
    {
        /// <summary>Reads every sales tax code and saves them into the store.</summary>
        public static NameValueCollection Get_QBSalesTaxCode(NameValueCollection request)
        {
            var table = new DataTable("SalesTaxCode");
            var answer = Run("SalesTaxCodeQuery", request, req =>
            {
                Fill(table, ListQuery("SalesTaxCode", req), "ListID", "Name", "Description", "IsActive");
                return Listed("Get SalesTaxCodes", table);
            });
            return StoreLists.Save(answer, StoreLists.TaxCodes, table);
        }
    }

    public static class QBDAllItems_Retrieve
    {
        /// <summary>Reads every item and saves them into the store.</summary>
        public static NameValueCollection RetrieveAllItems(NameValueCollection request)
        {
            var table = new DataTable("Item");
            var answer = Run("ItemQuery", request, req =>
            {
                Fill(table, ListQuery("Item", req), "ListID", "Name", "ItemType", "Description", "IsActive");
                return Listed("Get Items", table);
            });
            return StoreLists.Save(answer, StoreLists.Items, table);
        }
    }
}

namespace QBSyncData.QBClass
{
    public static class QBDClass
    {
        /// <summary>Fills HelpClass.dtClass with every class.</summary>
        public static NameValueCollection Retrieve_QBClass_Full(NameValueCollection request)
        {
            QBDCls.HelpClass.dtClass.Clear();
            return Run("ClassQuery", request, req =>
            {
                Fill(QBDCls.HelpClass.dtClass, ListQuery("Class", req), "ListID", "EditSequence", "Name", "IsActive");
                return Listed("Get Classes", QBDCls.HelpClass.dtClass);
            });
        }
    }
}

namespace QBDCls.Models
{
    /// <summary>A vendor as the vendor table procedures take it.</summary>
    public class Vendor
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
        public string Suffix { get; set; }
        public string CompanyName { get; set; }
        public string DisplayName { get; set; }
        public bool Active { get; set; }
        public TelephoneNumber Mobile { get; set; }
        public TelephoneNumber PrimaryPhone { get; set; }
        public EmailAddress PrimaryEmailAddr { get; set; }
        public PhysicalAddress BillAddr { get; set; }

        public class TelephoneNumber
        {
            public string FreeFormNumber { get; set; }
        }

        public class EmailAddress
        {
            public string Address { get; set; }
        }

        public class PhysicalAddress
        {
            public string Line1 { get; set; }
            public string Line2 { get; set; }
            public string City { get; set; }
            public string Country { get; set; }
            public string PostalCode { get; set; }
        }
    }

    public class Account
    {
    }
}
