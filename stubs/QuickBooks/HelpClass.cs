// Stands in for the maker's QuickBooks wrapper (QBDCls): the shared state every wrapper call leaves behind
// (HelpClass), the session to QuickBooks Desktop (QBDConnection) and the result type; the company QuickBooks
// has open is the company file of QBCompany.
using System;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Linq;
using EntityServices.Services;

namespace QBDCls
{
    public static class HelpClass
    {
        /// <summary>The answer of the last wrapper call, as the callers keep it.</summary>
        public static NameValueCollection retMessage { get; set; } = new NameValueCollection();

        public static DataTable dtCustomer { get; set; } = new DataTable("Customer");
        public static DataTable dtQBMaster { get; set; } = new DataTable("QBMaster");
        public static DataTable dtVendor { get; set; } = new DataTable("Vendor");
        public static DataTable dtClass { get; set; } = new DataTable("Class");
        public static DataTable dtAccount { get; set; } = new DataTable("Account");
        public static DataTable dtBillPay { get; set; } = new DataTable("BillPay");

        /// <summary>The company file to open; blank opens the one QuickBooks has open (App.config "QBCompanyFile").</summary>
        public static string QBCompanyFile { get; set; } = string.Empty;

        public static string QBVersion { get; set; } = string.Empty;

        /// <summary>The open session (the company file's path), null when none is open.</summary>
        public static object oSession { get; internal set; }

        /// <summary>Begins a session on the company file; false, with the reason in retMessage["Status"], when there is none.</summary>
        public static bool SessBegin()
        {
            if (!QBCompany.Open(out var error))
            {
                oSession = null;
                retMessage = new NameValueCollection { ["Status"] = QBCompany.ErrorPrefix + error, ["statusMessage"] = error };
                return false;
            }
            oSession = QBCompany.FilePath;
            retMessage = new NameValueCollection { ["Status"] = "Session Started", ["Path"] = QBCompany.FilePath };
            return true;
        }

        public static void CloseAllSessions() => oSession = null;

        public static void NullCurrentSession() => oSession = null;

        /// <summary>Writes one line to the program's log.</summary>
        public static void WriteErrorLogs(string message) => LoggingService.Instance.LogInfo(message, null);

        /// <summary>A DateTime.ToString() text (current culture) in QuickBooks' date form, yyyy-MM-dd.</summary>
        public static string ConvertDate_QBFormat(string date) =>
            Convert.ToDateTime(date, CultureInfo.CurrentCulture).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    public static class QBDConnection
    {
        /// <summary>Ends the session; harmless when none is open.</summary>
        public static void Close_QBConnection() => HelpClass.oSession = null;

        /// <summary>The open company file's Path and Version (the file's own, else the version asked for).</summary>
        public static NameValueCollection GetCompanyInfo(string version) =>
            QBCompany.Run("CompanyQuery", new NameValueCollection { ["Version"] = version }, req =>
            {
                var company = QBCompany.Rows("Company").FirstOrDefault();
                var fileVersion = company == null ? string.Empty : QBCompany.S(company, "Version");
                return new NameValueCollection
                {
                    ["Status"] = "Get CompanyInfo",
                    ["statusMessage"] = "Status OK",
                    ["Path"] = QBCompany.FilePath,
                    ["Version"] = QBCompany.Blank(fileVersion) ? version ?? string.Empty : fileVersion,
                };
            });
    }

    /// <summary>The answer of a wrapper call that also fills a HelpClass table.</summary>
    public class QbMethodResult
    {
        public NameValueCollection dicResult { get; set; } = new NameValueCollection();
        public string ProcessInfo { get; set; }
        public Exception Exception { get; set; }
        public string Checkpoint { get; set; }

        internal static QbMethodResult From(string step, NameValueCollection answer, int rows) => new QbMethodResult
        {
            dicResult = answer,
            ProcessInfo = $"{step}: {rows} row(s) returned",
            Exception = QBCompany.LastException,
            Checkpoint = $"{step}: {answer["Status"]}",
        };
    }

    /// <summary>The name the invoice sync logs under.</summary>
    public static class SyncInvoice
    {
    }
}
