// Stands in for QuickBooks Desktop itself, as the maker's QuickBooks wrappers reach it: the company that
// QuickBooks has open is one DataSet XML file (lists and transactions, every column held as text), and every
// wrapper request is done for real on it here, the one engine all wrapper classes share.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;

namespace QBDCls
{
    /// <summary>A request QuickBooks refuses; the message is QuickBooks' own text.</summary>
    internal sealed class QbError : Exception
    {
        public QbError(string message) : base(message) { }
    }

    internal static class QBCompany
    {
        internal const string ErrorPrefix = "QuickBooks Error: ";
        internal const string NoMatchText = "A query request did not find a matching object in QuickBooks";
        internal const string QueryNoMatch = ErrorPrefix + NoMatchText;
        const string ListCols = "ListID,EditSequence,TimeCreated,TimeModified,IsActive,Name,";
        const string Money = "BalanceRemaining,Balance,total_amount";

        /// <summary>The company file layout: table name and its columns.</summary>
        static readonly Dictionary<string, string> Layout = new Dictionary<string, string>
        {
            ["Company"] = "CompanyName,Version,LastID",
            ["Account"] = ListCols + "AccountType,ParentAccount",
            ["Customer"] = ListCols + "FirstName,LastName,CompanyName,Title,Suffix,Phone,AltPhone,Email,Addr1,Addr2,City,State,PostalCode,Country,Balance,Other,Terms",
            ["Vendor"] = ListCols + "FirstName,LastName,CompanyName,Phone,Fax,Notes,Email,Addr1,Addr2,City,State,PostalCode,Country",
            ["Item"] = ListCols + "ItemType,Description",
            ["Class"] = ListCols.TrimEnd(','),
            ["SalesTaxCode"] = ListCols + "Description",
            ["Txn"] = "TxnID,TxnType,EditSequence,TimeCreated,TimeModified,TxnDate,DueDate,RefNumber,Memo,EntityRef,AccountRef,OtherAccountRef,Terms,TotalAmount,BalanceRemaining",
            ["TxnLine"] = "TxnLineID,TxnID,ItemRef,AccountRef,Side,Description,Quantity,Amount,SalesTaxCodeRef,AppliedToTxnID",
        };

        static readonly object Sync = new object();
        static DataSet _ds;
        static string _path;
        static DateTime _stamp;

        internal static string Request = string.Empty, Response = string.Empty, BuildLog = string.Empty;
        internal static Exception LastException;
        internal static string FilePath => _path;

        #region session and file
        /// <summary>The company file asked for: HelpClass.QBCompanyFile, else the one QuickBooks has open (App.config).</summary>
        static string ResolvePath()
        {
            var p = HelpClass.QBCompanyFile;
            if (string.IsNullOrWhiteSpace(p)) p = ConfigurationManager.AppSettings["QBCompanyFile"];
            if (string.IsNullOrWhiteSpace(p)) p = Path.Combine("Data", "QBCompany.xml");
            return Path.GetFullPath(Path.Combine(Environment.CurrentDirectory, p.Trim()));
        }

        /// <summary>Opens the company file; false with the reason when it cannot be opened.</summary>
        internal static bool Open(out string error)
        {
            lock (Sync)
            {
                var path = ResolvePath();
                error = null;
                if (!File.Exists(path))
                {
                    error = $"Could not start QuickBooks. The company file \"{path}\" could not be found.";
                    return false;
                }
                try
                {
                    Load(path);
                    return true;
                }
                catch (Exception ex)
                {
                    error = $"Could not open the company file \"{path}\": {ex.Message}";
                    return false;
                }
            }
        }

        static void Load(string path)
        {
            var ds = new DataSet("QBCompany");
            ds.ReadXml(path);
            foreach (var t in Layout)
            {
                var table = ds.Tables[t.Key] ?? ds.Tables.Add(t.Key);
                foreach (var c in t.Value.Split(','))
                    if (!table.Columns.Contains(c)) table.Columns.Add(c, typeof(string));
            }
            ds.AcceptChanges();
            _ds = ds;
            _path = path;
            _stamp = File.GetLastWriteTimeUtc(path);
        }

