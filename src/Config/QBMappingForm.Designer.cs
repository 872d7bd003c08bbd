namespace RT_QbDesktopLink.Config
{
    partial class QBMappingForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QBMappingForm));
            this.stackPanel1 = new DevExpress.Utils.Layout.StackPanel();
            this.btnSave = new RT_CoreUi.Controls.SimpleButton_Success(this.components);
            this.btnGetAccounts = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
            this.btnGetItems = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
            this.btnGetTaxCodes = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
            this.btnClose = new RT_CoreUi.Controls.SimpleButton_Danger(this.components);
            this.propertyDescriptionControl1 = new DevExpress.XtraVerticalGrid.PropertyDescriptionControl();
            this.propQbMappingConfig = new DevExpress.XtraVerticalGrid.PropertyGridControl();
            this.repoAccounts = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.bsAccounts = new System.Windows.Forms.BindingSource(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.stackPanel1)).BeginInit();
            this.stackPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.propQbMappingConfig)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repoAccounts)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsAccounts)).BeginInit();
            this.SuspendLayout();
            // 
            // stackPanel1
            // 
            this.stackPanel1.Controls.Add(this.btnSave);
            this.stackPanel1.Controls.Add(this.btnGetAccounts);
            this.stackPanel1.Controls.Add(this.btnGetItems);
            this.stackPanel1.Controls.Add(this.btnGetTaxCodes);
            this.stackPanel1.Controls.Add(this.btnClose);
            this.stackPanel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.stackPanel1.LayoutDirection = DevExpress.Utils.Layout.StackPanelLayoutDirection.TopDown;
            this.stackPanel1.Location = new System.Drawing.Point(547, 0);
            this.stackPanel1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.stackPanel1.Name = "stackPanel1";
            this.stackPanel1.Size = new System.Drawing.Size(175, 898);
            this.stackPanel1.TabIndex = 1;
            // 
            // btnSave
            // 
            this.btnSave.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Success;
            this.btnSave.Appearance.Options.UseBackColor = true;
            this.btnSave.Location = new System.Drawing.Point(6, 4);
            this.btnSave.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(163, 35);
            this.btnSave.TabIndex = 1;
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnGetAccounts
            // 
            this.btnGetAccounts.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            this.btnGetAccounts.Appearance.Options.UseBackColor = true;
            this.btnGetAccounts.Location = new System.Drawing.Point(6, 47);
            this.btnGetAccounts.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnGetAccounts.Name = "btnGetAccounts";
            this.btnGetAccounts.Size = new System.Drawing.Size(163, 35);
            this.btnGetAccounts.TabIndex = 2;
            this.btnGetAccounts.Text = "Get Accounts";
            this.btnGetAccounts.Click += new System.EventHandler(this.btnGetAccounts_Click);
            // 
            // btnGetItems
            // 
            this.btnGetItems.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            this.btnGetItems.Appearance.Options.UseBackColor = true;
            this.btnGetItems.Location = new System.Drawing.Point(6, 90);
            this.btnGetItems.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnGetItems.Name = "btnGetItems";
            this.btnGetItems.Size = new System.Drawing.Size(163, 35);
            this.btnGetItems.TabIndex = 3;
            this.btnGetItems.Text = "Get Items";
            this.btnGetItems.Click += new System.EventHandler(this.btnGetItems_Click);
            // 
            // btnGetTaxCodes
            // 
            this.btnGetTaxCodes.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            this.btnGetTaxCodes.Appearance.Options.UseBackColor = true;
            this.btnGetTaxCodes.Location = new System.Drawing.Point(6, 133);
            this.btnGetTaxCodes.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnGetTaxCodes.Name = "btnGetTaxCodes";
            this.btnGetTaxCodes.Size = new System.Drawing.Size(163, 35);
            this.btnGetTaxCodes.TabIndex = 4;
            this.btnGetTaxCodes.Text = "Get Tax Codes";
            this.btnGetTaxCodes.Click += new System.EventHandler(this.btnGetTaxCodes_Click);
            // 
            // btnClose
            // 
            this.btnClose.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Danger;
            this.btnClose.Appearance.Options.UseBackColor = true;
            this.btnClose.Location = new System.Drawing.Point(6, 176);
            this.btnClose.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(163, 35);
            this.btnClose.TabIndex = 0;
            this.btnClose.Text = "Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // propertyDescriptionControl1
            // 
            this.propertyDescriptionControl1.DefaultCaption = "No Property Selected";
            this.propertyDescriptionControl1.DefaultDescription = resources.GetString("propertyDescriptionControl1.DefaultDescription");
            this.propertyDescriptionControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.propertyDescriptionControl1.Location = new System.Drawing.Point(0, 761);
            this.propertyDescriptionControl1.Name = "propertyDescriptionControl1";
            this.propertyDescriptionControl1.PropertyGrid = this.propQbMappingConfig;
            this.propertyDescriptionControl1.Size = new System.Drawing.Size(547, 137);
            this.propertyDescriptionControl1.TabIndex = 2;
            // 
            // propQbMappingConfig
            // 
            this.propQbMappingConfig.Cursor = System.Windows.Forms.Cursors.Default;
            this.propQbMappingConfig.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propQbMappingConfig.Location = new System.Drawing.Point(0, 0);
            this.propQbMappingConfig.Name = "propQbMappingConfig";
            this.propQbMappingConfig.OptionsBehavior.PropertySort = DevExpress.XtraVerticalGrid.PropertySort.NoSort;
            this.propQbMappingConfig.OptionsView.AllowReadOnlyRowAppearance = DevExpress.Utils.DefaultBoolean.True;
            this.propQbMappingConfig.OptionsView.MinRowAutoHeight = 13;
            this.propQbMappingConfig.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repoAccounts});
            this.propQbMappingConfig.Size = new System.Drawing.Size(547, 761);
            this.propQbMappingConfig.TabIndex = 3;
            this.propQbMappingConfig.CellValueChanged += new DevExpress.XtraVerticalGrid.Events.CellValueChangedEventHandler(this.propQbMappingConfig_CellValueChanged);
            // 
            // repoAccounts
            // 
            this.repoAccounts.AutoHeight = false;
            this.repoAccounts.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete)});
            this.repoAccounts.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name", 44, DevExpress.Utils.FormatType.None, "", true, DevExpress.Utils.HorzAlignment.Near, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("AccountType", "Account Type", 87, DevExpress.Utils.FormatType.None, "", true, DevExpress.Utils.HorzAlignment.Near, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("AccountSubType", "Account Sub Type", 113, DevExpress.Utils.FormatType.None, "", true, DevExpress.Utils.HorzAlignment.Near, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default)});
            this.repoAccounts.DataSource = this.bsAccounts;
            this.repoAccounts.DisplayMember = "Name";
            this.repoAccounts.Name = "repoAccounts";
            this.repoAccounts.NullText = "[Not Set]";
            this.repoAccounts.PopupFormMinSize = new System.Drawing.Size(200, 0);
            this.repoAccounts.PopupWidth = 500;
            this.repoAccounts.PopupWidthMode = DevExpress.XtraEditors.PopupWidthMode.UseEditorWidth;
            this.repoAccounts.ValueMember = "Id";
            this.repoAccounts.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.repoAccounts_ButtonClick);
            // 
            // bsAccounts
            // 
            this.bsAccounts.DataSource = typeof(MapAccountItem);
            // 
            // QBMappingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(722, 898);
            this.Controls.Add(this.propQbMappingConfig);
            this.Controls.Add(this.propertyDescriptionControl1);
            this.Controls.Add(this.stackPanel1);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("QBMappingForm.IconOptions.Icon")));
            this.Name = "QBMappingForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "QB Desktop Mappings";
            ((System.ComponentModel.ISupportInitialize)(this.stackPanel1)).EndInit();
            this.stackPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.propQbMappingConfig)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repoAccounts)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bsAccounts)).EndInit();
            this.ResumeLayout(false);

        }

        private DevExpress.Utils.Layout.StackPanel stackPanel1;
        private RT_CoreUi.Controls.SimpleButton_Success btnSave;
        private RT_CoreUi.Controls.SimpleButton_Danger btnClose;
        private DevExpress.XtraVerticalGrid.PropertyDescriptionControl propertyDescriptionControl1;
        private DevExpress.XtraVerticalGrid.PropertyGridControl propQbMappingConfig;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit repoAccounts;
        private System.Windows.Forms.BindingSource bsAccounts;
        private RT_CoreUi.Controls.SimpleButton_Primary btnGetAccounts;
        private RT_CoreUi.Controls.SimpleButton_Primary btnGetItems;
        private RT_CoreUi.Controls.SimpleButton_Primary btnGetTaxCodes;
    }
}
