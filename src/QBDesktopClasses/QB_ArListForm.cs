/*
 * Gives a manual way to push customer AR records into the bookkeeping company file. Apply Filters
 * fills _arData from three search services and binds it to the grid; nothing loads until it is
 * clicked. Push Selected syncs the focused row on the UI thread. Push Visible copies the grid's
 * visible rows into _resyncList and hands them to a background worker, which syncs each in its own
 * session and reports progress. Both pushes refresh the customer list first and route each record
 * through SyncAr. They close the connection after every attempt, whether it failed or not.
 */
using DevExpress.XtraEditors;
using EntityServices.DTO;
using EntityServices.Services;
using EntityServices.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using QBDCls;

namespace RT_QbDesktopLink.QBDesktopClasses
{
    /// <summary>
    /// Lists the customer AR records (payments, voids, invoices and credit memos) of a date range
    /// and pushes the selected one, or every visible one, to the bookkeeping company file, with
    /// the sync's messages shown. A record already synced has its history record updated to match.
    /// </summary>
    public class QB_ArListForm : XtraForm
    {
        private DevExpress.Utils.Layout.StackPanel stackPanel1;
        private DevExpress.XtraEditors.GroupControl groupControl1;
        private DevExpress.XtraEditors.DateEdit dateEnd;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.DateEdit dateStart;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private RT_CoreUi.Controls.SimpleButton_Primary btnApplyFilters;
        private RT_CoreUi.Controls.SimpleButton_Primary btnPushSelected;
        private RT_CoreUi.Controls.SimpleButton_Danger btnClose;
        private System.Windows.Forms.BindingSource bsArData;
        private DevExpress.XtraGrid.GridControl gcArData;
        private DevExpress.XtraGrid.Views.Grid.GridView gvArData;
        private DevExpress.XtraGrid.Columns.GridColumn colEndDate;
        private DevExpress.XtraGrid.Columns.GridColumn colTransactionNumber;
        private DevExpress.XtraGrid.Columns.GridColumn colTransactionType;
        private DevExpress.XtraGrid.Columns.GridColumn colCustomerFullName;
        private DevExpress.XtraGrid.Columns.GridColumn colStoreName;
        private DevExpress.XtraGrid.Columns.GridColumn colArCharges;
        private DevExpress.XtraGrid.Columns.GridColumn colArPayments;
        private DevExpress.XtraGrid.Columns.GridColumn colIsSynced;
        private RT_CoreUi.Controls.SimpleButton_Primary btnPushVisible;
        private System.ComponentModel.BackgroundWorker bgwManualSync;
        private DevExpress.XtraWaitForm.ProgressPanel progressPanel1;
        /// <summary>
        /// Bound to the grid through bsArData; row indexes from the grid's data source map straight
        /// into this list.
        /// </summary>
        private List<viewQuickBooksCustomerArViewModel> _arData = new List<viewQuickBooksCustomerArViewModel>();
        /// <summary>
        /// Passed as the logging level to each of the three search services.
        /// </summary>
        private string _loggingLevel = "TRACE";
        /// <summary>
        /// The batch queue read by the worker thread; it is cleared and refilled only while the
        /// worker is idle, and holds its own references, so a new search clearing _arData does not
        /// change a push already running.
        /// </summary>
        private List<viewQuickBooksCustomerArViewModel> _resyncList = new List<viewQuickBooksCustomerArViewModel>();
        private System.ComponentModel.IContainer components = null;

        public QB_ArListForm()
        {
            InitializeComponent();
            // The default range is the last seven days up to today; unlike the error log, nothing
            // is searched until Apply Filters is clicked.
            dateStart.DateTime = DateTime.Today.AddDays(-7);
            dateEnd.DateTime = DateTime.Today;
        }

