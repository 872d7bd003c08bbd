// Stand-in for DevExpress (DevExpress.XtraTab, DevExpress.XtraWaitForm): tab controls and the wait panel,
// over System.Windows.Forms.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraTab
{
    public class XtraTabControl : TabControl { }
    public class XtraTabPage : TabPage { }
}

namespace DevExpress.XtraWaitForm
{
    /// <summary>A "please wait" panel: a caption, a moving progress bar and a Description line.</summary>
    public class ProgressPanel : UserControl
    {
        private readonly Label _caption = new Label { Text = "Please Wait", Dock = DockStyle.Top, Height = 18, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };
        private readonly Label _description = new Label { Text = "Loading ...", Dock = DockStyle.Top, Height = 18 };
        private readonly ProgressBar _bar = new ProgressBar { Style = ProgressBarStyle.Marquee, Dock = DockStyle.Top, Height = 14 };

        public ProgressPanel()
        {
            Controls.Add(_bar);
            Controls.Add(_description);
            Controls.Add(_caption);
            Appearance.Changed += (s, e) => { if (Appearance.Options.UseBackColor) BackColor = Appearance.BackColor; };
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public string Description { get => _description.Text; set => _description.Text = value; }
    }
}
