// Stand-in for DevExpress (DevExpress.XtraGrid and its Views and Columns namespaces): a grid control over a
// DataGridView that shows the rows of its DataSource (a BindingSource or a list) in the view's columns.
// The rows are copied into the DataGridView (unbound), so they can be sorted; each row remembers its index
// in the data source, which is what GetFocusedDataSourceRowIndex and GetDataSourceRowIndex return.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControl : DataGridView
    {
        private object _dataSource;
        private BaseView _mainView;

        public GridControl()
        {
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            BackgroundColor = System.Drawing.SystemColors.Window;
            MultiSelect = false;
            RowHeadersVisible = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        }

        public List<BaseView> ViewCollection { get; } = new List<BaseView>();
        public NavigatorOptions EmbeddedNavigator { get; } = new NavigatorOptions();
        /// <summary>
        /// This stub stores ShowOnlyPredefinedDetails but never reads it, and it shows no detail
        /// views, unlike DevExpress, where this setting limits which detail views a master row can
        /// open.
        /// </summary>
        public bool ShowOnlyPredefinedDetails { get; set; }

        public BaseView MainView
        {
            get => _mainView;
            set { _mainView = value; if (value != null) value.GridControl = this; }
        }

        /// <summary>The rows shown; a BindingSource's resets (a new list) reload them.</summary>
        public new object DataSource
        {
            get => _dataSource;
            set
            {
                if (_dataSource is IBindingList old) old.ListChanged -= OnListChanged;
                _dataSource = value;
                if (value is IBindingList list) list.ListChanged += OnListChanged;
                (MainView as GridView)?.RefreshData();
            }
        }

        internal IList List => ListBindingHelper.GetList(_dataSource) as IList ?? new object[0];

        private void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType != ListChangedType.Reset || MainView == null || IsDisposed) return;
            if (InvokeRequired) BeginInvoke((Action)(() => (MainView as GridView)?.RefreshData()));
            else (MainView as GridView)?.RefreshData();
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            (MainView as GridView)?.RefreshData();
        }

        public class NavigatorOptions
        {
            public Padding Margin { get; set; }
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class BaseView : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public GridControl GridControl { get; set; }
        /// <summary>
        /// BeginInit and EndInit do nothing in this stub, unlike DevExpress, where they hold back
        /// view updates until the matching EndInit.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle)
        {
            PrevFocusedRowHandle = prevFocusedRowHandle; FocusedRowHandle = focusedRowHandle;
        }
        public int PrevFocusedRowHandle { get; }
        public int FocusedRowHandle { get; }
    }

    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid
{
    /// <summary>
    /// The view of a GridControl. Row handles are the rows' positions on screen (after sorting); there are no
    /// group rows and no filter, so RowCount is the number of rows shown.
    /// </summary>
    public class GridView : BaseView
    {
        private GridControl _wired;
        private int _focused = -1;
        private bool _refreshing;

        public List<GridColumn> Columns { get; } = new List<GridColumn>();
        public List<GridColumnSortInfo> SortInfo { get; } = new List<GridColumnSortInfo>();
        public int DetailHeight { get; set; }
        public event FocusedRowChangedEventHandler FocusedRowChanged;

        public int RowCount => GridControl?.Rows.Count ?? 0;

        public int GetVisibleRowHandle(int visibleIndex) => visibleIndex >= 0 && visibleIndex < RowCount ? visibleIndex : -1;

        public int GetDataSourceRowIndex(int rowHandle) =>
            rowHandle >= 0 && rowHandle < RowCount ? (int)GridControl.Rows[rowHandle].Tag : -1;

        public int GetFocusedDataSourceRowIndex() => GetDataSourceRowIndex(GridControl?.CurrentRow?.Index ?? -1);

        /// <summary>Reloads the rows from the data source, keeping the sort and the focused record.</summary>
        public void RefreshData()
        {
            var grid = GridControl;
            if (grid == null) return;
            if (_wired != grid || grid.Columns.Count != Columns.Count(c => c.Visible)) Wire(grid);
            if (grid.Columns.Count == 0) return;
            var list = grid.List;
            var properties = ListBindingHelper.GetListItemProperties(grid.DataSource);
            var fields = grid.Columns.Cast<DataGridViewColumn>().Select(c => properties.Find((string)c.Tag, true)).ToArray();
            var focusedItem = GetFocusedItem(list);
            var sortColumn = grid.SortedColumn;
            var direction = grid.SortOrder == SortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            if (sortColumn == null && SortInfo.Count > 0)
            {
                // Only the first SortInfo entry is applied, and only when the user has not sorted
                // a column, whereas DevExpress sorts by every entry in turn.
                sortColumn = grid.Columns[SortInfo[0].Column.Name ?? SortInfo[0].Column.FieldName];
                direction = SortInfo[0].SortOrder == ColumnSortOrder.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            }

            _refreshing = true;
            try
            {
                grid.Rows.Clear();
                for (int i = 0; i < list.Count; i++)
                {
                    var item = list[i];
                    int row = grid.Rows.Add(fields.Select(f => f == null || item == null ? null : f.GetValue(item)).ToArray());
                    grid.Rows[row].Tag = i;
                }
                if (sortColumn != null && grid.Rows.Count > 0) grid.Sort(sortColumn, direction);

                // The record focused before stays focused; otherwise the first row is, as in the grid it stands for.
                int focusIndex = focusedItem == null ? -1 : list.IndexOf(focusedItem);
                var focusRow = grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => (int)r.Tag == focusIndex)
                    ?? grid.Rows.Cast<DataGridViewRow>().FirstOrDefault();
                if (focusRow != null) grid.CurrentCell = focusRow.Cells.Cast<DataGridViewCell>().FirstOrDefault(c => c.Visible);
            }
            finally { _refreshing = false; }
            _focused = int.MinValue;
            OnFocusChanged(grid, EventArgs.Empty);
        }

        private object GetFocusedItem(IList list)
        {
            int index = GetFocusedDataSourceRowIndex();
            return index >= 0 && index < list.Count ? list[index] : null;
        }

        /// <summary>Makes the DataGridView's columns from the view's visible columns, in VisibleIndex order.</summary>
        private void Wire(GridControl grid)
        {
            if (_wired != grid) grid.CurrentCellChanged += OnFocusChanged;
            _wired = grid;
            grid.AutoGenerateColumns = false;
            grid.Columns.Clear();
            foreach (var column in Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex))
            {
                var gridColumn = new DataGridViewTextBoxColumn
                {
                    Name = column.Name ?? column.FieldName,
                    Tag = column.FieldName,
                    HeaderText = column.GetCaption(),
                    ReadOnly = !column.OptionsColumn.AllowEdit,
                    SortMode = DataGridViewColumnSortMode.Automatic,
                    MinimumWidth = Math.Max(2, column.MinWidth),
                };
                gridColumn.DefaultCellStyle.Format = column.DisplayFormat.FormatString;
                grid.Columns.Add(gridColumn);
            }
        }

        private void OnFocusChanged(object sender, EventArgs e)
        {
            if (_refreshing) return;
            int focused = GridControl?.CurrentRow?.Index ?? -1;
            if (focused == _focused) return;
            var args = new FocusedRowChangedEventArgs(_focused, focused);
            _focused = focused;
            FocusedRowChanged?.Invoke(this, args);
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumn : Component
    {
        public string Name { get; set; }
        public string FieldName { get; set; }
        public string Caption { get; set; }
        /// <summary>
        /// Visible and VisibleIndex are set separately in this stub, and Wire needs both, whereas
        /// in DevExpress a column is visible exactly when its VisibleIndex is 0 or more, and
        /// setting one updates the other.
        /// </summary>
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; } = -1;
        public int MinWidth { get; set; }
        /// <summary>
        /// Width is stored but never read, because Wire sizes columns through the grid's Fill mode,
        /// unlike DevExpress, which lays columns out by their Width.
        /// </summary>
        public int Width { get; set; }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public ColumnOptions OptionsColumn { get; } = new ColumnOptions();

        /// <summary>The caption, else the field name split into words ("CreateDate" reads "Create Date").</summary>
        internal string GetCaption() =>
            !string.IsNullOrEmpty(Caption) ? Caption : Regex.Replace(FieldName ?? string.Empty, "(?<=[a-z])(?=[A-Z])", " ");

        public class ColumnOptions
        {
            public bool AllowEdit { get; set; } = true;
        }
    }

    public class GridColumnSortInfo
    {
        public GridColumnSortInfo(GridColumn column, ColumnSortOrder sortOrder) { Column = column; SortOrder = sortOrder; }
        public GridColumn Column { get; }
        public ColumnSortOrder SortOrder { get; }
    }
}
