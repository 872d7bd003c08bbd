/*
 * Shows the main window and expects Load, on the licence refusal, to show only that message, keep
 * the global persistence manager unchanged and leave _loadDone false.
 */
using System.Linq;
using Xunit;

namespace RT_QbDesktopLink.Tests
{
    public class StartTests
    {
        [Fact]
        public void LoadStopsAtTheLicenceRefusal()
        {
            var managerBefore = GlobalPM.Instance.PersistenceManager;
            using (var form = new MainForm())
            {
                var messages = Ui.Run(() => form.Show());

                Assert.Equal(new[] { "The licence could not be validated. QB Desktop Link will close." }, messages);
                Assert.Same(managerBefore, GlobalPM.Instance.PersistenceManager);
                Assert.False(Started.Field<bool>(form, "_loadDone"));
            }
        }
    }
}
