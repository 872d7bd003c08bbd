// Stand-in for DevExpress (DevExpress.XtraEditors, .Controls, .Repository): the form, message box and editors
// the program uses, as thin classes over their System.Windows.Forms counterparts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Combo, Delete }

    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; }
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class ChangingEventArgs : CancelEventArgs
    {
        public ChangingEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
        public object OldValue { get; }
        public object NewValue { get; }
    }

    public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

    /// <summary>A column of a lookup's drop-down list.</summary>
    public class LookUpColumnInfo
    {
        public LookUpColumnInfo(string fieldName, string caption, int width, FormatType formatType, string formatString,
            bool visible, HorzAlignment alignment, ColumnSortOrder sortOrder, DefaultBoolean allowSort)
        {
            // The stub keeps only the field name, caption, width and visibility. The format type,
            // format string, alignment, sort order and allow-sort arguments are ignored, while
            // DevExpress applies each of them to the drop-down column.
            FieldName = fieldName; Caption = caption; Width = width; Visible = visible;
        }
        public string FieldName { get; }
        public string Caption { get; }
        public int Width { get; }
        public bool Visible { get; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Editor settings that can be shared by several editors.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        public string Name { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>A lookup's settings: the list (DataSource), the member shown and the member stored.</summary>
    public class RepositoryItemLookUpEdit : RepositoryItem
    {
        private object _dataSource;

        public bool AutoHeight { get; set; } = true;
        /// <summary>
        /// Buttons added here are never drawn by LookUpEdit in this stub, and ButtonClick fires
        /// only through RaiseButtonClick. DevExpress shows each entry as a button on the editor and
        /// raises ButtonClick when it is pressed.
        /// </summary>
        public List<EditorButton> Buttons { get; } = new List<EditorButton>();
        public List<LookUpColumnInfo> Columns { get; } = new List<LookUpColumnInfo>();
        public string DisplayMember { get; set; } = string.Empty;
        public string ValueMember { get; set; } = string.Empty;
        public string NullText { get; set; } = "[EditValue is null]";
        public Size PopupFormMinSize { get; set; }
        public int PopupWidth { get; set; }
        /// <summary>
        /// PopupWidthMode is stored but never read in this stub; OnDropDown sizes the list from
        /// Width, PopupWidth and PopupFormMinSize alone. In DevExpress, UseEditorWidth makes the
        /// popup follow the editor's width.
        /// </summary>
        public PopupWidthMode PopupWidthMode { get; set; }

        public event ButtonPressedEventHandler ButtonClick;
        internal event EventHandler DataChanged;

        public object DataSource
        {
            get => _dataSource;
            set
            {
                if (_dataSource is IBindingList old) old.ListChanged -= OnListChanged;
                _dataSource = value;
                if (value is IBindingList list) list.ListChanged += OnListChanged;
                DataChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnListChanged(object sender, ListChangedEventArgs e) => DataChanged?.Invoke(this, EventArgs.Empty);

        internal void RaiseButtonClick(object editor, EditorButton button) => ButtonClick?.Invoke(editor, new ButtonPressedEventArgs(button));

        internal IList GetItems() => ListBindingHelper.GetList(_dataSource) as IList ?? new object[0];

        internal static object Member(object item, string name) =>
            item == null || string.IsNullOrEmpty(name) ? item : TypeDescriptor.GetProperties(item).Find(name, true)?.GetValue(item);

        internal object GetValue(object item) => Member(item, ValueMember);

        /// <summary>Values match when equal, or when their text is (a boxed long against an int list value).</summary>
        internal static bool SameValue(object a, object b) => Equals(a, b) || (a != null && b != null && a.ToString() == b.ToString());

        internal object FindItem(object value) =>
            value == null ? null : GetItems().Cast<object>().FirstOrDefault(i => i != null && SameValue(GetValue(i), value));

        /// <summary>The text a lookup shows for a value: the display member of its row, else the value, else NullText.</summary>
        internal string GetDisplayText(object value)
        {
            var item = FindItem(value);
            return item != null ? Convert.ToString(Member(item, DisplayMember)) : value?.ToString() ?? NullText;
        }
    }

    /// <summary>A check box's settings; Caption is the text beside the box.</summary>
    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private string _caption;
        internal Action Changed;
        public string Caption { get => _caption; set { _caption = value; Changed?.Invoke(); } }
    }

    /// <summary>A number editor's settings; MinValue and MaxValue both 0 mean no limit.</summary>
    public class RepositoryItemSpinEdit : RepositoryItem
    {
        private decimal _minValue, _maxValue;
        private bool _isFloatValue = true;
        internal Action Changed;
        public decimal MinValue { get => _minValue; set { _minValue = value; Changed?.Invoke(); } }
        public decimal MaxValue { get => _maxValue; set { _maxValue = value; Changed?.Invoke(); } }
        public bool IsFloatValue { get => _isFloatValue; set { _isFloatValue = value; Changed?.Invoke(); } }
    }

    public class RepositoryItemDateEdit : RepositoryItem
    {
        public List<EditorButton> Buttons { get; } = new List<EditorButton>();
        /// <summary>
        /// Buttons and CalendarTimeProperties are kept but never read by DateEdit in this stub,
        /// which shows a plain DateTimePicker. DevExpress draws the listed editor buttons and uses
        /// the time settings in its calendar drop-down.
        /// </summary>
        public RepositoryItemTimeEdit CalendarTimeProperties { get; } = new RepositoryItemTimeEdit();
    }

    public class RepositoryItemTimeEdit : RepositoryItem
    {
        public List<EditorButton> Buttons { get; } = new List<EditorButton>();
    }
}

namespace DevExpress.XtraEditors
{
    public enum PopupWidthMode { Default, UseEditorWidth }

    public class XtraForm : Form
    {
        public XtraForm() { IconOptions = new FormIconOptions(this); }
        public FormIconOptions IconOptions { get; }
    }

    public class FormIconOptions
    {
        private readonly Form _form;
        internal FormIconOptions(Form form) { _form = form; }
        public Icon Icon { get => _form.Icon; set { if (value != null) _form.Icon = value; } }
    }

    /// <summary>Message boxes; like MessageBox without an owner, safe to call from a worker thread.</summary>
    public static class XtraMessageBox
    {
        /// <summary>
        /// Each overload shows the standard Windows MessageBox with no owner window. DevExpress
        /// shows its own skinned dialog instead.
        /// </summary>
        public static DialogResult Show(string text) => MessageBox.Show(text);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(text, caption, buttons);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) =>
            MessageBox.Show(text, caption, buttons, icon);
    }

    public class LabelControl : Label
    {
        public LabelControl() { AutoSize = true; }
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) =>
            {
                if (!Appearance.Options.UseBackColor) return;
                BackColor = Appearance.BackColor;
                // The stub also forces white text whenever a custom back colour is used.
                // DevExpress keeps the appearance's own fore colour unless that is set too.
                ForeColor = Color.White;
            };
        }
        public AppearanceObject Appearance { get; }
    }

    public class TextEdit : TextBox
    {
        /// <summary>
        /// Here EditValue always reads back as the Text string, so an int that is assigned comes
        /// back as its text. DevExpress's TextEdit keeps the assigned object as EditValue until the
        /// user edits it.
        /// </summary>
        public object EditValue { get => Text; set => Text = value?.ToString() ?? string.Empty; }
    }

    public class CheckEdit : CheckBox
    {
        public CheckEdit() { Properties.Changed = () => Text = Properties.Caption; }
        public RepositoryItemCheckEdit Properties { get; } = new RepositoryItemCheckEdit();
    }

    /// <summary>A number editor with a decimal Value, within Properties.MinValue..MaxValue when those are set.</summary>
    public class SpinEdit : NumericUpDown
    {
        public SpinEdit()
        {
            Properties.Changed = ApplyProperties;
            ApplyProperties();
        }

        public RepositoryItemSpinEdit Properties { get; } = new RepositoryItemSpinEdit();

        private void ApplyProperties()
        {
            bool limited = Properties.MinValue != 0 || Properties.MaxValue != 0;
            Minimum = limited ? Properties.MinValue : int.MinValue;
            Maximum = limited ? Math.Max(Properties.MinValue, Properties.MaxValue) : int.MaxValue;
            DecimalPlaces = Properties.IsFloatValue ? 2 : 0;
        }
    }

    /// <summary>A date editor that can be empty: EditValue null, DateTime then reads DateTime.MinValue.</summary>
    public class DateEdit : DateTimePicker
    {
        public DateEdit() { Format = DateTimePickerFormat.Short; ShowCheckBox = true; Checked = false; }

        public RepositoryItemDateEdit Properties { get; } = new RepositoryItemDateEdit();

        public object EditValue
        {
            get => Checked ? (object)Value : null;
            set { if (value is System.DateTime d) DateTime = d; else Checked = false; }
        }

        public System.DateTime DateTime
        {
            get => Checked ? Value : System.DateTime.MinValue;
            set
            {
                if (value < MinDate || value > MaxDate) { Checked = false; return; }
                Value = value;
                Checked = true;
            }
        }
    }

    /// <summary>
    /// A drop-down list over Properties.DataSource that shows the DisplayMember and stores the ValueMember in
    /// EditValue. EditValue keeps the object it is given (a boxed long stays a long); a pick in the list
    /// sets it to the row's ValueMember value. With no matching row the editor shows Properties.NullText.
    /// </summary>
    public class LookUpEdit : ComboBox
    {
        private object _editValue;
        private bool _filling;

        public LookUpEdit() : this(new RepositoryItemLookUpEdit(), false) { }

        /// <summary>An editor over shared settings; inPlace shows the list open (the property grid's drop-down).</summary>
        internal LookUpEdit(RepositoryItemLookUpEdit properties, bool inPlace)
        {
            Properties = properties;
            DropDownStyle = inPlace ? ComboBoxStyle.Simple : ComboBoxStyle.DropDownList;
            DrawMode = DrawMode.OwnerDrawFixed;
            FormattingEnabled = true;
            properties.DataChanged += OnDataChanged;
            FillItems();
        }

        public RepositoryItemLookUpEdit Properties { get; }
        public event EventHandler EditValueChanged;
        public event ChangingEventHandler EditValueChanging;

        public object EditValue
        {
            get => _editValue;
            set
            {
                bool changed = !Equals(_editValue, value);
                _editValue = value;
                SelectValue();
                if (changed) EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The shown text; Properties.NullText while no row is selected.</summary>
        public new string Text { get => SelectedIndex < 0 ? Properties.NullText ?? string.Empty : ItemText(SelectedItem); set => base.Text = value; }

        public void DeselectAll() { if (DropDownStyle != ComboBoxStyle.DropDownList) SelectionLength = 0; }

        private void FillItems()
        {
            _filling = true;
            try
            {
                BeginUpdate();
                Items.Clear();
                foreach (var item in Properties.GetItems()) if (item != null) Items.Add(item);
                EndUpdate();
            }
            finally { _filling = false; }
            SelectValue();
        }

        private string ItemText(object item) => Convert.ToString(RepositoryItemLookUpEdit.Member(item, Properties.DisplayMember));

        protected override void OnFormat(ListControlConvertEventArgs e) { e.Value = ItemText(e.ListItem); base.OnFormat(e); }

        private void SelectValue()
        {
            _filling = true;
            try
            {
                var item = Properties.FindItem(_editValue);
                SelectedIndex = item == null ? -1 : Items.IndexOf(item);
            }
            finally { _filling = false; }
            Invalidate();
        }

        private void OnDataChanged(object sender, EventArgs e)
        {
            if (IsDisposed) return;
            if (InvokeRequired) BeginInvoke((Action)FillItems); else FillItems();
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (_filling || SelectedIndex < 0) return;
            var newValue = Properties.GetValue(SelectedItem);
            if (Equals(newValue, _editValue)) return;
            var args = new ChangingEventArgs(_editValue, newValue);
            EditValueChanging?.Invoke(this, args);
            if (args.Cancel) { SelectValue(); return; }
            _editValue = newValue;
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnDropDown(EventArgs e)
        {
            if (Items.Count != Properties.GetItems().Count) FillItems();
            DropDownWidth = Math.Max(Width, Math.Max(Properties.PopupWidth, Properties.PopupFormMinSize.Width));
            base.OnDropDown(e);
        }

        /// <summary>Draws NullText when empty, and the rows of the list in Properties.Columns.</summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            var flags = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
            var columns = Properties.Columns.Where(c => c.Visible).ToList();
            if (e.Index < 0 || e.Index >= Items.Count)
                TextRenderer.DrawText(e.Graphics, Properties.NullText, Font, e.Bounds, SystemColors.GrayText, flags);
            else if (columns.Count < 2 || (e.State & DrawItemState.ComboBoxEdit) != 0)
                TextRenderer.DrawText(e.Graphics, ItemText(Items[e.Index]), Font, e.Bounds, e.ForeColor, flags);
            else
            {
                // Visible columns share the row width in proportion to their Width, with each
                // counted as at least 1. No header row is drawn and Caption is never used, unlike
                // DevExpress, which shows column captions above the list by default.
                float total = columns.Sum(c => Math.Max(1, c.Width)), x = e.Bounds.X;
                foreach (var column in columns)
                {
                    float width = e.Bounds.Width * Math.Max(1, column.Width) / total;
                    var text = Convert.ToString(RepositoryItemLookUpEdit.Member(Items[e.Index], column.FieldName));
                    TextRenderer.DrawText(e.Graphics, text, Font, new Rectangle((int)x, e.Bounds.Y, (int)width, e.Bounds.Height), e.ForeColor, flags);
                    x += width;
                }
            }
            e.DrawFocusRectangle();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Properties.DataChanged -= OnDataChanged;
            base.Dispose(disposing);
        }
    }
}
