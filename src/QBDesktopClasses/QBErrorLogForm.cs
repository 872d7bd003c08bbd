/*
 * Shows a read-only grid of sync error log records for the current company over a date range. The
 * constructor sets a default range and loads at once, and the refresh button reloads with whatever
 * range is picked. Each load opens an error log service and searches by company code and range. It
 * wraps each returned entity in a view model, adds it to a list the form keeps, and redraws the
 * grid bound to that list. Failures are logged, not shown.
 */
using EntityServices.DTO;
using EntityServices.Services;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using RT_QbDesktopLink.Properties;
using RT2_5.Models;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RT_QbDesktopLink.QBDesktopClasses
{
    /// <summary>
    /// Lists the error log records of the chosen date range: what failed to reach the bookkeeping
    /// company file, and why.
    /// </summary>
    public class QBErrorLogForm : DevExpress.XtraEditors.XtraForm
    {
        private DevExpress.Utils.Layout.StackPanel stackPanel1;
        private DevExpress.XtraEditors.GroupControl groupControl1;
        private DevExpress.XtraEditors.DateEdit dateEnd;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.DateEdit dateStart;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private RT_CoreUi.Controls.SimpleButton_Primary btnRefreshErrorLog;
        private RT_CoreUi.Controls.SimpleButton_Danger btnClose;
        private System.Windows.Forms.BindingSource bsErrorLog;
        private DevExpress.XtraGrid.GridControl gcErrorLog;
        private DevExpress.XtraGrid.Views.Grid.GridView gvErrorLog;
        private DevExpress.XtraGrid.Columns.GridColumn colDate;
        private DevExpress.XtraGrid.Columns.GridColumn colOperation;
        private DevExpress.XtraGrid.Columns.GridColumn colPkId;
        private DevExpress.XtraGrid.Columns.GridColumn colStoreName;
        private DevExpress.XtraGrid.Columns.GridColumn colCustomerName;
        private DevExpress.XtraGrid.Columns.GridColumn colVendorName;
        private DevExpress.XtraGrid.Columns.GridColumn colDocNumber;
        private DevExpress.XtraGrid.Columns.GridColumn colError;

        /// <summary>
        /// Kept for the form's life: each load clears and refills this same list, and the binding
        /// source is pointed at it after the search.
        /// </summary>
        private List<QB_ErrorLogViewModel> _errorLog = new List<QB_ErrorLogViewModel>();

        private System.ComponentModel.IContainer components = null;

        public QBErrorLogForm()
        {
            InitializeComponent();

            // The default range starts at midnight two days back and runs to now, as in the sync
            // history list.
            this.dateStart.DateTime = DateTime.Today.AddDays(-2);
            this.dateEnd.DateTime = DateTime.Now;

            // Loading here fills the grid before the form is first shown.
            LoadErrorLog();
        }

        private void LoadErrorLog()
        {
            try
            {
                this._errorLog.Clear();

                using (QB_ErrorLogService service = new QB_ErrorLogService())
                {
                    GlobalPM.Instance.CheckIsConnected();

                    QB_ErrorLogSearchDTO searchDTO = new QB_ErrorLogSearchDTO(GlobalPM.Instance.CompanyCode);
                    // The start is used as picked, so the default start is midnight two days back
                    // with no widening.
                    searchDTO.Date_Start = this.dateStart.DateTime;
                    // The end is widened to the last millisecond of the picked day; with no end
                    // date picked, the range runs through today.
                    searchDTO.Date_End = (this.dateEnd.EditValue == null ? DateTime.Today : this.dateEnd.DateTime.Date).AddDays(1).AddMilliseconds(-1);

                    // The search runs on the shared persistence manager with its query strategy
                    // and the configured logging level; only the entities it returns reach the
                    // grid.
                    EntityList<QB_ErrorLog> entityList = service.SearchBy(GlobalPM.Instance.PersistenceManager, searchDTO, LoggingService.Instance, GlobalPM.Instance.GetQueryStrategy(), Settings.Default.LoggingLevel);

                    foreach (QB_ErrorLog entity in entityList)
                    {
                        this._errorLog.Add(new QB_ErrorLogViewModel(entity));
                    }
                }

                this.bsErrorLog.DataSource = this._errorLog;
                // A plain List raises no change events, so without this redraw the grid would not
                // show the refilled rows.
                this.gvErrorLog.RefreshData();
            }
            catch (Exception ex)
            {
                // The exception is only logged: no message is shown and the grid is not redrawn,
                // though the list may already have been cleared.
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        private void btnRefreshErrorLog_Click(object sender, EventArgs e)
        {
            LoadErrorLog();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes the form when it was opened as a dialog.
            DialogResult = DialogResult.Cancel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout: the grid fills the left, and a 150-pixel panel docked right stacks the date
        /// range and the buttons; every column is read-only and rows sort by date ascending, with
        /// dates in the short "g" format.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            stackPanel1 = new DevExpress.Utils.Layout.StackPanel();
            groupControl1 = new DevExpress.XtraEditors.GroupControl();
            dateEnd = new DevExpress.XtraEditors.DateEdit();
            labelControl2 = new DevExpress.XtraEditors.LabelControl();
            dateStart = new DevExpress.XtraEditors.DateEdit();
            labelControl1 = new DevExpress.XtraEditors.LabelControl();
            btnRefreshErrorLog = new RT_CoreUi.Controls.SimpleButton_Primary(components);
            btnClose = new RT_CoreUi.Controls.SimpleButton_Danger(components);
            bsErrorLog = new System.Windows.Forms.BindingSource(components);
            gcErrorLog = new DevExpress.XtraGrid.GridControl();
            gvErrorLog = new DevExpress.XtraGrid.Views.Grid.GridView();
            colDate = new DevExpress.XtraGrid.Columns.GridColumn();
            colOperation = new DevExpress.XtraGrid.Columns.GridColumn();
            colPkId = new DevExpress.XtraGrid.Columns.GridColumn();
            colStoreName = new DevExpress.XtraGrid.Columns.GridColumn();
            colCustomerName = new DevExpress.XtraGrid.Columns.GridColumn();
            colVendorName = new DevExpress.XtraGrid.Columns.GridColumn();
            colDocNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            colError = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)stackPanel1).BeginInit();
            stackPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)groupControl1).BeginInit();
            groupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dateEnd.Properties.CalendarTimeProperties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dateEnd.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dateStart.Properties.CalendarTimeProperties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dateStart.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)bsErrorLog).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gcErrorLog).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gvErrorLog).BeginInit();
            SuspendLayout();
            // 
            // stackPanel1
            // 
            stackPanel1.Controls.Add(groupControl1);
            stackPanel1.Controls.Add(btnRefreshErrorLog);
            stackPanel1.Controls.Add(btnClose);
            stackPanel1.Dock = System.Windows.Forms.DockStyle.Right;
            stackPanel1.LayoutDirection = DevExpress.Utils.Layout.StackPanelLayoutDirection.TopDown;
            stackPanel1.Location = new System.Drawing.Point(840, 0);
            stackPanel1.Name = "stackPanel1";
            stackPanel1.Size = new System.Drawing.Size(150, 530);
            stackPanel1.TabIndex = 1;
            // 
            // groupControl1
            // 
            groupControl1.Controls.Add(dateEnd);
            groupControl1.Controls.Add(labelControl2);
            groupControl1.Controls.Add(dateStart);
            groupControl1.Controls.Add(labelControl1);
            groupControl1.Location = new System.Drawing.Point(5, 3);
            groupControl1.Name = "groupControl1";
            groupControl1.Size = new System.Drawing.Size(140, 121);
            groupControl1.TabIndex = 0;
            groupControl1.Text = "Date Range";
            // 
            // dateEnd
            // 
            dateEnd.EditValue = null;
            dateEnd.Location = new System.Drawing.Point(5, 90);
            dateEnd.Name = "dateEnd";
            dateEnd.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            dateEnd.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            dateEnd.Size = new System.Drawing.Size(100, 20);
            dateEnd.TabIndex = 4;
            // 
            // labelControl2
            // 
            labelControl2.Location = new System.Drawing.Point(5, 71);
            labelControl2.Name = "labelControl2";
            labelControl2.Size = new System.Drawing.Size(44, 13);
            labelControl2.TabIndex = 3;
            labelControl2.Text = "End Date";
            // 
            // dateStart
            // 
            dateStart.EditValue = null;
            dateStart.Location = new System.Drawing.Point(5, 45);
            dateStart.Name = "dateStart";
            dateStart.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            dateStart.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            dateStart.Size = new System.Drawing.Size(100, 20);
            dateStart.TabIndex = 2;
            // 
            // labelControl1
            // 
            labelControl1.Location = new System.Drawing.Point(5, 26);
            labelControl1.Name = "labelControl1";
            labelControl1.Size = new System.Drawing.Size(50, 13);
            labelControl1.TabIndex = 1;
            labelControl1.Text = "Start Date";
            // 
            // btnRefreshErrorLog
            // 
            btnRefreshErrorLog.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            btnRefreshErrorLog.Appearance.Options.UseBackColor = true;
            btnRefreshErrorLog.Location = new System.Drawing.Point(5, 130);
            btnRefreshErrorLog.Name = "btnRefreshErrorLog";
            btnRefreshErrorLog.Size = new System.Drawing.Size(140, 23);
            btnRefreshErrorLog.TabIndex = 1;
            btnRefreshErrorLog.Text = "Refresh Data";
            btnRefreshErrorLog.Click += new System.EventHandler(btnRefreshErrorLog_Click);
            // 
            // btnClose
            // 
            btnClose.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Danger;
            btnClose.Appearance.Options.UseBackColor = true;
            btnClose.Location = new System.Drawing.Point(5, 159);
            btnClose.Name = "btnClose";
            btnClose.Size = new System.Drawing.Size(140, 23);
            btnClose.TabIndex = 2;
            btnClose.Text = "Close";
            btnClose.Click += new System.EventHandler(btnClose_Click);
            // 
            // bsErrorLog
            // 
            bsErrorLog.DataSource = typeof(QB_ErrorLogViewModel);
            // 
            // gcErrorLog
            // 
            gcErrorLog.DataSource = bsErrorLog;
            gcErrorLog.Dock = System.Windows.Forms.DockStyle.Fill;
            gcErrorLog.Location = new System.Drawing.Point(0, 0);
            gcErrorLog.MainView = gvErrorLog;
            gcErrorLog.Name = "gcErrorLog";
            gcErrorLog.Size = new System.Drawing.Size(840, 530);
            gcErrorLog.TabIndex = 0;
            gcErrorLog.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
                gvErrorLog});
            // 
            // gvErrorLog
            // 
            gvErrorLog.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                colDate,
                colOperation,
                colPkId,
                colStoreName,
                colCustomerName,
                colVendorName,
                colDocNumber,
                colError});
            gvErrorLog.GridControl = gcErrorLog;
            gvErrorLog.Name = "gvErrorLog";
            gvErrorLog.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
                new DevExpress.XtraGrid.Columns.GridColumnSortInfo(colDate, DevExpress.Data.ColumnSortOrder.Ascending)});
            // 
            // colDate
            // 
            colDate.DisplayFormat.FormatString = "g";
            colDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            colDate.FieldName = "Date";
            colDate.Name = "colDate";
            colDate.OptionsColumn.AllowEdit = false;
            colDate.Visible = true;
            colDate.VisibleIndex = 0;
            // 
            // colOperation
            // 
            colOperation.FieldName = "Operation";
            colOperation.Name = "colOperation";
            colOperation.OptionsColumn.AllowEdit = false;
            colOperation.Visible = true;
            colOperation.VisibleIndex = 1;
            // 
            // colPkId
            // 
            colPkId.FieldName = "PkId";
            colPkId.Name = "colPkId";
            colPkId.OptionsColumn.AllowEdit = false;
            colPkId.Visible = true;
            colPkId.VisibleIndex = 2;
            // 
            // colStoreName
            // 
            colStoreName.FieldName = "StoreName";
            colStoreName.Name = "colStoreName";
            colStoreName.OptionsColumn.AllowEdit = false;
            colStoreName.Visible = true;
            colStoreName.VisibleIndex = 3;
            // 
            // colCustomerName
            // 
            colCustomerName.FieldName = "CustomerName";
            colCustomerName.Name = "colCustomerName";
            colCustomerName.OptionsColumn.AllowEdit = false;
            colCustomerName.Visible = true;
            colCustomerName.VisibleIndex = 4;
            // 
            // colVendorName
            // 
            colVendorName.FieldName = "VendorName";
            colVendorName.Name = "colVendorName";
            colVendorName.OptionsColumn.AllowEdit = false;
            colVendorName.Visible = true;
            colVendorName.VisibleIndex = 5;
            // 
            // colDocNumber
            // 
            colDocNumber.FieldName = "DocNumber";
            colDocNumber.Name = "colDocNumber";
            colDocNumber.OptionsColumn.AllowEdit = false;
            colDocNumber.Visible = true;
            colDocNumber.VisibleIndex = 6;
            // 
            // colError
            // 
            colError.FieldName = "Error";
            colError.Name = "colError";
            colError.OptionsColumn.AllowEdit = false;
            colError.Visible = true;
            colError.VisibleIndex = 7;
            // 
            // QBErrorLogForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(990, 530);
            Controls.Add(gcErrorLog);
            Controls.Add(stackPanel1);
            Name = "QBErrorLogForm";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "QbErrorLog";
            ((System.ComponentModel.ISupportInitialize)stackPanel1).EndInit();
            stackPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)groupControl1).EndInit();
            groupControl1.ResumeLayout(false);
            groupControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dateEnd.Properties.CalendarTimeProperties).EndInit();
            ((System.ComponentModel.ISupportInitialize)dateEnd.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)dateStart.Properties.CalendarTimeProperties).EndInit();
            ((System.ComponentModel.ISupportInitialize)dateStart.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)bsErrorLog).EndInit();
            ((System.ComponentModel.ISupportInitialize)gcErrorLog).EndInit();
            ((System.ComponentModel.ISupportInitialize)gvErrorLog).EndInit();
            ResumeLayout(false);
        }
    }
}
