// Stand-in for DevExpress (DevExpress.XtraVerticalGrid and .Events): a property grid over the WinForms
// PropertyGrid. DefaultEditors gives every property of a type one shared editor: a lookup there makes each such
// property a drop-down of the lookup's list (its DisplayMember shown, its ValueMember stored). The grid shows
// changes the selected object reports through INotifyPropertyChanged.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraVerticalGrid.Events;

namespace DevExpress.XtraVerticalGrid
{
    public enum PropertySort { NoSort, Alphabetical, Categorized }

    public class PropertyGridControl : PropertyGrid, ISupportInitialize
    {
        private object _selected;

        public PropertyGridControl()
        {
            ToolbarVisible = false;
            OptionsBehavior = new BehaviorOptions(this);
        }

        public BehaviorOptions OptionsBehavior { get; }
        public ViewOptions OptionsView { get; } = new ViewOptions();
        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();
        public Dictionary<Type, RepositoryItem> DefaultEditors { get; } = new Dictionary<Type, RepositoryItem>();
        public event CellValueChangedEventHandler CellValueChanged;

        public new object SelectedObject
        {
            get => _selected;
            set
            {
                if (_selected is INotifyPropertyChanged old) old.PropertyChanged -= OnObjectChanged;
                _selected = value;
                if (value is INotifyPropertyChanged now) now.PropertyChanged += OnObjectChanged;
                RetrieveFields();
            }
        }

        /// <summary>Builds the rows from the selected object's properties and the default editors.</summary>
        public void RetrieveFields() => base.SelectedObject = _selected == null ? null : new ObjectView(_selected, this);

        public void BeginInit() { }
        public void EndInit() { }

        private void OnObjectChanged(object sender, PropertyChangedEventArgs e) => RefreshLater();

        /// <summary>Shows the object's current values once the running edit is done.</summary>
        private void RefreshLater()
        {
            if (IsHandleCreated && !IsDisposed) BeginInvoke((Action)Refresh);
        }

        /// <summary>An edit made in the grid (not a change made in code to the object) raises CellValueChanged.</summary>
        private void OnRowEdited(string fieldName, object value)
        {
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(new BaseRow(fieldName), value));
            RefreshLater();
        }

        public class BehaviorOptions
        {
            private readonly PropertyGrid _grid;
            private PropertySort _sort = PropertySort.Categorized;
            internal BehaviorOptions(PropertyGrid grid) { _grid = grid; }

            public PropertySort PropertySort
            {
                get => _sort;
                set
                {
                    _sort = value;
                    _grid.PropertySort = value == PropertySort.NoSort ? System.Windows.Forms.PropertySort.NoSort
                        : value == PropertySort.Alphabetical ? System.Windows.Forms.PropertySort.Alphabetical : System.Windows.Forms.PropertySort.CategorizedAlphabetical;
                }
            }
        }

        public class ViewOptions
        {
            public DefaultBoolean AllowReadOnlyRowAppearance { get; set; }
            public int MinRowAutoHeight { get; set; }
        }

        /// <summary>The selected object as the WinForms grid sees it: its properties, with the default editors.</summary>
        private class ObjectView : CustomTypeDescriptor
        {
            private readonly object _target;
            private readonly PropertyGridControl _grid;

            public ObjectView(object target, PropertyGridControl grid) : base(TypeDescriptor.GetProvider(target).GetTypeDescriptor(target))
            {
                _target = target; _grid = grid;
            }

            public override PropertyDescriptorCollection GetProperties() => GetProperties(null);

            public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) =>
                new PropertyDescriptorCollection(TypeDescriptor.GetProperties(_target, attributes).Cast<PropertyDescriptor>()
                    .Select(p => (PropertyDescriptor)new Row(p, _target, _grid, _grid.DefaultEditors.TryGetValue(p.PropertyType, out var r) ? r as RepositoryItemLookUpEdit : null))
                    .ToArray());