        /// <summary>
        /// Reads the three AR views the AR sync reads (sales, sales orders, voids) for the date
        /// range, all companies as in the sync.
        /// </summary>
        private void btnApplyFilters_Click(object sender, EventArgs e)
        {
            try
            {
                GlobalPM globalPM = GlobalPM.Instance;
                // Clearing first means each search replaces the rows rather than adding to them.
                _arData.Clear();
                DateTime? startFilterDate = dateStart.DateTime;
                // The end date is widened to the last millisecond of that day.
                DateTime? endFilterDate = dateEnd.DateTime.AddDays(1).AddMilliseconds(-1);
                var pm = globalPM.PersistenceManager;
                globalPM.CheckIsConnected();

                var arSearch = new viewQuickBooksCustomerArSearchDTO(0) { DateRangeStart = startFilterDate, DateRangeEnd = endFilterDate };
                using (viewQuickBooksCustomerArService arService = new viewQuickBooksCustomerArService())
                {
                    var data = arService.SearchBy(pm, arSearch, LoggingService.Instance, IdeaBlade.Persistence.QueryStrategy.Normal, _loggingLevel);
                    foreach (var dr in data) _arData.Add(new viewQuickBooksCustomerArViewModel(dr));
                    // Copied into view models, the rows leave the cache so the next search reads
                    // fresh ones.
                    pm.RemoveEntities(data);
                }
                // Sales order rows reuse the same search DTO and range as the sales rows.
                using (viewQuickBooksCustomerArSalesOrderService salesOrderService = new viewQuickBooksCustomerArSalesOrderService())
                {
                    var data = salesOrderService.SearchBy(pm, arSearch, LoggingService.Instance, IdeaBlade.Persistence.QueryStrategy.Normal, _loggingLevel);
                    foreach (var dr in data) _arData.Add(new viewQuickBooksCustomerArViewModel(dr));
                    pm.RemoveEntities(data);
                }
                using (viewQuickBooksCustomerArVoidsService voidsService = new viewQuickBooksCustomerArVoidsService())
                {
                    // Voids need their own search DTO type, built with the same company value and
                    // range.
                    var voidSearch = new viewQuickBooksCustomerArVoidsSearchDTO(0) { DateRangeStart = startFilterDate, DateRangeEnd = endFilterDate };
                    var data = voidsService.SearchBy(pm, voidSearch, LoggingService.Instance, IdeaBlade.Persistence.QueryStrategy.Normal, _loggingLevel);
                    foreach (var dr in data) _arData.Add(new viewQuickBooksCustomerArViewModel(dr));
                    pm.RemoveEntities(data);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }

            // This runs after the catch too, so if one view fails, the rows read before the
            // failure are still shown.
            bsArData.DataSource = _arData;
            gvArData.RefreshData();
        }

        private void btnPushSelected_Click(object sender, EventArgs e)
        {
            try
            {
                // The focused row is mapped back to its index in _arData, which stays right under
                // any grid sorting or filtering; with no focused row the index is negative and
                // nothing is pushed.
                int dataIndex = gvArData.GetFocusedDataSourceRowIndex();
                if (dataIndex > -1 && dataIndex < _arData.Count)
                {
                    viewQuickBooksCustomerArViewModel rowData = _arData[dataIndex];
                    if (rowData != null)
                    {
                        // The customer list is refreshed before the push, as in the AR sync.
                        GlobalQB.Instance.RetrieveQBCustomers(false);
                        if (GlobalQB.Instance.StartQbSession("PushSelected"))
                        {
                            SyncAr(rowData);
                        }
                        // The connection is closed whether or not the session started; the catch
                        // closes it again so a failed push does not leave it open.
                        QBDConnection.Close_QBConnection();
                    }
                }
            }
            catch (Exception ex)
            {
                QBDConnection.Close_QBConnection();
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
            // Redraws the grid from _arData so values the sync changed on the view model can
            // appear.
            gvArData.RefreshData();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Routes one record as the AR sync does: a positive payment is a payment, a negative one
        /// a void, negative charges a credit memo, a Return a credit memo, anything else an
        /// invoice. Messages are shown unless a batch push asks for none, and an already synced
        /// record is updated.
        /// </summary>
        private void SyncAr(viewQuickBooksCustomerArViewModel ar, bool showMessages = true)
        {
            // The checks run in this order, so a positive payment always wins: for example,
            // payments 50 with charges -20 is synced as a payment. With payments 0 and charges
            // -20, or any Return, it is a credit memo, and with payments 0 and charges 20 it is an
            // invoice.
            if (ar.ArPayments > 0.00M)
            {
                GlobalQB.Instance.SyncPayment(ar, showMessages, updateAlreadySynced: true);
            }
            else if (ar.ArPayments < 0.00M)
            {
                GlobalQB.Instance.SyncPayment_Void(ar, showMessages, true);
            }
            else if (ar.ArCharges < 0.00M || ar.TransactionType.Equals("Return"))
            {
                GlobalQB.Instance.SyncARCM(ar, showMessages, updateAlreadySynced: true);
            }
            else
            {
                GlobalQB.Instance.SyncARInvoice(ar, showMessages, updateAlreadySynced: true);
            }
        }

        #region "manual sync related"
        private void btnPushVisible_Click(object sender, EventArgs e)
        {
            try
            {
                // A push still running keeps its list; this click is ignored.
                if (bgwManualSync.IsBusy) return;
                _resyncList.Clear();
                // RowCount is the count after the grid's filter, so only the rows shown are queued.
                int visibleRowCount = gvArData.RowCount;
                for (int i = 0; i < visibleRowCount; i++)
                {
                    // Visible indexes run in grid display order; group rows get negative handles
                    // and are skipped, so only data rows are queued.
                    int rowHandle = gvArData.GetVisibleRowHandle(i);
                    if (rowHandle > -1)
                    {
                        int dataIndex = gvArData.GetDataSourceRowIndex(rowHandle);
                        if (dataIndex > -1 && dataIndex < _arData.Count)
                        {
                            _resyncList.Add(_arData[dataIndex]);
                        }
                    }
                }

                // With no visible rows the worker is not started and the progress panel stays
                // hidden.
                if (_resyncList.Count > 0)
                {
                    progressPanel1.Show();
                    bgwManualSync.RunWorkerAsync();
                }
            }
            catch (Exception ex)
            {
                LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
            }
        }

        /// <summary>
        /// Runs on a worker thread over a snapshot in _resyncList; each record has its own try so
        /// one failure is logged and the loop goes on with the next.
        /// </summary>
        private void bgwManualSync_DoWork(object sender, DoWorkEventArgs e)
        {
            int i = 0;
            int count = _resyncList.Count;
            // The customer list is read once for the whole batch, not per record.
            GlobalQB.Instance.RetrieveQBCustomers(false);
            foreach (viewQuickBooksCustomerArViewModel dr in _resyncList)
            {
                i++;
                // The percent is always 0; the panel shows only the text, such as "Item 3 of 10".
                bgwManualSync.ReportProgress(0, $"Item {i} of {count}");

                if (dr != null)
                {
                    try
                    {
                        // Each record opens and closes its own session, so a failed session for
                        // one record does not affect the next.
                        if (GlobalQB.Instance.StartQbSession("ManualSync"))
                        {
                            SyncAr(dr, false);
                        }
                        QBDConnection.Close_QBConnection();
                    }
                    catch (Exception ex)
                    {
                        QBDConnection.Close_QBConnection();
                        LoggingService.Instance.LogException(ex, GlobalPM.Instance.ExCoreInfo);
                    }
                }
            }
        }

        private void bgwManualSync_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises this on the UI thread, so the panel can be set here
            // directly.
            progressPanel1.Description = e.UserState?.ToString();
        }

        private void bgwManualSync_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after the loop ends; the message is shown whatever each
            // record's outcome, and per-record failures are found in the log.
            progressPanel1.Hide();
            gvArData.RefreshData();
            XtraMessageBox.Show("Sync Complete");
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout: the grid fills the left, and a panel docked right stacks the date range, the
        /// four buttons and a hidden progress panel; every column is read-only, rows sort by end
        /// date, and the worker is set to report progress.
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
            btnApplyFilters = new RT_CoreUi.Controls.SimpleButton_Primary(components);
            btnPushSelected = new RT_CoreUi.Controls.SimpleButton_Primary(components);
            btnClose = new RT_CoreUi.Controls.SimpleButton_Danger(components);
            bsArData = new System.Windows.Forms.BindingSource(components);
            gcArData = new DevExpress.XtraGrid.GridControl();
            gvArData = new DevExpress.XtraGrid.Views.Grid.GridView();
            colEndDate = new DevExpress.XtraGrid.Columns.GridColumn();
            colTransactionNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            colTransactionType = new DevExpress.XtraGrid.Columns.GridColumn();
            colCustomerFullName = new DevExpress.XtraGrid.Columns.GridColumn();
            colStoreName = new DevExpress.XtraGrid.Columns.GridColumn();
            colArCharges = new DevExpress.XtraGrid.Columns.GridColumn();
            colArPayments = new DevExpress.XtraGrid.Columns.GridColumn();
            colIsSynced = new DevExpress.XtraGrid.Columns.GridColumn();
            btnPushVisible = new RT_CoreUi.Controls.SimpleButton_Primary(components);
            bgwManualSync = new System.ComponentModel.BackgroundWorker();
            progressPanel1 = new DevExpress.XtraWaitForm.ProgressPanel();
            ((System.ComponentModel.ISupportInitialize)stackPanel1).BeginInit();
            stackPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)groupControl1).BeginInit();
            groupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dateEnd.Properties.CalendarTimeProperties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dateEnd.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dateStart.Properties.CalendarTimeProperties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)dateStart.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)bsArData).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gcArData).BeginInit();
            ((System.ComponentModel.ISupportInitialize)gvArData).BeginInit();
            SuspendLayout();
            // 
            // stackPanel1
            // 
            stackPanel1.Controls.Add(groupControl1);
            stackPanel1.Controls.Add(btnApplyFilters);
            stackPanel1.Controls.Add(btnPushSelected);
            stackPanel1.Controls.Add(btnPushVisible);
            stackPanel1.Controls.Add(btnClose);
            stackPanel1.Controls.Add(progressPanel1);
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
            // btnApplyFilters
            // 
            btnApplyFilters.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            btnApplyFilters.Appearance.Options.UseBackColor = true;
            btnApplyFilters.Location = new System.Drawing.Point(5, 130);
            btnApplyFilters.Name = "btnApplyFilters";
            btnApplyFilters.Size = new System.Drawing.Size(140, 23);
            btnApplyFilters.TabIndex = 1;
            btnApplyFilters.Text = "Apply Filters";
            btnApplyFilters.Click += new System.EventHandler(btnApplyFilters_Click);
            // 
            // btnPushSelected
            // 
            btnPushSelected.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            btnPushSelected.Appearance.Options.UseBackColor = true;
            btnPushSelected.Location = new System.Drawing.Point(5, 159);
            btnPushSelected.Name = "btnPushSelected";
            btnPushSelected.Size = new System.Drawing.Size(140, 23);
            btnPushSelected.TabIndex = 2;
            btnPushSelected.Text = "Push Selected";
            btnPushSelected.Click += new System.EventHandler(btnPushSelected_Click);
            // 
            // btnClose
            // 
            btnClose.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Danger;
            btnClose.Appearance.Options.UseBackColor = true;
            btnClose.Location = new System.Drawing.Point(5, 217);
            btnClose.Name = "btnClose";
            btnClose.Size = new System.Drawing.Size(140, 23);
            btnClose.TabIndex = 3;
            btnClose.Text = "Close";
            btnClose.Click += new System.EventHandler(btnClose_Click);
            // 
            // bsArData
            // 
            bsArData.DataSource = typeof(viewQuickBooksCustomerArViewModel);
            // 
            // gcArData
            // 
            gcArData.DataSource = bsArData;
            gcArData.Dock = System.Windows.Forms.DockStyle.Fill;
            gcArData.Location = new System.Drawing.Point(0, 0);
            gcArData.MainView = gvArData;
            gcArData.Name = "gcArData";
            gcArData.Size = new System.Drawing.Size(840, 530);
            gcArData.TabIndex = 2;
            gcArData.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
                gvArData});
            // 
            // gvArData
            // 
            gvArData.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
                colEndDate,
                colTransactionNumber,
                colTransactionType,
                colCustomerFullName,
                colStoreName,
                colArCharges,
                colArPayments,
                colIsSynced});
            gvArData.GridControl = gcArData;
            gvArData.Name = "gvArData";
            gvArData.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
                new DevExpress.XtraGrid.Columns.GridColumnSortInfo(colEndDate, DevExpress.Data.ColumnSortOrder.Ascending)});
            // 
            // colEndDate
            // 
            colEndDate.FieldName = "EndDate";
            colEndDate.Name = "colEndDate";
            colEndDate.OptionsColumn.AllowEdit = false;
            colEndDate.Visible = true;
            colEndDate.VisibleIndex = 0;
            // 
            // colTransactionNumber
            // 
            colTransactionNumber.FieldName = "TransactionNumber";
            colTransactionNumber.Name = "colTransactionNumber";
            colTransactionNumber.OptionsColumn.AllowEdit = false;
            colTransactionNumber.Visible = true;
            colTransactionNumber.VisibleIndex = 1;
            // 
            // colTransactionType
            // 
            colTransactionType.FieldName = "TransactionType";
            colTransactionType.Name = "colTransactionType";
            colTransactionType.OptionsColumn.AllowEdit = false;
            colTransactionType.Visible = true;
            colTransactionType.VisibleIndex = 2;
            // 
            // colCustomerFullName
            // 
            colCustomerFullName.FieldName = "CustomerFullName";
            colCustomerFullName.Name = "colCustomerFullName";
            colCustomerFullName.OptionsColumn.AllowEdit = false;
            colCustomerFullName.Visible = true;
            colCustomerFullName.VisibleIndex = 3;
            // 
            // colStoreName
            // 
            colStoreName.FieldName = "StoreName";
            colStoreName.Name = "colStoreName";
            colStoreName.OptionsColumn.AllowEdit = false;
            colStoreName.Visible = true;
            colStoreName.VisibleIndex = 4;
            // 
            // colArCharges
            // 
            colArCharges.FieldName = "ArCharges";
            colArCharges.Name = "colArCharges";
            colArCharges.OptionsColumn.AllowEdit = false;
            colArCharges.Visible = true;
            colArCharges.VisibleIndex = 5;
            // 
            // colArPayments
            // 
            colArPayments.FieldName = "ArPayments";
            colArPayments.Name = "colArPayments";
            colArPayments.OptionsColumn.AllowEdit = false;
            colArPayments.Visible = true;
            colArPayments.VisibleIndex = 6;
            // 
            // colIsSynced
            // 
            colIsSynced.FieldName = "IsSynced";
            colIsSynced.Name = "colIsSynced";
            colIsSynced.OptionsColumn.AllowEdit = false;
            colIsSynced.Visible = true;
            colIsSynced.VisibleIndex = 7;
            // 
            // btnPushVisible
            // 
            btnPushVisible.Appearance.BackColor = DevExpress.LookAndFeel.DXSkinColors.FillColors.Primary;
            btnPushVisible.Appearance.Options.UseBackColor = true;
            btnPushVisible.Location = new System.Drawing.Point(5, 188);
            btnPushVisible.Name = "btnPushVisible";
            btnPushVisible.Size = new System.Drawing.Size(140, 23);
            btnPushVisible.TabIndex = 5;
            btnPushVisible.Text = "Push Visible";
            btnPushVisible.Click += new System.EventHandler(btnPushVisible_Click);
            // 
            // bgwManualSync
            // 
            bgwManualSync.WorkerReportsProgress = true;
            bgwManualSync.DoWork += new System.ComponentModel.DoWorkEventHandler(bgwManualSync_DoWork);
            bgwManualSync.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(bgwManualSync_ProgressChanged);
            bgwManualSync.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bgwManualSync_RunWorkerCompleted);
            // 
            // progressPanel1
            // 
            progressPanel1.Appearance.BackColor = System.Drawing.Color.Transparent;
            progressPanel1.Appearance.Options.UseBackColor = true;
            progressPanel1.Location = new System.Drawing.Point(5, 246);
            progressPanel1.Name = "progressPanel1";
            progressPanel1.Size = new System.Drawing.Size(140, 66);
            progressPanel1.TabIndex = 6;
            progressPanel1.Text = "progressPanel1";
            progressPanel1.Visible = false;
            // 
            // QB_ArListForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(990, 530);
            Controls.Add(gcArData);
            Controls.Add(stackPanel1);
            Name = "QB_ArListForm";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "QB_ArListForm";
            ((System.ComponentModel.ISupportInitialize)stackPanel1).EndInit();
            stackPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)groupControl1).EndInit();
            groupControl1.ResumeLayout(false);
            groupControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dateEnd.Properties.CalendarTimeProperties).EndInit();
            ((System.ComponentModel.ISupportInitialize)dateEnd.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)dateStart.Properties.CalendarTimeProperties).EndInit();
            ((System.ComponentModel.ISupportInitialize)dateStart.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)bsArData).EndInit();
            ((System.ComponentModel.ISupportInitialize)gcArData).EndInit();
            ((System.ComponentModel.ISupportInitialize)gvArData).EndInit();
            ResumeLayout(false);
        }
    }
}
