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
        /// Unlike Control2 to Control5, whose unsuffixed names match a credit account, this one
        /// matches the check debit account. Each method here fits Predicate&lt;QB_AccountMaster&gt;
        /// for Find-style lookups, and a null account throws before any comparison.
        /// </summary>
        private bool Control(QB_AccountMaster f) { return f.QuickBookDId.Equals(ConfigVM.CheckDebitAccountId); }

        /// <summary>
        /// From here on, an unsuffixed name matches the tender's credit account and the Debit
        /// suffix matches its debit account.
        /// </summary>
        private bool Control2(QB_AccountMaster f) { return f.QuickBookDId.Equals(ConfigVM.StoreCreditCreditAccountId); }

        private bool Control2Debit(QB_AccountMaster f) { return f.QuickBookDId.Equals(ConfigVM.StoreCreditDebitAccountId); }

        private bool Control3(QB_AccountMaster f) { return f.QuickBookDId.Equals(ConfigVM.GiftCardCreditAccountId); }

        private bool Control3Debit(QB_AccountMaster f) { return f.QuickBookDId.Equals(ConfigVM.GiftCardDebitAccountId); }

        private bool Control4(QB_AccountMaster f) { return f.QuickBookDId.Equals(ConfigVM.ArChargeCreditAccountId); }

        private bool Control4Debit(QB_AccountMaster f) { return f.QuickBookDId.Equals(ConfigVM.ArChargeDebitAccountId); }

        private bool Control5(QB_AccountMaster f) { return f.QuickBookDId.Equals(ConfigVM.CustomTenderCreditAccountId); }

        private bool Control5Debit(QB_AccountMaster f) { return f.QuickBookDId.Equals(ConfigVM.CustomTenderDebitAccountId); }
    }
}