            public override object GetPropertyOwner(PropertyDescriptor pd) => this;
        }

        /// <summary>
        /// A property of the selected object. A lookup row's value is a LookupValue, which the grid shows as the
        /// display text of the stored value; the stored value itself is only picked from the list.
        /// </summary>
        private class Row : PropertyDescriptor
        {
            private readonly PropertyDescriptor _inner;
            private readonly object _target;
            private readonly PropertyGridControl _grid;
            private readonly RepositoryItemLookUpEdit _lookup;

            public Row(PropertyDescriptor inner, object target, PropertyGridControl grid, RepositoryItemLookUpEdit lookup) : base(inner)
            {
                _inner = inner; _target = target; _grid = grid; _lookup = lookup;
            }

            public override Type ComponentType => _inner.ComponentType;
            public override bool IsReadOnly => _inner.IsReadOnly;
            public override Type PropertyType => _inner.PropertyType;
            public override bool CanResetValue(object component) => false;
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) => false;
            public override TypeConverter Converter => _lookup != null ? new TypeConverter() : _inner.Converter;

            public override object GetValue(object component)
            {
                var value = _inner.GetValue(_target);
                return _lookup == null ? value : new LookupValue(value, _lookup);
            }

            public override void SetValue(object component, object value)
            {
                value = LookupValue.Unwrap(value);
                _inner.SetValue(_target, value);
                OnValueChanged(_target, EventArgs.Empty);
                _grid.OnRowEdited(Name, value);
            }

            public override object GetEditor(Type editorBaseType) =>
                _lookup != null && editorBaseType == typeof(UITypeEditor) ? new LookupEditor(_lookup) : _inner.GetEditor(editorBaseType);
        }

        private class LookupValue
        {
            private readonly RepositoryItemLookUpEdit _lookup;
            public LookupValue(object value, RepositoryItemLookUpEdit lookup) { Value = value; _lookup = lookup; }
            public object Value { get; }
            public override string ToString() => _lookup.GetDisplayText(Value);
            public static object Unwrap(object value) => value is LookupValue lookupValue ? lookupValue.Value : value;
        }

        /// <summary>
        /// Drops down a LookUpEdit over the shared settings with its list open, and a button for each of the
        /// settings' other buttons (Delete): pressing one raises the settings' ButtonClick with the LookUpEdit as
        /// sender, as the in-place editor of the grid it stands for does.
        /// </summary>
        private class LookupEditor : UITypeEditor
        {
            private readonly RepositoryItemLookUpEdit _lookup;
            public LookupEditor(RepositoryItemLookUpEdit lookup) { _lookup = lookup; }

            public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => UITypeEditorEditStyle.DropDown;

            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                if (!(provider?.GetService(typeof(IWindowsFormsEditorService)) is IWindowsFormsEditorService service)) return value;
                using (var panel = new Panel { Height = 220 })
                using (var editor = new LookUpEdit(_lookup, true) { Dock = DockStyle.Fill, IntegralHeight = false })
                {
                    editor.EditValue = LookupValue.Unwrap(value);
                    editor.EditValueChanged += (s, e) => service.CloseDropDown();
                    panel.Controls.Add(editor);
                    panel.Width = Math.Max(Math.Max(_lookup.PopupWidth, _lookup.PopupFormMinSize.Width), 200);
                    foreach (var button in _lookup.Buttons.Where(b => b.Kind != ButtonPredefines.Combo))
                    {
                        var control = new Button { Text = button.Kind.ToString(), Dock = DockStyle.Bottom };
                        control.Click += (s, e) => { _lookup.RaiseButtonClick(editor, button); service.CloseDropDown(); };
                        panel.Controls.Add(control);
                    }
                    service.DropDownControl(panel);
                    return Equals(editor.EditValue, LookupValue.Unwrap(value)) ? value : editor.EditValue;
                }
            }
        }
    }

    /// <summary>Shows the caption and description of the property grid's selected row (or the default texts).</summary>
    public class PropertyDescriptionControl : Panel
    {
        private readonly Label _caption = new Label { Dock = DockStyle.Top, Height = 20, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };
        private readonly Label _description = new Label { Dock = DockStyle.Fill };
        private PropertyGridControl _grid;
        private string _defaultCaption, _defaultDescription;

        public PropertyDescriptionControl()
        {
            Padding = new Padding(4);
            Controls.Add(_description);
            Controls.Add(_caption);
        }

        public string DefaultCaption { get => _defaultCaption; set { _defaultCaption = value; ShowRow(); } }
        public string DefaultDescription { get => _defaultDescription; set { _defaultDescription = value; ShowRow(); } }

        public PropertyGridControl PropertyGrid
        {
            get => _grid;
            set
            {
                if (_grid != null) _grid.SelectedGridItemChanged -= OnRowChanged;
                _grid = value;
                if (value == null) return;
                value.HelpVisible = false;
                value.SelectedGridItemChanged += OnRowChanged;
                ShowRow();
            }
        }

        private void OnRowChanged(object sender, SelectedGridItemChangedEventArgs e) => ShowRow();

        private void ShowRow()
        {
            var property = _grid?.SelectedGridItem?.PropertyDescriptor;
            _caption.Text = property?.DisplayName ?? _defaultCaption;
            _description.Text = property != null ? property.Description : _defaultDescription;
        }
    }
}

namespace DevExpress.XtraVerticalGrid.Events
{
    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(BaseRow row, object value) { Row = row; Value = value; }
        public BaseRow Row { get; }
        public object Value { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    /// <summary>A row of the property grid; Properties.FieldName is the name of the property it shows.</summary>
    public class BaseRow
    {
        public BaseRow(string fieldName) { Properties = new RowProperties { FieldName = fieldName }; }
        public RowProperties Properties { get; }
    }

    public class RowProperties
    {
        public string FieldName { get; internal set; }
    }
}
