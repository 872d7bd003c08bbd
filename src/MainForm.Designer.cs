namespace RT_QbDesktopLink
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.stackPanel1 = new DevExpress.Utils.Layout.StackPanel();
            this.btnConfig = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
            this.btnEditMappings = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
            this.btnSyncHistory = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
            this.btnErrorLog = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
            this.btnViewArRecords = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
            this.btnViewReceiving = new RT_CoreUi.Controls.SimpleButton_Primary(this.components);
            this.groupControl1 = new DevExpress.XtraEditors.GroupControl();
            this.chkRunQbSync = new DevExpress.XtraEditors.CheckEdit();
            this.chkArDue30Days = new DevExpress.XtraEditors.CheckEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.spinInterval = new DevExpress.XtraEditors.SpinEdit();
            this.chkEnabledHours = new DevExpress.XtraEditors.CheckEdit();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.lookupEnabledStart = new DevExpress.XtraEditors.LookUpEdit();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.lookupEnabledEnd = new DevExpress.XtraEditors.LookUpEdit();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.lblLastSync = new DevExpress.XtraEditors.LabelControl();
            this.lblLoading = new DevExpress.XtraEditors.LabelControl();
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.timerSync = new System.Windows.Forms.Timer(this.components);
            this.bgwQbSync = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.stackPanel1)).BeginInit();
            this.stackPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).BeginInit();
            this.groupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkRunQbSync.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkArDue30Days.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinInterval.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabledHours.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookupEnabledStart.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookupEnabledEnd.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // stackPanel1
            // 
            this.stackPanel1.Controls.Add(this.btnConfig);
            this.stackPanel1.Controls.Add(this.btnEditMappings);
            this.stackPanel1.Controls.Add(this.btnSyncHistory);
            this.stackPanel1.Controls.Add(this.btnErrorLog);
            this.stackPanel1.Controls.Add(this.btnViewArRecords);
            this.stackPanel1.Controls.Add(this.btnViewReceiving);
            this.stackPanel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.stackPanel1.LayoutDirection = DevExpress.Utils.Layout.StackPanelLayoutDirection.TopDown;
            this.stackPanel1.Location = new System.Drawing.Point(363, 0);
            this.stackPanel1.Name = "stackPanel1";
            this.stackPanel1.Size = new System.Drawing.Size(175, 272);
            this.stackPanel1.TabIndex = 1;
            // 
            // btnConfig
            // 
            this.btnConfig.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            this.btnConfig.Appearance.Options.UseBackColor = true;
            this.btnConfig.Location = new System.Drawing.Point(6, 4);
            this.btnConfig.Name = "btnConfig";
            this.btnConfig.Size = new System.Drawing.Size(163, 35);
            this.btnConfig.TabIndex = 0;
            this.btnConfig.Text = "Config";
            this.btnConfig.Click += new System.EventHandler(this.btnConfig_Click);
            // 
            // btnEditMappings
            // 
            this.btnEditMappings.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            this.btnEditMappings.Appearance.Options.UseBackColor = true;
            this.btnEditMappings.Location = new System.Drawing.Point(6, 47);
            this.btnEditMappings.Name = "btnEditMappings";
            this.btnEditMappings.Size = new System.Drawing.Size(163, 35);
            this.btnEditMappings.TabIndex = 1;
            this.btnEditMappings.Text = "Edit Mappings";
            this.btnEditMappings.Click += new System.EventHandler(this.btnEditMappings_Click);
            // 
            // btnSyncHistory
            // 
            this.btnSyncHistory.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            this.btnSyncHistory.Appearance.Options.UseBackColor = true;
            this.btnSyncHistory.Location = new System.Drawing.Point(6, 90);
            this.btnSyncHistory.Name = "btnSyncHistory";
            this.btnSyncHistory.Size = new System.Drawing.Size(163, 35);
            this.btnSyncHistory.TabIndex = 2;
            this.btnSyncHistory.Text = "Sync History";
            this.btnSyncHistory.Click += new System.EventHandler(this.btnSyncHistory_Click);
            // 
            // btnErrorLog
            // 
            this.btnErrorLog.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            this.btnErrorLog.Appearance.Options.UseBackColor = true;
            this.btnErrorLog.Location = new System.Drawing.Point(6, 133);
            this.btnErrorLog.Name = "btnErrorLog";
            this.btnErrorLog.Size = new System.Drawing.Size(163, 35);
            this.btnErrorLog.TabIndex = 3;
            this.btnErrorLog.Text = "Error Log";
            this.btnErrorLog.Click += new System.EventHandler(this.btnErrorLog_Click);
            // 
            // btnViewArRecords
            // 
            this.btnViewArRecords.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            this.btnViewArRecords.Appearance.Options.UseBackColor = true;
            this.btnViewArRecords.Location = new System.Drawing.Point(6, 176);
            this.btnViewArRecords.Name = "btnViewArRecords";
            this.btnViewArRecords.Size = new System.Drawing.Size(163, 35);
            this.btnViewArRecords.TabIndex = 4;
            this.btnViewArRecords.Text = "View AR Records";
            this.btnViewArRecords.Click += new System.EventHandler(this.btnViewArRecords_Click);
            // 
            // btnViewReceiving
            // 
            this.btnViewReceiving.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            this.btnViewReceiving.Appearance.Options.UseBackColor = true;
            this.btnViewReceiving.Location = new System.Drawing.Point(6, 219);
            this.btnViewReceiving.Name = "btnViewReceiving";
            this.btnViewReceiving.Size = new System.Drawing.Size(163, 35);
            this.btnViewReceiving.TabIndex = 5;
            this.btnViewReceiving.Text = "View Receiving";
            this.btnViewReceiving.Click += new System.EventHandler(this.btnViewReceiving_Click);
            // 
            // groupControl1
            // 
            this.groupControl1.Controls.Add(this.chkRunQbSync);
            this.groupControl1.Controls.Add(this.chkArDue30Days);
            this.groupControl1.Controls.Add(this.labelControl1);
            this.groupControl1.Controls.Add(this.spinInterval);
            this.groupControl1.Controls.Add(this.chkEnabledHours);
            this.groupControl1.Controls.Add(this.labelControl2);
            this.groupControl1.Controls.Add(this.lookupEnabledStart);
            this.groupControl1.Controls.Add(this.labelControl3);
            this.groupControl1.Controls.Add(this.lookupEnabledEnd);
            this.groupControl1.Location = new System.Drawing.Point(12, 12);
            this.groupControl1.Name = "groupControl1";
            this.groupControl1.Size = new System.Drawing.Size(338, 186);
            this.groupControl1.TabIndex = 0;
            this.groupControl1.Text = "QuickBooks Sync";
            // 
            // chkRunQbSync
            // 
            this.chkRunQbSync.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::RT_QbDesktopLink.Properties.Settings.Default, "RunQbSync", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.chkRunQbSync.Location = new System.Drawing.Point(14, 32);
            this.chkRunQbSync.Name = "chkRunQbSync";
            this.chkRunQbSync.Properties.Caption = "Run QB Sync";
            this.chkRunQbSync.Size = new System.Drawing.Size(150, 20);
            this.chkRunQbSync.TabIndex = 0;
            this.chkRunQbSync.CheckedChanged += new System.EventHandler(this.chkRunQbSync_CheckedChanged);
            // 
            // chkArDue30Days
            // 
            this.chkArDue30Days.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::RT_QbDesktopLink.Properties.Settings.Default, "ArDue30Days", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.chkArDue30Days.Location = new System.Drawing.Point(14, 60);
            this.chkArDue30Days.Name = "chkArDue30Days";
            this.chkArDue30Days.Properties.Caption = "AR Due 30 Days";
            this.chkArDue30Days.Size = new System.Drawing.Size(150, 20);
            this.chkArDue30Days.TabIndex = 1;
            this.chkArDue30Days.CheckedChanged += new System.EventHandler(this.chkArDue30Days_CheckedChanged);
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(16, 93);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(150, 13);
            this.labelControl1.TabIndex = 2;
            this.labelControl1.Text = "Sync Interval (Minutes)";
            // 
            // spinInterval
            // 
            this.spinInterval.Location = new System.Drawing.Point(180, 89);
            this.spinInterval.Name = "spinInterval";
            this.spinInterval.Properties.IsFloatValue = false;
            this.spinInterval.Properties.MaxValue = new decimal(new int[] {
            1440,
            0,
            0,
            0});
            this.spinInterval.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spinInterval.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.spinInterval.Size = new System.Drawing.Size(80, 20);
            this.spinInterval.TabIndex = 3;
            this.spinInterval.ValueChanged += new System.EventHandler(this.spinInterval_ValueChanged);
            // 
            // chkEnabledHours
            // 
            this.chkEnabledHours.Location = new System.Drawing.Point(14, 121);
            this.chkEnabledHours.Name = "chkEnabledHours";
            this.chkEnabledHours.Properties.Caption = "Enabled Hours";
            this.chkEnabledHours.Size = new System.Drawing.Size(150, 20);
            this.chkEnabledHours.TabIndex = 4;
            this.chkEnabledHours.CheckedChanged += new System.EventHandler(this.chkEnabledHours_CheckedChanged);
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(16, 153);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(30, 13);
            this.labelControl2.TabIndex = 5;
            this.labelControl2.Text = "Start";
            // 
            // lookupEnabledStart
            // 
            this.lookupEnabledStart.Location = new System.Drawing.Point(52, 149);
            this.lookupEnabledStart.Name = "lookupEnabledStart";
            this.lookupEnabledStart.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lookupEnabledStart.Properties.DataSource = HoursOfDay();
            this.lookupEnabledStart.Properties.DisplayMember = "Value";
            this.lookupEnabledStart.Properties.NullText = "[Hour]";
            this.lookupEnabledStart.Properties.ValueMember = "Key";
            this.lookupEnabledStart.EditValue = ((long)(0));
            this.lookupEnabledStart.Size = new System.Drawing.Size(100, 20);
            this.lookupEnabledStart.TabIndex = 6;
            this.lookupEnabledStart.EditValueChanged += new System.EventHandler(this.lookupEnabledStart_EditValueChanged);
            // 
            // labelControl3
            // 
            this.labelControl3.Location = new System.Drawing.Point(174, 153);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(30, 13);
            this.labelControl3.TabIndex = 7;
            this.labelControl3.Text = "End";
            // 
            // lookupEnabledEnd
            // 
            this.lookupEnabledEnd.Location = new System.Drawing.Point(210, 149);
            this.lookupEnabledEnd.Name = "lookupEnabledEnd";
            this.lookupEnabledEnd.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lookupEnabledEnd.Properties.DataSource = HoursOfDay();
            this.lookupEnabledEnd.Properties.DisplayMember = "Value";
            this.lookupEnabledEnd.Properties.NullText = "[Hour]";
            this.lookupEnabledEnd.Properties.ValueMember = "Key";
            this.lookupEnabledEnd.EditValue = ((long)(0));
            this.lookupEnabledEnd.Size = new System.Drawing.Size(100, 20);
            this.lookupEnabledEnd.TabIndex = 8;
            this.lookupEnabledEnd.EditValueChanged += new System.EventHandler(this.lookupEnabledEnd_EditValueChanged);
            // 
            // labelControl4
            // 
            this.labelControl4.Location = new System.Drawing.Point(14, 214);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(60, 13);
            this.labelControl4.TabIndex = 2;
            this.labelControl4.Text = "Last Sync:";
            // 
            // lblLastSync
            // 
            this.lblLastSync.Location = new System.Drawing.Point(80, 214);
            this.lblLastSync.Name = "lblLastSync";
            this.lblLastSync.Size = new System.Drawing.Size(270, 13);
            this.lblLastSync.TabIndex = 3;
            this.lblLastSync.Text = "Never";
            // 
            // lblLoading
            // 
            this.lblLoading.Location = new System.Drawing.Point(14, 240);
            this.lblLoading.Name = "lblLoading";
            this.lblLoading.Size = new System.Drawing.Size(200, 13);
            this.lblLoading.TabIndex = 4;
            this.lblLoading.Text = "Loading, please wait...";
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "QB Desktop Link";
            this.notifyIcon1.BalloonTipShown += new System.EventHandler(this.NotifyIcon1_BalloonTipShown);
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // timerSync
            // 
            this.timerSync.Interval = 300000;
            this.timerSync.Tick += new System.EventHandler(this.timerSync_Tick);
            // 
            // bgwQbSync
            // 
            this.bgwQbSync.WorkerReportsProgress = true;
            this.bgwQbSync.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwQbSync_DoWork);
            this.bgwQbSync.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwQbSync_ProgressChanged);
            this.bgwQbSync.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwQbSync_RunWorkerCompleted);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(538, 272);
            this.Controls.Add(this.lblLoading);
            this.Controls.Add(this.lblLastSync);
            this.Controls.Add(this.labelControl4);
            this.Controls.Add(this.groupControl1);
            this.Controls.Add(this.stackPanel1);
            this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("MainForm.IconOptions.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "QB Desktop Link";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.stackPanel1)).EndInit();
            this.stackPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.groupControl1)).EndInit();
            this.groupControl1.ResumeLayout(false);
            this.groupControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.chkRunQbSync.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkArDue30Days.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinInterval.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkEnabledHours.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookupEnabledStart.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lookupEnabledEnd.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private DevExpress.Utils.Layout.StackPanel stackPanel1;
        private RT_CoreUi.Controls.SimpleButton_Primary btnConfig;
        private RT_CoreUi.Controls.SimpleButton_Primary btnEditMappings;
        private RT_CoreUi.Controls.SimpleButton_Primary btnSyncHistory;
        private RT_CoreUi.Controls.SimpleButton_Primary btnErrorLog;
        private RT_CoreUi.Controls.SimpleButton_Primary btnViewArRecords;
        private RT_CoreUi.Controls.SimpleButton_Primary btnViewReceiving;
        private DevExpress.XtraEditors.GroupControl groupControl1;
        private DevExpress.XtraEditors.CheckEdit chkRunQbSync;
        private DevExpress.XtraEditors.CheckEdit chkArDue30Days;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.SpinEdit spinInterval;
        private DevExpress.XtraEditors.CheckEdit chkEnabledHours;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.LookUpEdit lookupEnabledStart;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.LookUpEdit lookupEnabledEnd;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraEditors.LabelControl lblLastSync;
        private DevExpress.XtraEditors.LabelControl lblLoading;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.Timer timerSync;
    }
}
