// Stand-in for the maker's sign-in service prompt (RT_CoreUi.Forms.SecurityOverridePrompt), which asks for a
// user allowed the named permission. Plain stand-in: a small dialog that asks the user to confirm, and answers
// OK or Cancel as pressed.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using EntityServices.Services;
using IdeaBlade.Persistence;

namespace RT_CoreUi.Forms
{
    public class SecurityOverridePrompt : XtraForm
    {
        public SecurityOverridePrompt(PersistenceManager pm, long companyCode, long invGroupId, string permissionCode,
            bool option, LoggingService logger, string loggingLevel)
        {
            logger?.LogTrace("SecurityOverridePrompt", $"Authorization asked for {permissionCode}", loggingLevel);
            Text = "Authorization Required";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(360, 110);
            var message = new LabelControl { AutoSize = false, Location = new Point(12, 12), Size = new Size(336, 50),
                Text = $"This function needs the {permissionCode} authorization.\r\nContinue?" };
            var ok = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(192, 72), Size = new Size(75, 26) };
            var cancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(273, 72), Size = new Size(75, 26) };
            Controls.AddRange(new Control[] { message, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