        /// <summary>A request with no session open opens one; a file changed outside is read again.</summary>
        static void EnsureSession()
        {
            if (HelpClass.oSession == null || _ds == null)
            {
                if (!Open(out var error)) throw new QbError(error);
                HelpClass.oSession = _path;
            }
            else if (!File.Exists(_path))
                throw new QbError($"The company file \"{_path}\" is no longer open in QuickBooks.");
            else if (File.GetLastWriteTimeUtc(_path) != _stamp)
                Load(_path);
        }

        static void Save()
        {
            _ds.WriteXml(_path, XmlWriteMode.WriteSchema);
            _ds.AcceptChanges();
            _stamp = File.GetLastWriteTimeUtc(_path);
        }

        /// <summary>
        /// Runs one request on the company: the raw request and answer texts are kept, a refused request
        /// changes nothing in the file and answers Status = ErrorPrefix + QuickBooks' message.
        /// </summary>
        internal static NameValueCollection Run(string rq, NameValueCollection req, Func<NameValueCollection, NameValueCollection> body)
        {
            lock (Sync)
            {
                req = req ?? new NameValueCollection();
                Request = Xml(rq + "Rq", req, null);
                BuildLog = string.Empty;
                LastException = null;
                NameValueCollection res;
                try
                {
                    EnsureSession();
                    res = body(req);
                    if (_ds.HasChanges()) Save();
                }
                catch (Exception ex)
                {
                    _ds?.RejectChanges();
                    if (!(ex is QbError)) LastException = ex;
                    res = new NameValueCollection
                    {
                        ["Status"] = ErrorPrefix + ex.Message,
                        ["statusMessage"] = ex.Message,
                        ["StackTrace"] = ex.StackTrace,
                        ["FullName"] = req["Name"] ?? string.Empty,
                    };
                }
                Response = Xml(rq + "Rs", res, res["statusMessage"] ?? "Status OK");
                return res;
            }
        }

        static string Xml(string tag, NameValueCollection nvc, string status)
        {
            var sb = new StringBuilder("<?xml version=\"1.0\"?><?qbxml version=\"13.0\"?><QBXML><QBXMLMsgs").Append(status == null ? "Rq" : "Rs").Append('>');
            sb.Append('<').Append(tag);
            if (status != null) sb.Append(" statusMessage=\"").Append(SecurityElement.Escape(status)).Append('"');
            sb.Append('>');
            foreach (string k in nvc.AllKeys.Where(k => k != null && k != "StackTrace"))
                sb.Append('<').Append(k).Append('>').Append(SecurityElement.Escape(nvc[k])).Append("</").Append(k).Append('>');
            return sb.Append("</").Append(tag).Append("></QBXMLMsgs").Append(status == null ? "Rq" : "Rs").Append("></QBXML>").ToString();
        }
        #endregion

