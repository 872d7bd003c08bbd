// Stands in for the maker's QuickBooks wrappers (QBDCls, QBDCls.QBClass, libQBdll): the transaction requests
// (invoices, credit memos, received payments, bills, vendor credits, bill payments, journal entries), done on
// the company file of QuickBooks Desktop's stand-in (QBCompany).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using QBDCls;
using static QBDCls.QBCompany;

namespace QBDCls
{
    public static class QBDInvoice
    {
        public const string Success_Find = "Find Invoice";
        public const string Success_Query = "Get Invoice";
        public const string Success_Mod = "Update Invoice";
        public const string ErrorPrefix = QBCompany.ErrorPrefix;
        public const string Query_NoMatch = QueryNoMatch;

        public static string QBRequest => Request;
        public static string QBResponse => Response;

        /// <summary>An unexpected failure of the last call, null when there was none.</summary>
        public static Exception QbException => LastException;

        /// <summary>By TxnId (Success_Query), else the invoice in the TxnDate window whose memo is memoRef (Success_Find).</summary>
        public static NameValueCollection Query_Invoice(NameValueCollection request, string memoRef = null) =>
            Query("InvoiceQuery", "Invoice", request, memoRef, Success_Find, Success_Query);

        /// <summary>Lines "Item=Description=Quantity=Amount=TaxCode".</summary>
        public static NameValueCollection Add_QBInvoice(NameValueCollection request) =>
            Run("InvoiceAdd", request, req => Add(req, "Invoice", "Customer", t => ItemLines(req["ItemsInfo"], true), "Add Invoice"));

        public static NameValueCollection Mod_Invoice(NameValueCollection request, List<string> existingTxnLineIds) =>
            Run("InvoiceMod", request, req => Modify(req, "Invoice", "Customer", SalesLinesKey(req), t => ItemLines(req["ItemsInfo"], true),
                existingTxnLineIds, Success_Mod));

        /// <summary>Fills HelpClass.dtQBMaster with the invoices still open that were modified in the window.</summary>
        public static NameValueCollection Retrieve_QBInvoiceUnPaid(NameValueCollection request)
        {
            HelpClass.dtQBMaster.Clear();
            return Run("InvoiceQuery", request, req =>
            {
                Fill(HelpClass.dtQBMaster, TxnQuery(new[] { "Invoice" }, req, null).Where(t => Num(S(t, "BalanceRemaining")) > 0), TxnColumns("Customer"));
                return Listed("Get Invoices", HelpClass.dtQBMaster);
            });
        }
    }

    public static class QBDCreditMemo
    {
        public const string Success_Find = "Find CreditMemo";
        public const string Success_Query = "Get CreditMemo";
        public const string Success_Mod = "Update CreditMemo";
        public const string ErrorPrefix = QBCompany.ErrorPrefix;
        public const string Query_NoMatch = QueryNoMatch;

        public static string QBRequest => Request;
        public static string QBResponse => Response;

        public static NameValueCollection Query_CreditMemo(NameValueCollection request, string memoRef) =>
            Query("CreditMemoQuery", "CreditMemo", request, memoRef, Success_Find, Success_Query);

        public static NameValueCollection Add_QBCreditMemo(NameValueCollection request) =>
            Run("CreditMemoAdd", request, req => Add(req, "CreditMemo", "Customer", t => ItemLines(req["ItemsInfo"], true), "Add CreditMemo"));

        public static NameValueCollection Mod_CreditMemo(NameValueCollection request, List<string> existingTxnLineIds) =>
            Run("CreditMemoMod", request, req => Modify(req, "CreditMemo", "Customer", SalesLinesKey(req), t => ItemLines(req["ItemsInfo"], true),
                existingTxnLineIds, Success_Mod));
    }
}

namespace libQBdll
{
    public static class QBDReceivePayments
    {
        public const string Success_Get = "Get ReceivePayment";
        public const string Success_Mod = "Update ReceivePayment";
        public const string ErrorPrefix = QBCompany.ErrorPrefix;
        public const string Query_NoMatch = QueryNoMatch;

        public static string QBRequest => Request;
        public static string QBResponse => Response;

        /// <summary>The payment in the TxnDate window whose memo is memoRef (Success_Get); fills HelpClass.dtQBMaster.</summary>
        public static QbMethodResult Query_QBReceivePayments(NameValueCollection request, string memoRef) => Find(request, memoRef ?? string.Empty);

        /// <summary>The payment with TxnId, or the payments modified in the window; fills HelpClass.dtQBMaster.</summary>
        public static QbMethodResult Query_QBReceivePayments(NameValueCollection request) => Find(request, null);

        static QbMethodResult Find(NameValueCollection request, string memoRef)
        {
            HelpClass.dtQBMaster.Clear();
            var answer = Run("ReceivePaymentQuery", request, req =>
            {
                var found = TxnQuery(new[] { "ReceivePayment" }, req, Blank(req["TxnId"]) ? memoRef : null);
                Fill(HelpClass.dtQBMaster, found, TxnColumns("Customer"));
                return found.Count == 0 ? NoMatch() : TxnResult(found[0], Success_Get);
            });
            return QbMethodResult.From("Query_QBReceivePayments", answer, HelpClass.dtQBMaster.Rows.Count);
        }

