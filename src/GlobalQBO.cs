/*
 * A lazily created singleton which, on first access, reads three ids from the database: an
 * employee matched by a fixed user name, the first inventory group returned, and the first
 * workstation of that group. Each id stays 0 when its lookup finds nothing. The workstation query
 * filters on the group id, so it must run after the group lookup. LoadQBOConfig loads the first
 * stored credential record, or creates one with every last-sync time set to now, then wraps it in
 * a view model exposed through QBCredentialVM.
 */
using EntityServices.ViewModels;
using RT2_5.Models;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using EntityServices.Services;
using EntityServices.DTO;
using RT_QbDesktopLink.Enums;

namespace RT_QbDesktopLink
{
    public sealed class GlobalQBO {

        /// <summary>
        /// Lazy&lt;T&gt; defaults to thread-safe execution and publication, so the constructor and
        /// its database queries run once, on the first read of Instance.
        /// </summary>
        private static readonly Lazy<GlobalQBO> lazy =
            new Lazy<GlobalQBO>(() => new GlobalQBO());

        public static GlobalQBO Instance => lazy.Value;

        /// <summary>
        /// Starting with an empty delegate lets SendMessage be raised without a null check even
        /// when nothing has subscribed.
        /// </summary>
        public event MainMessagePumpEvent SendMessage = delegate (MessagePumpSwitchEnum c, string e) { };

        public RT2_5.Models.QBCredential QBCredential;
        /// <summary>
        /// Stays null until LoadQBOConfig runs, and is replaced with a new view model on each call.
        /// </summary>
        public EntityServices.ViewModels.QBCredentialViewModel QBCredentialVM = null;

        private List<QB_CustomerMasterViewModel> _qbCustomers = new List<QB_CustomerMasterViewModel>();
        private NameValueCollection custData = new NameValueCollection();
        private NameValueCollection retData = new NameValueCollection();
        private NameValueCollection retQueryData = new NameValueCollection();
        private NameValueCollection retUpdateData = new NameValueCollection();

        private NameValueCollection vendData = new NameValueCollection();
        private StringBuilder ItemInfo = new StringBuilder();

        private long _employeeId = 0;
        private long _invGroupId = 0;
        private long _workstationId = 0;
        List<long> _badIdList = new List<long>();

        public GlobalQBO()
        {

            using (var _service = new EmployeeService())
            {
                IdeaBlade.Persistence.Rdb.RdbQuery rdbQuery =
                    new IdeaBlade.Persistence.Rdb.RdbQuery(typeof(Employee));

                rdbQuery.AddClause(EmployeeDataRow.UserNameEntityColumn, IdeaBlade.Persistence.EntityQueryOp.EQ, "rtadmin");

                // The null-conditional turns a null result list into a null employee, and
                // FirstOrDefault keeps only the first match when several share the user name.
                var employee = _service.ToEntityList(GlobalPM.Instance.PersistenceManager, EntityServices.Services.LoggingService.Instance,
                     rdbQuery, IdeaBlade.Persistence.QueryStrategy.Normal,
                    RT_QbDesktopLink.Properties.Settings.Default.LoggingLevel)?.FirstOrDefault();

                // Both a missing entity and a null entity leave _employeeId at 0.
                if (employee != null && !employee.IsNullEntity)
                {
                    _employeeId = employee.EmployeeId;
                }
            }


            using (var _service = new InvGroupService())
            {
                IdeaBlade.Persistence.Rdb.RdbQuery rdbQuery =
                    new IdeaBlade.Persistence.Rdb.RdbQuery(typeof(InvGroup));

                // With no clause added, whichever group the query returns first is used.
                var invGroup = _service.ToEntityList(GlobalPM.Instance.PersistenceManager, EntityServices.Services.LoggingService.Instance,
                     rdbQuery, IdeaBlade.Persistence.QueryStrategy.Normal,
                    RT_QbDesktopLink.Properties.Settings.Default.LoggingLevel)?.FirstOrDefault();

                if (invGroup != null && !invGroup.IsNullEntity)
                {
                    _invGroupId = invGroup.InvGroupId;
                }
            }

            using (var _service = new WorkstationService())
            {
                IdeaBlade.Persistence.Rdb.RdbQuery rdbQuery =
                    new IdeaBlade.Persistence.Rdb.RdbQuery(typeof(Workstation));

                // If no group was found, this filters on group id 0.
                rdbQuery.AddClause(WorkstationDataRow.InvGroupIdEntityColumn, IdeaBlade.Persistence.EntityQueryOp.EQ, _invGroupId);

                var workstation = _service.ToEntityList(GlobalPM.Instance.PersistenceManager, EntityServices.Services.LoggingService.Instance,
                     rdbQuery, IdeaBlade.Persistence.QueryStrategy.Normal,
                    RT_QbDesktopLink.Properties.Settings.Default.LoggingLevel)?.FirstOrDefault();

                if (workstation != null && !workstation.IsNullEntity)
                {
                    _workstationId = workstation.WorkstationId;
                }
            }
        }


        void LoadQBOConfig()
        {
            IdeaBlade.Persistence.QueryStrategy _strategy = IdeaBlade.Persistence.QueryStrategy.Normal;

            // When connected, the data source is queried before the cache; otherwise the normal
            // strategy is kept.
            if (GlobalPM.Instance.IsConnected)
            {
                _strategy = IdeaBlade.Persistence.QueryStrategy.DataSourceThenCache;
            }

            using (var _service = new QBCredentialService())
            {
                QbCredentialSearchDTO _dto = new QbCredentialSearchDTO(0);

                var _list = _service.SearchBy(GlobalPM.Instance.PersistenceManager, _dto,
                EntityServices.Services.LoggingService.Instance,
                _strategy, RT_QbDesktopLink.Properties.Settings.Default.LoggingLevel);

                // An empty or null result leaves QBCredential as it was, which may be a record
                // kept from an earlier call.
                if (_list != null && _list.Count > 0)
                {
                    QBCredential = _list.FirstOrDefault();

                }
            }

            // Covers both the first run, when the field is still null, and a null entity.
            if (QBCredential == null || QBCredential.IsNullEntity)
            {
                QBCredential = RT2_5.Models.QBCredential.Create(GlobalPM.Instance.PersistenceManager,
                    GlobalPM.Instance.CompanyCode, EntityServices.Services.LoggingService.Instance,
                    RT_QbDesktopLink.Properties.Settings.Default.LoggingLevel);

                // Each DateTime.Now call reads local time separately, so the five timestamps can
                // differ slightly.
                QBCredential.LastSyncArTime = DateTime.Now;
                QBCredential.LastSyncBillTime = DateTime.Now;
                QBCredential.LastSyncInvoiceTime = DateTime.Now;
                QBCredential.LastPaymentTime = DateTime.Now;
                QBCredential.LastBillPaymentTime = DateTime.Now;

            }
            QBCredentialVM = new QBCredentialViewModel(QBCredential);

        }
    }
}