        #region values
        internal static DataTable T(string name) => _ds.Tables[name];
        internal static IEnumerable<DataRow> Rows(string table) => T(table).Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted);
        internal static string S(DataRow r, string col) => r.Table.Columns.Contains(col) ? r[col]?.ToString() ?? string.Empty : string.Empty;
        internal static bool Eq(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
        internal static bool Blank(string s) => string.IsNullOrWhiteSpace(s);
        internal static bool Active(DataRow r) => !Eq(S(r, "IsActive"), "false");

        /// <summary>An amount text of a request: current culture with group separators, else invariant.</summary>
        internal static decimal Amt(string s)
        {
            if (Blank(s)) return 0m;
            if (decimal.TryParse(s.Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out var d) ||
                decimal.TryParse(s.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out d)) return d;
            throw new QbError($"QuickBooks found an error when parsing the provided XML text stream. The amount \"{s}\" is not valid.");
        }

        /// <summary>An amount held in the company file (invariant text).</summary>
        internal static decimal Num(string s) => decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : 0m;
        internal static string Fmt(decimal d) => d.ToString("0.00", CultureInfo.InvariantCulture);

        /// <summary>A date or date-time of a request (ConvertDate_QBFormat's yyyy-MM-dd, qbXML date-time, or culture text).</summary>
        internal static DateTime Date(string s)
        {
            var t = (s ?? string.Empty).Trim();
            if (DateTime.TryParseExact(t, new[] { "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ssK", "yyyy-MM-dd HH:mm:ss" },
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ||
                DateTime.TryParse(t, CultureInfo.CurrentCulture, DateTimeStyles.None, out d) ||
                DateTime.TryParse(t, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
            throw new QbError($"QuickBooks found an error when parsing the provided XML text stream. The date \"{s}\" is not valid.");
        }

        static string Day(DateTime d) => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        static string Stamp(DateTime d) => d.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

        /// <summary>Whether value lies in the From/To window; a bound given as a date alone covers that whole day.</summary>
        internal static bool InWindow(DateTime value, string from, string to)
        {
            if (!Blank(from) && value < Date(from)) return false;
            if (Blank(to)) return true;
            var end = Date(to);
            return to.Trim().Length <= 10 ? value < end.Date.AddDays(1) : value <= end;
        }

        /// <summary>A text held in the company file as a date.</summary>
        static DateTime StoredDate(DataRow r, string col) => DateTime.TryParse(S(r, col), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : DateTime.MinValue;

        /// <summary>The next number of the company's id counter (kept in the Company table).</summary>
        static long NextNumber()
        {
            var company = Rows("Company").FirstOrDefault() ?? T("Company").Rows.Add();
            long.TryParse(S(company, "LastID"), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var n);
            company["LastID"] = (++n).ToString("X", CultureInfo.InvariantCulture);
            return n;
        }

        static long Unix => DateTimeOffset.Now.ToUnixTimeSeconds();
        internal static string NewListId() => $"{0x80000000L + NextNumber():X8}-{Unix}";
        internal static string NewTxnId() => $"{NextNumber():X}-{Unix}";

        /// <summary>Marks a list or transaction row created or changed: new EditSequence and TimeModified.</summary>
        internal static void Touch(DataRow r)
        {
            long.TryParse(S(r, "EditSequence"), out var seq);
            r["EditSequence"] = Math.Max(Unix, seq + 1).ToString(CultureInfo.InvariantCulture);
            r["TimeModified"] = Stamp(DateTime.Now);
            if (Blank(S(r, "TimeCreated"))) r["TimeCreated"] = r["TimeModified"];
        }

        static string NotFound(string key) => $"Object \"{key}\" specified in the request cannot be found.";

        /// <summary>A list row by ListID or by name.</summary>
        internal static DataRow Find(string table, string key) =>
            Blank(key) ? null : Rows(table).FirstOrDefault(r => Eq(S(r, "ListID"), key)) ?? Rows(table).FirstOrDefault(r => Eq(S(r, "Name"), key));

        /// <summary>A reference a request makes; QuickBooks refuses one it cannot find.</summary>
        internal static DataRow Ref(string table, string key) => Find(table, key) ?? throw new QbError(NotFound(key));

        /// <summary>A reference given by ListID and/or name (the ListID wins); null when neither is given.</summary>
        internal static DataRow Ref(string table, string id, string name) => !Blank(id) ? Ref(table, id) : !Blank(name) ? Ref(table, name) : null;

        internal static DataRow FindTxn(string txnId, params string[] types) =>
            Blank(txnId) ? null : Rows("Txn").FirstOrDefault(r => Eq(S(r, "TxnID"), txnId) && (types.Length == 0 || types.Contains(S(r, "TxnType"))));

        internal static List<DataRow> LinesOf(DataRow txn) => Rows("TxnLine").Where(l => S(l, "TxnID") == S(txn, "TxnID")).ToList();
        #endregion

        #region lists
        /// <summary>Adds a list element; QuickBooks keeps names unique across customers and vendors.</summary>
        internal static DataRow AddList(string table, string name, NameValueCollection fields)
        {
            if (Blank(name)) throw new QbError("QuickBooks found an error when parsing the provided XML text stream. The Name is missing.");
            if (Find("Customer", name) != null || Find("Vendor", name) != null)
                throw new QbError($"The name \"{name}\" of the list element is already in use.");
            var r = T(table).NewRow();
            r["ListID"] = NewListId();
            r["Name"] = name.Trim();
            r["IsActive"] = "true";
            foreach (string k in fields)
                if (r.Table.Columns.Contains(k) && !Blank(fields[k])) r[k] = fields[k];
            Touch(r);
            T(table).Rows.Add(r);
            return r;
        }

        /// <summary>The list elements modified in the request's FromModifiedDate/ToModifiedDate window (all when not given).</summary>
        internal static List<DataRow> ListQuery(string table, NameValueCollection req) => Rows(table).Where(r => Modified(r, req)).ToList();

        /// <summary>Whether a row was modified in the request's window (a row made by hand with no TimeModified always is).</summary>
        static bool Modified(DataRow r, NameValueCollection req) =>
            Blank(S(r, "TimeModified")) || InWindow(StoredDate(r, "TimeModified"), req["FromModifiedDate"], req["ToModifiedDate"]);

        internal static NameValueCollection Listed(string status, DataTable dt) => new NameValueCollection
        {
            ["Status"] = status, ["statusMessage"] = "Status OK", ["Count"] = dt.Rows.Count.ToString(CultureInfo.InvariantCulture),
        };

        /// <summary>Refills a HelpClass table: cleared first, then one row per element with the given columns.</summary>
        internal static void Fill(DataTable dt, IEnumerable<DataRow> rows, params string[] map)
        {
            dt.Rows.Clear();
            dt.Columns.Clear();
            foreach (var m in map)
            {
                var name = m.Split('=')[0];
                dt.Columns.Add(name, Money.Split(',').Contains(name) ? typeof(decimal) : name == "IsActive" ? typeof(bool) : typeof(string));
            }
            foreach (var r in rows)
            {
                var row = dt.NewRow();
                foreach (var m in map)
                {
                    var p = m.Split('=');
                    var v = p.Length > 1 && p[1].Contains('.') ? Follow(r, p[1]) : S(r, p.Length > 1 ? p[1] : p[0]);
                    var col = dt.Columns[p[0]];
                    row[col] = col.DataType == typeof(decimal) ? Num(v) : col.DataType == typeof(bool) ? (object)!Eq(v, "false") : v;
                }
                dt.Rows.Add(row);
            }
        }

        /// <summary>"EntityRef.Customer.Name": the Name of the Customer the row's EntityRef points to.</summary>
        static string Follow(DataRow r, string path)
        {
            var p = path.Split('.');
            var target = Find(p[1], S(r, p[0]));
            return target == null ? string.Empty : S(target, p[2]);
        }
        #endregion

        #region transactions
        /// <summary>
        /// Sets a transaction's header from the request keys the callers send (on a modify only the keys given
        /// change), checking each reference.
        /// </summary>
        internal static void Head(DataRow t, NameValueCollection req, string entityTable)
        {
            if (entityTable != null)
            {
                var entity = entityTable == "Customer" ? Ref("Customer", req["CustomerRefID"], null)
                    : Ref("Vendor", req["VendorListId"], req["VendorRefID"]);
                if (entity != null) t["EntityRef"] = S(entity, "ListID");
                else if (req["CustomerRefID"] != null || Blank(S(t, "EntityRef")))
                    throw new QbError(NotFound(req["CustomerRefID"] ?? req["VendorListId"] ?? string.Empty));
            }

            var account = Ref("Account", req["ARAccountRefId"] ?? req["APAccountRefId"], null);
            if (account != null) t["AccountRef"] = S(account, "ListID");
            var other = Ref("Account", req["DepositToAccountRefId"] ?? req["BankAccountRefId"], req["DepositToAccountRef"]);
            if (other != null) t["OtherAccountRef"] = S(other, "ListID");

            if (req["TxnDate"] != null) t["TxnDate"] = Day(Date(req["TxnDate"]));
            else if (Blank(S(t, "TxnDate"))) t["TxnDate"] = Day(DateTime.Today);
            if (req["DueDate"] != null) t["DueDate"] = Day(Date(req["DueDate"]));
            if ((req["DocNumber"] ?? req["RefNumber"]) != null) t["RefNumber"] = req["DocNumber"] ?? req["RefNumber"];
            if ((req["Memo"] ?? req["PrivateNote"]) != null) t["Memo"] = req["Memo"] ?? req["PrivateNote"];
            if (req["Terms"] != null) t["Terms"] = req["Terms"];
        }

        internal static DataRow NewTxn(string type)
        {
            var t = T("Txn").NewRow();
            t["TxnID"] = NewTxnId();
            t["TxnType"] = type;
            t["TotalAmount"] = t["BalanceRemaining"] = Fmt(0m);
            return t;
        }

        /// <summary>
        /// Puts a transaction's lines in place of its old ones: line i takes existing TxnLineID i (which must be
        /// a line of the transaction) and the rest get new ids; old lines not taken are deleted.
        /// </summary>
        internal static void SetLines(DataRow t, List<NameValueCollection> lines, List<string> keepIds)
        {
            var old = LinesOf(t);
            foreach (var id in keepIds ?? new List<string>())
                if (!old.Any(l => S(l, "TxnLineID") == id.Trim()))
                    throw new QbError("The specified record does not exist in the list.");
            foreach (var l in old) l.Delete();
            var log = new StringBuilder();
            for (var i = 0; i < lines.Count; i++)
            {
                var r = T("TxnLine").NewRow();
                r["TxnLineID"] = keepIds != null && i < keepIds.Count ? keepIds[i].Trim() : NewTxnId();
                r["TxnID"] = t["TxnID"];
                foreach (string k in lines[i]) r[k] = lines[i][k];
                T("TxnLine").Rows.Add(r);
                log.AppendLine($"Line {i + 1} TxnLineID {r["TxnLineID"]}: " + string.Join(", ", lines[i].AllKeys.Select(k => k + "=" + lines[i][k])));
            }
            BuildLog = log.ToString();
        }

        /// <summary>Lines of the "Item=Description=Quantity=Amount=TaxCode" (or "Item=Amount") form, each reference checked.</summary>
        internal static List<NameValueCollection> ItemLines(string text, bool sales)
        {
            var result = new List<NameValueCollection>();
            foreach (var f in Split(text))
            {
                var item = Ref("Item", f[0]);
                var short2 = f.Length == 2;
                var line = new NameValueCollection
                {
                    ["ItemRef"] = S(item, "ListID"),
                    ["Description"] = short2 ? string.Empty : f.Length > 1 && !Blank(f[1]) ? f[1] : !sales && f.Length > 4 ? f[4] : string.Empty,
                    ["Quantity"] = Fmt(short2 || f.Length < 3 || Blank(f[2]) ? 1m : Amt(f[2])),
                    ["Amount"] = Fmt(Amt(short2 ? f[1] : f.Length > 3 ? f[3] : "0")),
                };
                if (sales && f.Length > 4 && !Blank(f[4])) line["SalesTaxCodeRef"] = S(Ref("SalesTaxCode", f[4]), "ListID");
                result.Add(line);
            }
            return result;
        }

        /// <summary>Apply-to lines "TxnID=Amount" of a payment: the invoice by TxnID (or the customer's invoice by RefNumber or memo).</summary>
        internal static List<NameValueCollection> ApplyLines(string text, string entityRef)
        {
            return Split(text).Select(f =>
            {
                var inv = FindTxn(f[0], "Invoice") ?? Rows("Txn").FirstOrDefault(r => S(r, "TxnType") == "Invoice" && S(r, "EntityRef") == entityRef && (Eq(S(r, "RefNumber"), f[0]) || SameRef(S(r, "Memo"), f[0])))
                          ?? throw new QbError(NotFound(f[0]));
                return new NameValueCollection { ["AppliedToTxnID"] = S(inv, "TxnID"), ["Amount"] = Fmt(Amt(f.Length > 1 ? f[1] : "0")) };
            }).ToList();
        }

        /// <summary>The lines key of an invoice or credit memo modify; none when ItemsInfo holds no line, which leaves the lines as they are.</summary>
        internal static string SalesLinesKey(NameValueCollection req) => Split(req["ItemsInfo"]).Any() ? "ItemsInfo" : null;

        /// <summary>Journal lines "Debit|Credit=Account=Memo=Amount"; QuickBooks refuses an entry out of balance.</summary>
        internal static List<NameValueCollection> JournalLines(string text)
        {
            var lines = Split(text).Select(f =>
            {
                if (f.Length < 4 || !(Eq(f[0], "Debit") || Eq(f[0], "Credit")))
                    throw new QbError("QuickBooks found an error when parsing the provided XML text stream. A journal line is not valid.");
                return new NameValueCollection
                {
                    ["Side"] = Eq(f[0], "Debit") ? "Debit" : "Credit",
                    ["AccountRef"] = S(Ref("Account", f[1]), "ListID"),
                    ["Description"] = f[2],
                    ["Amount"] = Fmt(Amt(f[3])),
                };
            }).ToList();
            var debit = lines.Where(l => l["Side"] == "Debit").Sum(l => Num(l["Amount"]));
            var credit = lines.Where(l => l["Side"] == "Credit").Sum(l => Num(l["Amount"]));
            if (lines.Count == 0 || debit != credit)
                throw new QbError($"Transaction not in balance. Debits {Fmt(debit)} do not equal credits {Fmt(credit)}.");
            return lines;
        }

        static IEnumerable<string[]> Split(string text) =>
            (text ?? string.Empty).Split('^').Where(l => !Blank(l)).Select(l => l.Split('='));

        /// <summary>Checks the EditSequence a modify sends against the transaction's own.</summary>
        internal static void CheckEdit(DataRow t, NameValueCollection req)
        {
            if ((req["EditSequence"] ?? string.Empty) != S(t, "EditSequence"))
                throw new QbError($"The provided edit sequence \"{req["EditSequence"]}\" is out-of-date.");
        }

        internal static DataRow TxnToModify(NameValueCollection req, params string[] types) =>
            FindTxn(req["TxnId"], types) ?? throw new QbError(NotFound(req["TxnId"] ?? string.Empty));

        /// <summary>
        /// Applies (sign 1) or takes back (sign -1) what a transaction does to others: the customer's balance
        /// and the open balance of the invoices or bills it pays.
        /// </summary>
        internal static void Post(DataRow t, int sign)
        {
            var type = S(t, "TxnType");
            var effect = type == "Invoice" ? 1 : type == "CreditMemo" || type == "ReceivePayment" ? -1 : 0;
            var customer = effect == 0 ? null : Find("Customer", S(t, "EntityRef"));
            if (customer != null) customer["Balance"] = Fmt(Num(S(customer, "Balance")) + sign * effect * Num(S(t, "TotalAmount")));
            foreach (var l in LinesOf(t).Where(l => !Blank(S(l, "AppliedToTxnID"))))
            {
                var target = FindTxn(S(l, "AppliedToTxnID"));
                if (target == null) continue;
                target["BalanceRemaining"] = Fmt(Num(S(target, "BalanceRemaining")) - sign * Num(S(l, "Amount")));
                Touch(target);
            }
        }

        /// <summary>Works out the totals from the lines, posts the transaction and stamps it.</summary>
        internal static void Finish(DataRow t, decimal? total = null)
        {
            var lines = LinesOf(t);
            var type = S(t, "TxnType");
            var paid = Num(S(t, "TotalAmount")) - Num(S(t, "BalanceRemaining"));
            var sum = type == "JournalEntry" ? lines.Where(l => S(l, "Side") == "Debit").Sum(l => Num(S(l, "Amount"))) : lines.Sum(l => Num(S(l, "Amount")));
            var payment = type == "ReceivePayment" || type.StartsWith("BillPayment");
            var amount = payment ? total ?? Num(S(t, "TotalAmount")) : sum;
            t["TotalAmount"] = Fmt(amount);
            t["BalanceRemaining"] = Fmt(payment ? amount - sum : type == "Invoice" || type == "Bill" ? amount - paid : type == "JournalEntry" ? 0m : amount);
            Touch(t);
            if (t.RowState == DataRowState.Detached) T("Txn").Rows.Add(t);
            Post(t, 1);
        }

        /// <summary>The transactions of a type a query asks for: by TxnId, else by TxnDate window, modified-date window and memo.</summary>
        internal static List<DataRow> TxnQuery(string[] types, NameValueCollection req, string memoRef)
        {
            var all = Rows("Txn").Where(r => types.Contains(S(r, "TxnType")));
            if (!Blank(req["TxnId"])) return all.Where(r => Eq(S(r, "TxnID"), req["TxnId"])).ToList();
            string from = req["TxnDateRangeFilter_From"], to = req["TxnDateRangeFilter_To"];
            return all.Where(r =>
                    (Blank(from) || StoredDate(r, "TxnDate") >= Date(from).Date) &&
                    (Blank(to) || StoredDate(r, "TxnDate") <= Date(to).Date) &&
                    Modified(r, req) &&
                    (memoRef == null || SameRef(S(r, "Memo"), memoRef)))
                .ToList();
        }

        /// <summary>A memo as added (spaces dropped by the callers) against the raw reference: spaces and case ignored.</summary>
        static bool SameRef(string memo, string reference) =>
            string.Equals(new string(memo.Where(c => !char.IsWhiteSpace(c)).ToArray()),
                new string(reference.Where(c => !char.IsWhiteSpace(c)).ToArray()), StringComparison.OrdinalIgnoreCase);

        /// <summary>The answer keys for one transaction (TxnLineID: its line ids, comma-joined).</summary>
        internal static NameValueCollection TxnResult(DataRow t, string status) => new NameValueCollection
        {
            ["Status"] = status,
            ["statusMessage"] = "Status OK",
            ["TxnID"] = S(t, "TxnID"),
            ["EditSequence"] = S(t, "EditSequence"),
            ["TxnLineID"] = string.Join(",", LinesOf(t).Select(l => S(l, "TxnLineID"))),
            ["TxnDate"] = S(t, "TxnDate"),
            ["RefNumber"] = S(t, "RefNumber"),
            ["Memo"] = S(t, "Memo"),
            ["TotalAmount"] = S(t, "TotalAmount"),
        };

        /// <summary>Adds a transaction: header, lines (built once the header is set), totals.</summary>
        internal static NameValueCollection Add(NameValueCollection req, string type, string entity,
            Func<DataRow, List<NameValueCollection>> lines, string status, decimal? total = null)
        {
            var t = NewTxn(type);
            Head(t, req, entity);
            SetLines(t, lines(t), null);
            Finish(t, total);
            return TxnResult(t, status);
        }

        /// <summary>
        /// Modifies a transaction found by TxnId whose EditSequence matches: the header keys given, and the
        /// lines when linesKey is given and in the request (line i takes existing TxnLineID i).
        /// </summary>
        internal static NameValueCollection Modify(NameValueCollection req, string type, string entity, string linesKey,
            Func<DataRow, List<NameValueCollection>> lines, List<string> keepIds, string status, decimal? total = null)
        {
            var t = TxnToModify(req, type);
            CheckEdit(t, req);
            Post(t, -1);
            Head(t, req, entity);
            if (linesKey != null && req[linesKey] != null) SetLines(t, lines(t), keepIds);
            Finish(t, total);
            return TxnResult(t, status);
        }

        /// <summary>Finds one transaction: by TxnId (answer got), else by date window and memo (answer found).</summary>
        internal static NameValueCollection Query(string rq, string type, NameValueCollection request, string memoRef, string found, string got) =>
            Run(rq, request, req =>
            {
                var byId = !Blank(req["TxnId"]);
                var t = TxnQuery(new[] { type }, req, byId ? null : memoRef ?? string.Empty).FirstOrDefault();
                return t == null ? NoMatch() : TxnResult(t, byId ? got : found);
            });

        internal static NameValueCollection NoMatch() => new NameValueCollection { ["Status"] = QueryNoMatch, ["statusMessage"] = NoMatchText };

        /// <summary>
        /// Modifies a bill or vendor credit: vendor, RefNumber, Memo, and with TotalCost the amount of the line
        /// named by TxnLineID (lines not named are dropped, as QuickBooks does).
        /// </summary>
        internal static NameValueCollection BillMod(string rq, string type, NameValueCollection request) =>
            Run(rq, request, req =>
            {
                var t = TxnToModify(req, type);
                CheckEdit(t, req);
                Post(t, -1);
                Head(t, req, "Vendor");
                var ids = (req["TxnLineID"] ?? string.Empty).Split(',').Where(id => !Blank(id)).Select(id => id.Trim()).ToList();
                if (req["TotalCost"] != null && ids.Count > 0)
                {
                    var lines = LinesOf(t);
                    var first = lines.FirstOrDefault(l => S(l, "TxnLineID") == ids[0]) ?? throw new QbError("The specified record does not exist in the list.");
                    first["Amount"] = Fmt(Amt(req["TotalCost"]));
                    foreach (var l in lines.Where(l => !ids.Contains(S(l, "TxnLineID")))) l.Delete();
                }
                Finish(t);
                return TxnResult(t, "Update Bill");
            });

        /// <summary>Columns of dtQBMaster / dtBillPay for transactions of customers or vendors.</summary>
        internal static string[] TxnColumns(string entity) => new[]
        {
            "TxnID", "EditSequence", "TxnType", "RefNumber", "Memo", "TxnDate", "DueDate", "TimeCreated", "TimeModified",
            entity + "ListID=EntityRef", entity + "FullName=EntityRef." + entity + ".Name", "total_amount=TotalAmount", "BalanceRemaining",
        };
        #endregion
    }
}