        /// <summary>Lines "InvoiceTxnID=Amount" apply the payment; TotalAmt is the amount received.</summary>
        public static NameValueCollection Add_QBReceiptPayments(NameValueCollection request) =>
            Run("ReceivePaymentAdd", request, req => Add(req, "ReceivePayment", "Customer", t => ApplyLines(req["ItemsInfo"], S(t, "EntityRef")),
                "Add ReceiptPayments", Amt(req["TotalAmt"])));

        public static NameValueCollection Mod_QBReceiptPayments(NameValueCollection request) =>
            Run("ReceivePaymentMod", request, req => Modify(req, "ReceivePayment", "Customer", "ItemsInfo", t => ApplyLines(req["ItemsInfo"], S(t, "EntityRef")),
                null, Success_Mod, req["TotalAmt"] == null ? (decimal?)null : Amt(req["TotalAmt"])));
    }
}

namespace QBDCls.QBClass
{
    public static class QBDBill
    {
        public static string QBRequest => Request;
        public static string QBResponse => Response;

        /// <summary>Lines "Item=Description=Quantity=Amount=Description"; the vendor by VendorListId or VendorRefID.</summary>
        public static NameValueCollection Add_QBBill(NameValueCollection request) =>
            Run("BillAdd", request, req => Add(req, "Bill", "Vendor", t => ItemLines(req["ItemsInfo"], false), "Add Bill"));

        public static NameValueCollection Query_QBBill(NameValueCollection request) =>
            Query("BillQuery", "Bill", request, null, "Get Bill", "Get Bill");

        public static NameValueCollection Mod_QBBill(NameValueCollection request) => BillMod("BillMod", "Bill", request);
    }

    public static class QBDVendorCredit
    {
        public static string QBRequest => Request;

        /// <summary>As a bill (the amounts unsigned); answers "Add Bill" as the callers test.</summary>
        public static NameValueCollection Add_QBBillCredit(NameValueCollection request) =>
            Run("VendorCreditAdd", request, req => Add(req, "VendorCredit", "Vendor", t => ItemLines(req["ItemsInfo"], false), "Add Bill"));

        public static NameValueCollection Query_QBBillCredit(NameValueCollection request) =>
            Query("VendorCreditQuery", "VendorCredit", request, null, "Get Bill", "Get Bill");

        public static NameValueCollection Mod_QBBillCredit(NameValueCollection request) => BillMod("VendorCreditMod", "VendorCredit", request);
    }

    public static class QBDBillPaymentCheck
    {
        public static string QBRequest => Request;
        public static string QBResponse => Response;

        /// <summary>Fills HelpClass.dtBillPay with the check bill payments modified in the window.</summary>
        public static QbMethodResult Run_Query(NameValueCollection request)
        {
            HelpClass.dtBillPay.Clear();
            var answer = Run("BillPaymentCheckQuery", request, req =>
            {
                Fill(HelpClass.dtBillPay, TxnQuery(new[] { "BillPaymentCheck" }, req, null), TxnColumns("Vendor"));
                return Listed("Get BillPayments", HelpClass.dtBillPay);
            });
            return QbMethodResult.From("Run_Query", answer, HelpClass.dtBillPay.Rows.Count);
        }

        public static QbMethodResult Run_Add(NameValueCollection request) => PayBill("BillPaymentCheck", request);

        /// <summary>Pays PaymentAmount of the bill TxnID from the bank (or card) account BankAccountRefId.</summary>
        internal static QbMethodResult PayBill(string type, NameValueCollection request)
        {
            var answer = Run(type + "Add", request, req => Add(req, type, "Vendor", t =>
            {
                var bill = FindTxn(req["TxnID"], "Bill") ?? throw new QbError($"Object \"{req["TxnID"]}\" specified in the request cannot be found.");
                return new List<NameValueCollection> { new NameValueCollection { ["AppliedToTxnID"] = S(bill, "TxnID"), ["Amount"] = Fmt(Amt(req["PaymentAmount"])) } };
            }, "Add BillPayment", Amt(req["PaymentAmount"])));
            return QbMethodResult.From("Run_Add", answer, HelpClass.dtBillPay.Rows.Count);
        }
    }

    public static class QBDBillPaymentCredit
    {
        public static string QBRequest => Request;

        public static QbMethodResult Run_Add(NameValueCollection request) => QBDBillPaymentCheck.PayBill("BillPaymentCreditCard", request);
    }

    public static class QBDJounralEntry
    {
        public static string QBRequest => Request;
        public static string QBResponse => Response;

        /// <summary>The lines as the last request built them.</summary>
        public static string BuildXmlLog => BuildLog;

        /// <summary>Lines "Debit|Credit=Account=Memo=Amount"; refused when debits and credits differ.</summary>
        public static NameValueCollection Add_QBJournalEntry(NameValueCollection request) =>
            Run("JournalEntryAdd", request, req => Add(req, "JournalEntry", null, t => JournalLines(req["JournalLineAdd"]), "Add Journal"));

        public static NameValueCollection Query_QBJournalEntry(NameValueCollection request) =>
            Query("JournalEntryQuery", "JournalEntry", request, null, "Get Journal", "Get Journal");

        public static NameValueCollection Modify_QBJournalEntry(NameValueCollection request, List<string> existingTxnLineIds) =>
            Run("JournalEntryMod", request, req => Modify(req, "JournalEntry", null, "JournalLineMod", t => JournalLines(req["JournalLineMod"]),
                existingTxnLineIds, "Update Journal"));
    }
}
