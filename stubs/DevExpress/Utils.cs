// Stand-in for DevExpress (DevExpress.Data, DevExpress.Utils, DevExpress.Utils.Layout, DevExpress.LookAndFeel):
// the enums, appearance objects, skin colours and layout panels the designers use, over System.Windows.Forms.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.Data
{
    public enum ColumnSortOrder { None, Ascending, Descending }
}

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
    public enum FormatType { None, Numeric, DateTime }
    public enum HorzAlignment { Default, Near, Center, Far }

    public class FormatInfo
    {
        public string FormatString { get; set; } = string.Empty;
        public FormatType FormatType { get; set; }
    }

    /// <summary>Appearance settings of a control; the owner applies them when they change.</summary>
    public class AppearanceObject
    {
        private Color _backColor;
        internal event EventHandler Changed;

        public AppearanceObject() { Options = new AppearanceOptions(this); }

        public Color BackColor { get => _backColor; set { _backColor = value; OnChanged(); } }
        public AppearanceOptions Options { get; }

        internal void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    public class AppearanceOptions
    {
        private readonly AppearanceObject _owner;
        private bool _useBackColor;

        internal AppearanceOptions(AppearanceObject owner) { _owner = owner; }

        public bool UseBackColor { get => _useBackColor; set { _useBackColor = value; _owner.OnChanged(); } }
    }
}

namespace DevExpress.LookAndFeel
{
    /// <summary>The skin palette's fill colours, as fixed colours.</summary>
    public static class DXSkinColors
    {
        public static class FillColors
        {
            /// <summary>
            /// These are fixed RGB values in this stub, whereas DevExpress resolves each fill
            /// colour from the active skin and palette, so it changes when the skin does.
            /// </summary>
            public static Color Primary => Color.FromArgb(0, 120, 215);
            public static Color Success => Color.FromArgb(16, 124, 16);
            public static Color Danger => Color.FromArgb(209, 52, 56);
        }
    }
}

namespace DevExpress.Utils.Layout
{
    public enum StackPanelLayoutDirection { LeftToRight, TopDown }
    public enum TablePanelEntityStyle { Absolute, AutoSize, Relative }

    /// <summary>Lays its controls out one after another (a FlowLayoutPanel that does not wrap).</summary>
    public class StackPanel : FlowLayoutPanel, ISupportInitialize
    {
        public StackPanel() { WrapContents = false; }

        public StackPanelLayoutDirection LayoutDirection
        {
            get => FlowDirection == FlowDirection.TopDown ? StackPanelLayoutDirection.TopDown : StackPanelLayoutDirection.LeftToRight;
            set => FlowDirection = value == StackPanelLayoutDirection.TopDown ? FlowDirection.TopDown : FlowDirection.LeftToRight;
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class TablePanelEntity
    {
        public TablePanelEntity(TablePanelEntityStyle style, float size) { Style = style; Size = size; }
        public TablePanelEntityStyle Style { get; }
        public float Size { get; }

        internal SizeType SizeType(bool holdsControls) =>
            !holdsControls || Style == TablePanelEntityStyle.Absolute ? System.Windows.Forms.SizeType.Absolute
            : Style == TablePanelEntityStyle.AutoSize ? System.Windows.Forms.SizeType.AutoSize : System.Windows.Forms.SizeType.Percent;
    }

    public class TablePanelColumn : TablePanelEntity
    {
        public TablePanelColumn(TablePanelEntityStyle style, float width) : base(style, width) { }
    }

    public class TablePanelRow : TablePanelEntity
    {
        public TablePanelRow(TablePanelEntityStyle style, float height) : base(style, height) { }
    }

    public class TablePanelEntityCollection<T> : System.Collections.Generic.List<T> where T : TablePanelEntity
    {
        private readonly Action _changed;
        internal TablePanelEntityCollection(Action changed) { _changed = changed; }
        /// <summary>
        /// Only AddRange reapplies the table styles here. Add, Remove, Clear or an indexer
        /// assignment change the list without updating the panel, whereas DevExpress's TablePanel
        /// lays itself out again after any change to its columns or rows.
        /// </summary>
        public new void AddRange(System.Collections.Generic.IEnumerable<T> items) { base.AddRange(items); _changed(); }
    }

    /// <summary>
    /// A TableLayoutPanel with DevExpress-style rows and columns: AutoSize fits the content, Relative shares the
    /// room left; a row or column that holds no control keeps its given size in pixels.
    /// </summary>
    public class TablePanel : TableLayoutPanel, ISupportInitialize
    {
        public TablePanel()
        {
            Columns = new TablePanelEntityCollection<TablePanelColumn>(ApplyStyles);
            Rows = new TablePanelEntityCollection<TablePanelRow>(ApplyStyles);
        }

        public TablePanelEntityCollection<TablePanelColumn> Columns { get; }
        public TablePanelEntityCollection<TablePanelRow> Rows { get; }

        public void BeginInit() { }
        public void EndInit() => ApplyStyles();

        private void ApplyStyles()
        {
            var controls = Controls.Cast<Control>().ToList();
            ColumnStyles.Clear();
            RowStyles.Clear();
            ColumnCount = Math.Max(1, Columns.Count);
            RowCount = Math.Max(1, Rows.Count);
            for (int i = 0; i < Columns.Count; i++)
                ColumnStyles.Add(new ColumnStyle(Columns[i].SizeType(controls.Any(c => GetColumn(c) == i)), Columns[i].Size));
            for (int i = 0; i < Rows.Count; i++)
                RowStyles.Add(new RowStyle(Rows[i].SizeType(controls.Any(c => GetRow(c) == i)), Rows[i].Size));
        }
    }
}
