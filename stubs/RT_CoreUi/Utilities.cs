// Stand-in for the maker's UI library helpers (RT_CoreUi.Utilities): entity data bindings and popup sizes.
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Windows.Forms;

namespace RT_CoreUi.Utilities
{
    public static class EntityTools
    {
        /// <summary>
        /// A two-way binding of the control property propertyName to the entity property that member names
        /// (c => c.Year binds "Year"): the entity's value fills the control, and an edit in the control is written
        /// to the entity as soon as the control property changes.
        /// </summary>
        public static Binding NewDataBinding<TEntity, TValue>(string propertyName, TEntity entity, Expression<Func<TEntity, TValue>> member)
        {
            var body = member.Body is UnaryExpression convert ? convert.Operand : member.Body;
            if (!(body is MemberExpression property)) throw new ArgumentException("The expression must name a property of the entity.", nameof(member));
            return new Binding(propertyName, entity, property.Member.Name, true, DataSourceUpdateMode.OnPropertyChanged);
        }
    }

    public static class PopupFormUtilities
    {
        /// <summary>The given fractions of the primary screen's working area (.5M, .2M: half its width, a fifth of its height).</summary>
        public static Size GetPopupFormScreenSize(decimal widthPercent, decimal heightPercent)
        {
            var area = Screen.PrimaryScreen?.WorkingArea ?? new Rectangle(0, 0, 1024, 768);
            return new Size((int)(area.Width * widthPercent), (int)(area.Height * heightPercent));
        }
    }
}
