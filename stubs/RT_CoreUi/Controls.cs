// Stand-in for the maker's UI library buttons (RT_CoreUi.Controls): DevExpress SimpleButtons in the skin's
// primary, danger and success colours.
using System.ComponentModel;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;

namespace RT_CoreUi.Controls
{
    public class SimpleButton_Primary : SimpleButton
    {
        public SimpleButton_Primary(IContainer container) { Appearance.BackColor = DXSkinColors.FillColors.Primary; Appearance.Options.UseBackColor = true; }
    }

    public class SimpleButton_Danger : SimpleButton
    {
        public SimpleButton_Danger(IContainer container) { Appearance.BackColor = DXSkinColors.FillColors.Danger; Appearance.Options.UseBackColor = true; }
    }

    public class SimpleButton_Success : SimpleButton
    {
        public SimpleButton_Success(IContainer container) { Appearance.BackColor = DXSkinColors.FillColors.Success; Appearance.Options.UseBackColor = true; }
    }
}
