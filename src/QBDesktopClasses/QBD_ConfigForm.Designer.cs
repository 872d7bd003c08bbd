using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using System.Drawing;
using System.Windows.Forms;

namespace RT_QbDesktopLink.QBDesktopClasses
{
    partial class QBD_ConfigForm
    {
        // The older lookups of QBD_ConfigForm.OlderLookups.cs: plain list boxes read through SelectedValue.
        private System.Windows.Forms.ComboBox sboChartofAcc;
        private System.Windows.Forms.ComboBox sboCustomer;
        private System.Windows.Forms.ComboBox sboVendor;
        private System.Windows.Forms.ComboBox sboClass;
        private System.Windows.Forms.ComboBox sboIcsItem;
        private System.Windows.Forms.ComboBox sboTaxCode;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the screen: the action buttons down the right, a Connection tab (year, version,
        /// company file, options, item and account lookups) and a Tenders tab (tender accounts).
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.bsYears = new BindingSource(this.components);
            this.bsSalesItemList = new BindingSource(this.components);
            this.bsReceivingItemList = new BindingSource(this.components);
            this.bsDiscountItemList = new BindingSource(this.components);
            this.bsTaxCodeList = new BindingSource(this.components);
            this.bsDepositAccountList = new BindingSource(this.components);
            this.bsAccountList = new BindingSource(this.components);
            this.bsVendorList = new BindingSource(this.components);
            this.stackPanel1 = new StackPanel();
            this.btnSave = new RT_CoreUi.Controls.SimpleButton_Success(this.components);
            this.btnClose = new RT_CoreUi.Controls.SimpleButton_Danger(this.components);
            this.btnGetAccess = new SimpleButton();
            this.btnGetAccounts = new SimpleButton();
            this.btnGetCustomers = new SimpleButton();
            this.btnGetVendors = new SimpleButton();
            this.btnGetClasses = new SimpleButton();
            this.btnGetItems = new SimpleButton();
            this.btnGetTaxCodes = new SimpleButton();
            this.btnGetUnpaidInvoices = new SimpleButton();
            this.btnGetPayments = new SimpleButton();
            this.btnMatchCustomers = new SimpleButton();
            this.btnGetBillPayments = new SimpleButton();
            this.lblMessage = new LabelControl();
            this.xtraTabControl1 = new DevExpress.XtraTab.XtraTabControl();
            this.xtraTabPage1 = new DevExpress.XtraTab.XtraTabPage();
            this.xtraTabPage2 = new DevExpress.XtraTab.XtraTabPage();
            this.groupConnection = new GroupControl();
            this.groupControl1 = new GroupControl();
            this.groupControl2 = new GroupControl();
            this.groupControl3 = new GroupControl();
            this.tablePanel1 = new TablePanel();
            this.tablePanel2 = new TablePanel();
            this.txtVersion = new TextEdit();
            this.txtQBPath = new TextEdit();
            this.chkSyncPayments = new CheckEdit();
            this.chkSyncFinanceCharges = new CheckEdit();
            this.chkBillPushInvoiceAsRefNum = new CheckEdit();
            this.chkTenderTotal = new CheckEdit();
            this.chkTenderBreakdown = new CheckEdit();
            this.lookupYear = new LookUpEdit();
            this.lookupSalesItem = new LookUpEdit();
            this.lookupReceivingItem = new LookUpEdit();
            this.lookupDiscountItem = new LookUpEdit();
            this.lookupTaxCode = new LookUpEdit();
            this.lookupTaxVendorId = new LookUpEdit();
            this.lookupArDeposit = new LookUpEdit();
            this.lookupArAccountId = new LookUpEdit();
            this.lookupCOGSAccount = new LookUpEdit();
            this.lookupInvAsset = new LookUpEdit();
            this.lookupSubTotal = new LookUpEdit();
            this.lookupTaxCollected = new LookUpEdit();
            this.lookupMerchSales = new LookUpEdit();
            this.lookupTenderAccount = new LookUpEdit();
            this.lookupTenderCounterAccount = new LookUpEdit();
            this.lookupCashCreditAccount = new LookUpEdit();
            this.lookupCashDebitAccount = new LookUpEdit();
            this.lookupEpsCreditAccount = new LookUpEdit();
            this.lookupEpsDebitAccount = new LookUpEdit();
            this.lookupCheckCreditAccount = new LookUpEdit();
            this.lookupCheckDebitAccount = new LookUpEdit();
            this.lookupStoreCreditCreditAccount = new LookUpEdit();
            this.lookupStoreCreditDebitAccount = new LookUpEdit();
            this.lookupGiftCardCreditAccount = new LookUpEdit();
            this.lookupGiftCardDebitAccount = new LookUpEdit();
            this.lookupArChargeCreditAccount = new LookUpEdit();
            this.lookupArChargeDebitAccount = new LookUpEdit();
            this.lookupCustomTenderCreditAccount = new LookUpEdit();
            this.lookupCustomTenderDebitAccount = new LookUpEdit();
            this.labelControl1 = new LabelControl();
            this.labelControl2 = new LabelControl();
            this.labelControl3 = new LabelControl();
            this.labelControl4 = new LabelControl();
            this.labelControl5 = new LabelControl();
            this.labelControl6 = new LabelControl();
            this.labelControl7 = new LabelControl();
            this.labelControl8 = new LabelControl();
            this.labelControl9 = new LabelControl();
            this.labelControl10 = new LabelControl();
            this.labelControl11 = new LabelControl();
            this.labelControl12 = new LabelControl();
            this.labelControl13 = new LabelControl();
            this.labelControl14 = new LabelControl();
            this.labelControl15 = new LabelControl();
            this.labelControl16 = new LabelControl();
            this.labelControl17 = new LabelControl();
            this.labelControl18 = new LabelControl();
            this.labelControl19 = new LabelControl();
            this.labelControl20 = new LabelControl();
            this.labelControl21 = new LabelControl();
            this.labelControl22 = new LabelControl();
            this.labelControl23 = new LabelControl();
            this.labelControl24 = new LabelControl();
            this.labelControl25 = new LabelControl();
            this.labelControl26 = new LabelControl();
            this.labelControl27 = new LabelControl();
            this.labelControl28 = new LabelControl();
            this.labelControl29 = new LabelControl();
            this.labelControl30 = new LabelControl();
            this.labelControl31 = new LabelControl();
            this.sboChartofAcc = new System.Windows.Forms.ComboBox();
            this.sboCustomer = new System.Windows.Forms.ComboBox();
            this.sboVendor = new System.Windows.Forms.ComboBox();
            this.sboClass = new System.Windows.Forms.ComboBox();
            this.sboIcsItem = new System.Windows.Forms.ComboBox();
            this.sboTaxCode = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.stackPanel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tablePanel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tablePanel2)).BeginInit();
            this.SuspendLayout();
            // 
            // stackPanel1: the action buttons and the message line
            // 
            this.stackPanel1.Dock = DockStyle.Right;
            this.stackPanel1.LayoutDirection = StackPanelLayoutDirection.TopDown;
            this.stackPanel1.Name = "stackPanel1";
            this.stackPanel1.Size = new Size(180, 650);
            AddButton(this.btnSave, "Save");
            AddButton(this.btnGetAccess, "Get Access");
            AddButton(this.btnGetAccounts, "Get Accounts");
            AddButton(this.btnGetCustomers, "Get Customers");
            AddButton(this.btnGetVendors, "Get Vendors");
            AddButton(this.btnGetClasses, "Get Classes");
            AddButton(this.btnGetItems, "Get Items");
            AddButton(this.btnGetTaxCodes, "Get Tax Codes");
            AddButton(this.btnGetUnpaidInvoices, "Get Unpaid Invoices");
            AddButton(this.btnGetPayments, "Get Payments");
            AddButton(this.btnMatchCustomers, "Match Customers");
            AddButton(this.btnGetBillPayments, "Get Bill Payments");
            AddButton(this.btnClose, "Close");
            this.btnSave.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Success;
            this.btnSave.Appearance.Options.UseBackColor = true;
            this.btnClose.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Danger;
            this.btnClose.Appearance.Options.UseBackColor = true;
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.MaximumSize = new Size(170, 0);
            this.stackPanel1.Controls.Add(this.lblMessage);
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            this.btnGetAccess.Click += new System.EventHandler(this.btnGetAccess_Click);
            this.btnGetAccounts.Click += new System.EventHandler(this.btnGetAccounts_Click);
            this.btnGetCustomers.Click += new System.EventHandler(this.btnGetCustomers_Click);
            this.btnGetVendors.Click += new System.EventHandler(this.btnGetVendors_Click);
            this.btnGetClasses.Click += new System.EventHandler(this.btnGetClasses_Click);
            // 
            // groupConnection: the QuickBooks year, its version and the company file
            // 
            this.groupConnection.Dock = DockStyle.Top;
            this.groupConnection.Name = "groupConnection";
            this.groupConnection.Size = new Size(700, 110);
            this.groupConnection.Text = "Connection";
            AddField(this.groupConnection, 25, this.labelControl1, "QuickBooks Year", this.lookupYear);
            AddField(this.groupConnection, 51, this.labelControl2, "Version", this.txtVersion);
            AddField(this.groupConnection, 77, this.labelControl3, "Company File", this.txtQBPath);
            SetLookup(this.lookupYear, this.bsYears, "Display", "Display");
            this.lookupYear.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.lookupYear_EditValueChanging);
            // 
            // groupControl3: the sync options
            // 
            this.groupControl3.Dock = DockStyle.Top;
            this.groupControl3.Name = "groupControl3";
            this.groupControl3.Size = new Size(700, 50);
            this.groupControl3.Text = "Options";
            AddCheck(this.groupControl3, 10, this.chkSyncPayments, "Pull AR Payments");
            AddCheck(this.groupControl3, 200, this.chkSyncFinanceCharges, "Pull Finance Charges");
            AddCheck(this.groupControl3, 390, this.chkBillPushInvoiceAsRefNum, "Invoice Num As Bill RefNumber");
            // 
            // groupControl1 / tablePanel1: the item, tax and account lookups
            // 
            this.groupControl1.Dock = DockStyle.Fill;
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Text = "Items And Accounts";
            this.groupControl1.Controls.Add(this.tablePanel1);
            this.tablePanel1.Dock = DockStyle.Fill;
            this.tablePanel1.Name = "tablePanel1";
            AddRow(this.tablePanel1, 0, this.labelControl4, "Sales Item", this.lookupSalesItem, this.bsSalesItemList, "Name", "CustomerDId");
            AddRow(this.tablePanel1, 1, this.labelControl5, "Receiving Item", this.lookupReceivingItem, this.bsReceivingItemList, "Name", "CustomerDId");
            AddRow(this.tablePanel1, 2, this.labelControl6, "Discount Item", this.lookupDiscountItem, this.bsDiscountItemList, "Name", "CustomerDId");
            AddRow(this.tablePanel1, 3, this.labelControl7, "Sales Tax Code", this.lookupTaxCode, this.bsTaxCodeList, "Name", "QuickBookId");
            AddRow(this.tablePanel1, 4, this.labelControl31, "Sales Tax Vendor", this.lookupTaxVendorId, this.bsVendorList, "DisplayName", "CustomerDId");
            AddRow(this.tablePanel1, 5, this.labelControl8, "AR Deposit Account", this.lookupArDeposit, this.bsDepositAccountList, "Name", "QuickBookDId");
            AddRow(this.tablePanel1, 6, this.labelControl30, "AR Account", this.lookupArAccountId, this.bsAccountList, "Name", "QuickBookDId");
            AddRow(this.tablePanel1, 7, this.labelControl9, "Cost Of Goods Account", this.lookupCOGSAccount, this.bsAccountList, "Name", "QuickBookDId");
            AddRow(this.tablePanel1, 8, this.labelControl10, "Inventory Asset Account", this.lookupInvAsset, this.bsAccountList, "Name", "QuickBookDId");
            AddRow(this.tablePanel1, 9, this.labelControl11, "Merchandise Subtotal Account", this.lookupSubTotal, this.bsAccountList, "Name", "QuickBookDId");
            AddRow(this.tablePanel1, 10, this.labelControl12, "Tax Collected Account", this.lookupTaxCollected, this.bsAccountList, "Name", "QuickBookDId");
            AddRow(this.tablePanel1, 11, this.labelControl13, "Merchandise Sales Account", this.lookupMerchSales, this.bsAccountList, "Name", "QuickBookDId");
            // 
            // groupControl2 / tablePanel2: the tender mode and the tender accounts
            // 
            this.groupControl2.Dock = DockStyle.Fill;
            this.groupControl2.Name = "groupControl2";
            this.groupControl2.Text = "Tenders";
            this.groupControl2.Controls.Add(this.tablePanel2);
            this.tablePanel2.Dock = DockStyle.Fill;
            this.tablePanel2.Name = "tablePanel2";
            AddRow(this.tablePanel2, 0, null, null, this.chkTenderTotal, null, null, null);
            AddRow(this.tablePanel2, 1, null, null, this.chkTenderBreakdown, null, null, null);
            this.chkTenderTotal.Text = "Send Tenders As Total";
            this.chkTenderBreakdown.Text = "Send Tenders As Breakdown";
            AddRow(this.tablePanel2, 2, this.labelControl14, "Tenders Account", this.lookupTenderAccount, this.bsAccountList, "Name", "QuickBookDId");
            AddRow(this.tablePanel2, 3, this.labelControl15, "Tenders Counter Account", this.lookupTenderCounterAccount, this.bsAccountList, "Name", "QuickBookDId");
            AddRow(this.tablePanel2, 4, this.labelControl16, "Cash Credit Account", this.lookupCashCreditAccount, this.bsAccountList, "Name", "QuickBookDId");
            AddRow(this.tablePanel2, 5, this.labelControl17, "Cash Debit Account", this.lookupCashDebitAccount, this.bsAccountList, "Name", "QuickBookDId");
            AddRow(this.tablePanel2, 6, this.labelControl18, "EPS Credit Account", this.lookupEpsCreditAccount, this.bsAccountList, "Name", "QuickBookDId");
            AddRow(this.tablePanel2, 7, this.labelControl19, "EPS Debit Account", this.lookupEpsDebitAccount, this.bsAccountList, "Name", "QuickBookDId");
            AddRow(this.tablePanel2, 8, this.labelControl20, "Check Credit Account", this.lookupCheckCreditAccount, this.bsAccountList, "Name", "QuickBookDId");
            AddRow(this.tablePanel2, 9, this.labelControl21, "Check Debit Account", this.lookupCheckDebitAccount, this.bsAccountList, "Name", "QuickBookDId");
            AddRow(this.tablePanel2, 10, this.labelControl22, "Store Credit Credit Account", this.lookupStoreCreditCreditAccount, this.bsAccountList, "Name", "QuickBookDId");
            AddRow(this.tablePanel2, 11, this.labelControl23, "Store Credit Debit Account", this.lookupStoreCreditDebitAccount, this.bsAccountList, "Name", "QuickBookDId");
            AddRow(this.tablePanel2, 12, this.labelControl24, "Gift Card Credit Account", this.lookupGiftCardCreditAccount, this.bsAccountList, "Name", "QuickBookDId");
            AddRow(this.tablePanel2, 13, this.labelControl25, "Gift Card Debit Account", this.lookupGiftCardDebitAccount, this.bsAccountList, "Name", "QuickBookDId");
            AddRow(this.tablePanel2, 14, this.labelControl26, "AR Charge Credit Account", this.lookupArChargeCreditAccount, this.bsAccountList, "Name", "QuickBookDId");
            AddRow(this.tablePanel2, 15, this.labelControl27, "AR Charge Debit Account", this.lookupArChargeDebitAccount, this.bsAccountList, "Name", "QuickBookDId");
            AddRow(this.tablePanel2, 16, this.labelControl28, "Custom Tender Credit Account", this.lookupCustomTenderCreditAccount, this.bsAccountList, "Name", "QuickBookDId");
            AddRow(this.tablePanel2, 17, this.labelControl29, "Custom Tender Debit Account", this.lookupCustomTenderDebitAccount, this.bsAccountList, "Name", "QuickBookDId");
            // 
            // xtraTabControl1
            // 
            this.xtraTabPage1.Text = "Connection";
            this.xtraTabPage1.Controls.Add(this.groupControl1);
            this.xtraTabPage1.Controls.Add(this.groupControl3);
            this.xtraTabPage1.Controls.Add(this.groupConnection);
            this.xtraTabPage2.Text = "Tenders";
            this.xtraTabPage2.Controls.Add(this.groupControl2);
            this.xtraTabControl1.Dock = DockStyle.Fill;
            this.xtraTabControl1.Name = "xtraTabControl1";
            this.xtraTabControl1.TabPages.Add(this.xtraTabPage1);
            this.xtraTabControl1.TabPages.Add(this.xtraTabPage2);
            // 
            // the older lookups: not placed, only wired
            // 
            this.sboChartofAcc.SelectedValueChanged += new System.EventHandler(this.sboChartofAcc_EditValueChanged);
            this.sboCustomer.SelectedValueChanged += new System.EventHandler(this.sboCustomer_EditValueChanged);
            this.sboVendor.SelectedValueChanged += new System.EventHandler(this.sboVendor_EditValueChanged);
            this.sboClass.SelectedValueChanged += new System.EventHandler(this.sboClass_EditValueChanged);
            this.sboIcsItem.SelectedValueChanged += new System.EventHandler(this.sboIcsItem_EditValueChanged);
            this.sboTaxCode.SelectedValueChanged += new System.EventHandler(this.sboTaxCode_EditValueChanged);
            // 
            // QBD_ConfigForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(880, 650);
            this.Controls.Add(this.xtraTabControl1);
            this.Controls.Add(this.stackPanel1);
            this.Name = "QBD_ConfigForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "QB Desktop Config";
            ((System.ComponentModel.ISupportInitialize)(this.stackPanel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tablePanel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tablePanel2)).EndInit();
            this.ResumeLayout(false);
        }

        private void AddButton(SimpleButton button, string text)
        {
            button.Size = new Size(170, 23);
            button.Text = text;
            this.stackPanel1.Controls.Add(button);
        }

        private static void AddField(Control parent, int top, LabelControl label, string text, Control editor)
        {
            label.Location = new Point(10, top + 3);
            label.Text = text;
            editor.Location = new Point(150, top);
            editor.Size = new Size(400, 20);
            parent.Controls.Add(label);
            parent.Controls.Add(editor);
        }

        private static void AddCheck(Control parent, int left, CheckEdit check, string text)
        {
            check.Location = new Point(left, 22);
            check.Size = new Size(185, 20);
            check.Text = text;
            parent.Controls.Add(check);
        }

        /// <summary>One row of a table panel: the label in the first column, the editor filling the second.</summary>
        private static void AddRow(TablePanel panel, int row, LabelControl label, string text, Control editor, BindingSource source, string displayMember, string valueMember)
        {
            if (panel.Columns.Count == 0)
            {
                panel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.AutoSize, 180F));
                panel.Columns.Add(new TablePanelColumn(TablePanelEntityStyle.Relative, 100F));
            }
            panel.Rows.Add(new TablePanelRow(TablePanelEntityStyle.Absolute, 26F));
            if (label != null)
            {
                label.Text = text;
                label.Anchor = AnchorStyles.Left | AnchorStyles.Top;
                label.Margin = new Padding(3, 6, 3, 0);
                panel.Controls.Add(label);
                panel.SetColumn(label, 0);
                panel.SetRow(label, row);
            }
            editor.Dock = DockStyle.Fill;
            panel.Controls.Add(editor);
            panel.SetColumn(editor, label == null ? 0 : 1);
            panel.SetRow(editor, row);
            if (editor is LookUpEdit lookup) SetLookup(lookup, source, displayMember, valueMember);
        }

        private static void SetLookup(LookUpEdit lookup, BindingSource source, string displayMember, string valueMember)
        {
            lookup.Properties.DataSource = source;
            lookup.Properties.DisplayMember = displayMember;
            lookup.Properties.ValueMember = valueMember;
            lookup.Properties.NullText = string.Empty;
        }
    }
}
