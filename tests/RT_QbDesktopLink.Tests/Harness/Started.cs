using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DevExpress.XtraEditors;
using EntityServices.Services;
using IdeaBlade.Persistence;
using IdeaBlade.Persistence.Rdb;
using QBDCls;
using RT2_5.Models;
using RT2_5.Models.Unmapped;
using RT_QbDesktopLink.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RT_QbDesktopLink.Tests
{
    /// <summary>
    /// Behind the licence: what a passed startup leaves behind, made the way MainForm_Load makes it for a
    /// LAN licence. A copy of TestData's store file and company file goes into a fresh folder; the
    /// persistence manager is opened on the store file by InitializePersistanceManager, the company and
    /// inventory group are looked up as Load looks them up, the configuration's company file is pointed at
    /// the copy, and Load's last steps run, LoadQBDConfig and LogStartupDone among them, ending loaded. The
    /// rows a test's job reads are added by the test before that.
    /// </summary>
    internal sealed class Started : IDisposable
    {
        public readonly string Folder;
        public readonly string StoreFile;
        public readonly string CompanyFile;
        public readonly MainForm Form;

        public Started(Action<PersistenceManager> storeRows = null)
        {
            Folder = Path.Combine(Path.GetTempPath(), "rtqb-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            StoreFile = CopyTestData("StoreData.xml");
            CompanyFile = CopyTestData("QBCompany.xml");
            Settings.Default.Reset();
            HelpClass.CloseAllSessions();

            Form = new MainForm();
            var outcome = (StartupResult)Call("InitializePersistanceManager", StoreFile, true, string.Empty);
            Assert.True(outcome.Continue, outcome.Log);
            PersistenceManager.DefaultManager = Pm;

            Pm.GetEntities<QBD_Config>(QueryStrategy.DataSourceThenCache).Single().Path = CompanyFile;
            storeRows?.Invoke(Pm);
            Assert.True(Pm.SaveChanges().Ok);

            GlobalPM.Instance.CompanyInfo = First<CompanyInfo>(CompanyInfoDataRow.CompanyCodeEntityColumn, EntityQueryOp.GT, 0);
            GlobalPM.Instance.InvGroup = First<InvGroup>(InvGroupDataRow.DisplayNameEntityColumn, EntityQueryOp.EQ, "Main Street");

            // Load's remaining steps, as Load runs them: a step that throws fails the test, as it would leave Load undone.
            Field<CheckEdit>(Form, "chkEnabledHours").Checked = Settings.Default.UseEnabledHours;
            Field<LookUpEdit>(Form, "lookupEnabledStart").EditValue = Settings.Default.EnabledHoursStart;
            Field<LookUpEdit>(Form, "lookupEnabledEnd").EditValue = Settings.Default.EnabledHoursEnd;
            Field<SpinEdit>(Form, "spinInterval").Value = Settings.Default.SyncIntervalMinutes;
            Call("SetSyncInterval");
            Call("LoadQBDConfig");
            Call("LogStartupDone");
            typeof(MainForm).GetField("_loadDone", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Form, true);
        }

        public PersistenceManager Pm => GlobalPM.Instance.PersistenceManager;

        public QBD_Config Config => GlobalQB.Instance.QbCredential;

        /// <summary>Runs a private member of the main window, as its own handlers do.</summary>
        public object Call(string method, params object[] args) => Invoke(Form, method, args);

        public static object Invoke(object target, string method, params object[] args)
        {
            var found = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Single(m => m.Name == method && m.GetParameters().Length == args.Length);
            try
            {
                return found.Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        /// <summary>A private field of an object (the forms keep their state in fields).</summary>
        public static T Field<T>(object target, string name) =>
            (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

        /// <summary>The rows of T in the store file as a fresh manager reads them.</summary>
        public EntityList<T> Saved<T>() where T : Entity
        {
            IdeaBlade.Util.IdeaBladeConfig.Instance.RdbKeys.First().Connection = StoreFile;
            return new PersistenceManager(true, string.Empty).GetEntities<T>(QueryStrategy.DataSourceThenCache);
        }

        public void Dispose()
        {
            HelpClass.CloseAllSessions();
            Form.Dispose();
        }

        private T First<T>(EntityColumn column, EntityQueryOp op, object value) where T : Entity
        {
            var query = new RdbQuery(typeof(T));
            query.AddClause(column, op, value);
            return Pm.GetEntities<T>(query, GlobalPM.Instance.GetQueryStrategy()).FirstOrDefault();
        }

        private string CopyTestData(string name)
        {
            var target = Path.Combine(Folder, name);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData", name), target);
            return target;
        }
    }
}
