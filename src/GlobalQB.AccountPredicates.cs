/*
 * Decides whether a QuickBooks account record is one of the accounts set in ConfigVM, for lookups
 * such as List.Find. Each predicate compares the record's QuickBookDId with one configured id: one
 * for the check debit account, and a credit and a debit id for each of store credit, gift card, AR
 * charge and custom tender.
 */
using System;
using System.Windows.Forms;
using RT2_5.Models;
using RT_QbDesktopLink.ViewModels;
using DevExpress.XtraEditors;
using RT_QbDesktopLink.Enums;
using RT_QbDesktopLink.QBDesktopClasses.HelperClass;
using System.Data.SqlClient;
using RT_QbDesktopLink.QBDesktopClasses;

namespace RT_QbDesktopLink
{
    public sealed partial class GlobalQB
    {
        /// <summary>
        /// Each method here fits Predicate&lt;QB_AccountMaster&gt; for Find-style lookups, and a
        /// null account throws before any comparison.
        /// </summary>
        private bool IsCheckDebitAccount(QB_AccountMaster f) { return f.QuickBookDId.Equals(ConfigVM.CheckDebitAccountId); }

        /// <summary>
        /// Credit and debit ids are set separately, so if both settings hold the same id, one
        /// record satisfies this predicate and IsStoreCreditDebitAccount alike.
        /// </summary>
        private bool IsStoreCreditCreditAccount(QB_AccountMaster f) { return f.QuickBookDId.Equals(ConfigVM.StoreCreditCreditAccountId); }

        private bool IsStoreCreditDebitAccount(QB_AccountMaster f) { return f.QuickBookDId.Equals(ConfigVM.StoreCreditDebitAccountId); }

        private bool IsGiftCardCreditAccount(QB_AccountMaster f) { return f.QuickBookDId.Equals(ConfigVM.GiftCardCreditAccountId); }

        private bool IsGiftCardDebitAccount(QB_AccountMaster f) { return f.QuickBookDId.Equals(ConfigVM.GiftCardDebitAccountId); }

        /// <summary>
        /// Equals is called on the record's QuickBookDId, so that id must be non-null, while the
        /// configured id is passed as the argument.
        /// </summary>
        private bool IsArChargeCreditAccount(QB_AccountMaster f) { return f.QuickBookDId.Equals(ConfigVM.ArChargeCreditAccountId); }

        private bool IsArChargeDebitAccount(QB_AccountMaster f) { return f.QuickBookDId.Equals(ConfigVM.ArChargeDebitAccountId); }

        private bool IsCustomTenderCreditAccount(QB_AccountMaster f) { return f.QuickBookDId.Equals(ConfigVM.CustomTenderCreditAccountId); }

        /// <summary>
        /// ConfigVM is read on every call, so a changed setting applies to the next lookup without
        /// rebuilding the predicate.
        /// </summary>
        private bool IsCustomTenderDebitAccount(QB_AccountMaster f) { return f.QuickBookDId.Equals(ConfigVM.CustomTenderDebitAccountId); }
    }
}
