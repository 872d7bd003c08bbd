// Stand-in for the maker's EntityServices tier: the entity services. They read through the caller's
// PersistenceManager: ToEntityList runs the caller's query, SearchBy filters the entity by every
// property of the DTO the caller set (company code 0 = every company, a date range bounds the
// entity's own date column, both ends inclusive, an unset end is open). Nothing here saves.
using System;
using System.Linq;
using EntityServices.DTO;
using EntityServices.ViewModels;
using IdeaBlade.Persistence;
using IdeaBlade.Persistence.Rdb;
using RT2_5.Models;

namespace EntityServices.Services
{
    public abstract class EntityService<T> : IDisposable where T : Entity
    {
        public EntityList<T> ToEntityList(PersistenceManager pm, LoggingService logger, RdbQuery query, QueryStrategy strategy, string loggingLevel)
            => pm.GetEntities<T>(query, strategy);

        /// <summary>Every page of the query at once (the whole result is one page here).</summary>
        public EntityList<T> ToEntityListPaged(PersistenceManager pm, LoggingService logger, PagedRdbQuery query, QueryStrategy strategy, string loggingLevel)
            => pm.GetEntities<T>(query.Query, strategy);

        public void Dispose() { }

        protected static EntityList<T> Where(PersistenceManager pm, QueryStrategy strategy, Func<T, bool> match)
        {
            var list = new EntityList<T>();
            list.AddRange(pm.GetEntities<T>(strategy).Where(match));
            return list;
        }

        protected static bool InRange(DateTime? value, DateTime? start, DateTime? end) => (start == null || value >= start) && (end == null || value <= end);

        protected static bool Is(string wanted, string value) => wanted == null || wanted == value;
    }

    public class AppPermissionService : EntityService<AppPermission> { }
    public class CompanyInfoService : EntityService<CompanyInfo> { }
    public class CustomerService : EntityService<Customer> { }
    public class EmployeeService : EntityService<Employee> { }
    public class InvGroupService : EntityService<InvGroup> { }
    public class WorkstationService : EntityService<Workstation> { }
    public class VendorService : EntityService<Vendor> { }
    public class viewCustomerPrimaryDetailService : EntityService<viewCustomerPrimaryDetail> { }

    public class QB_CustomerMasterService : EntityService<QB_CustomerMaster>
    {
        public EntityList<QB_CustomerMaster> SearchBy(PersistenceManager pm, QB_CustomerMasterSearchDTO dto, LoggingService logger, QueryStrategy strategy, string loggingLevel)
            => Where(pm, strategy, e => dto.IsCompany(e.CompanyCode) && Is(dto.CustomerDid, e.CustomerDId));

        /// <summary>The customer whose key (CustomerId) is id, or null.</summary>
        public QB_CustomerMaster GetById(PersistenceManager pm, long id, LoggingService logger, QueryStrategy strategy, string loggingLevel)
            => pm.GetEntities<QB_CustomerMaster>(strategy).FirstOrDefault(e => e.CustomerId == id);
    }

    public class QB_VendorMasterService : EntityService<QB_VendorMaster>
    {
        public EntityList<QB_VendorMaster> SearchBy(PersistenceManager pm, QB_VendorMasterSearchDTO dto, LoggingService logger, QueryStrategy strategy, string loggingLevel)
            => Where(pm, strategy, e => dto.IsCompany(e.CompanyCode) && (!dto.ExcludeInactive || e.Active == true));
    }

    public class QB_ItemMasterService : EntityService<QB_ItemMaster>
    {
        public EntityList<QB_ItemMaster> SearchBy(PersistenceManager pm, QB_ItemMasterSearchDTO dto, LoggingService logger, QueryStrategy strategy, string loggingLevel)
            => Where(pm, strategy, e => dto.IsCompany(e.CompanyCode) && Is(dto.ItemType, e.ItemType));
    }

    public class QB_AccountMasterService : EntityService<QB_AccountMaster>
    {
        public EntityList<QB_AccountMaster> SearchBy(PersistenceManager pm, QB_AccountMasterSearchDTO dto, LoggingService logger, QueryStrategy strategy, string loggingLevel)
            => Where(pm, strategy, e => dto.IsCompany(e.CompanyCode));
    }

    public class QB_TaxCodeService : EntityService<QB_TaxCode>
    {
        public EntityList<QB_TaxCode> SearchBy(PersistenceManager pm, QB_TaxCodeSearchDTO dto, LoggingService logger, QueryStrategy strategy, string loggingLevel)
            => Where(pm, strategy, e => dto.IsCompany(e.CompanyCode));
    }

    public class QB_ClassMasterService : EntityService<QB_ClassMaster>
    {
        public EntityList<QB_ClassMaster> SearchBy(PersistenceManager pm, QB_ClassMasterSearchDTO dto, LoggingService logger, QueryStrategy strategy, string loggingLevel)
            => Where(pm, strategy, e => dto.IsCompany(e.CompanyCode));
    }

    public class QB_PaymentService : EntityService<QB_Payment>
    {
        public EntityList<QB_Payment> SearchBy(PersistenceManager pm, QB_PaymentSearchDTO dto, LoggingService logger, QueryStrategy strategy, string loggingLevel)
            => Where(pm, strategy, e => dto.IsCompany(e.CompanyCode) && InRange(e.CreateDate, dto.CreateDate_start, null));
    }

    public class QB_UnPaidInvoiceService : EntityService<QB_UnPaidInvoice>
    {
        public EntityList<QB_UnPaidInvoice> SearchBy(PersistenceManager pm, QB_UnPaidInvoiceSearchDTO dto, LoggingService logger, QueryStrategy strategy, string loggingLevel)
            => Where(pm, strategy, e => dto.IsCompany(e.CompanyCode));
    }

    public class QB_SyncHistoryService : EntityService<QB_SyncHistory>
    {
        public EntityList<QB_SyncHistory> SearchBy(PersistenceManager pm, QB_SyncHistorySearchDTO dto, LoggingService logger, QueryStrategy strategy, string loggingLevel)
            => Where(pm, strategy, e => dto.IsCompany(e.CompanyCode) && Is(dto.Type, e.Type) && Is(dto.PkId, e.PkId)
                && (!dto.SyncAmountSet || (decimal?)e.SyncAmount == dto.SyncAmount)
                && InRange(e.CreateDate, dto.CreateDate_Start, dto.CreateDate_End));
    }

    public class QB_ErrorLogService : EntityService<QB_ErrorLog>
    {
        public EntityList<QB_ErrorLog> SearchBy(PersistenceManager pm, QB_ErrorLogSearchDTO dto, LoggingService logger, QueryStrategy strategy, string loggingLevel)
            => Where(pm, strategy, e => dto.IsCompany(e.CompanyCode) && InRange(e.Date, dto.Date_Start, dto.Date_End));
    }

    public class QBD_ConfigService : EntityService<QBD_Config>
    {
        public EntityList<QBD_Config> SearchBy(PersistenceManager pm, QBD_ConfigSearchDTO dto, LoggingService logger, QueryStrategy strategy, string loggingLevel)
            => Where(pm, strategy, e => dto.IsCompany(e.CompanyCode));
    }

    public class QBCredentialService : EntityService<QBCredential>
    {
        public EntityList<QBCredential> SearchBy(PersistenceManager pm, QbCredentialSearchDTO dto, LoggingService logger, QueryStrategy strategy, string loggingLevel)
            => Where(pm, strategy, e => dto.IsCompany(e.CompanyCode));
    }

    /// <summary>Receivings by receive time; InvoiceNumModifyDate_Start bounds the invoice-number change date.</summary>
    public class viewQuickBooksReceivingService : EntityService<viewQuickBooksReceiving>
    {
        public EntityList<viewQuickBooksReceiving> SearchBy(PersistenceManager pm, viewQuickBooksReceivingSearchDTO dto, LoggingService logger, QueryStrategy strategy, string loggingLevel)
            => Where(pm, strategy, e => dto.IsCompany(e.CompanyCode) && InRange(e.ReceiveDateTime, dto.DateRangeStart, dto.DateRangeEnd)
                && InRange(e.InvoiceNumModifyDate, dto.InvoiceNumModifyDate_Start, null));
    }

    public class viewQuickBooksReceivingPaymentService : EntityService<viewQuickBooksReceivingPayment>
    {
        public EntityList<viewQuickBooksReceivingPayment> SearchBy(PersistenceManager pm, viewQuickBooksReceivingPaymentSearchDTO dto, LoggingService logger, QueryStrategy strategy, string loggingLevel)
            => Where(pm, strategy, e => dto.IsCompany(e.CompanyCode) && InRange(e.PaymentTimeStamp, dto.PaymentTimeStamp_start, dto.PaymentTimeStamp_end));
    }

    /// <summary>Summaries by their day, the view's EndDate text read as a date.</summary>
    public class viewQuickBooksStoreDailySummaryService : EntityService<viewQuickBooksStoreDailySummary>
    {
        public EntityList<viewQuickBooksStoreDailySummary> SearchBy(PersistenceManager pm, viewQuickBooksStoreDailySummarySearchDTO dto, LoggingService logger, QueryStrategy strategy, string loggingLevel)
            => Where(pm, strategy, e => dto.IsCompany(e.CompanyCode) && InRange(viewQuickBooksStoreDailySummaryViewModel.ParseDate(e.EndDate), dto.DateRangeStart, dto.DateRangeEnd));
    }

    public class viewQuickBooksTenderService : EntityService<viewQuickBooksTender>
    {
        public EntityList<viewQuickBooksTender> SearchBy(PersistenceManager pm, viewQuickBooksTenderSearchDTO dto, LoggingService logger, QueryStrategy strategy, string loggingLevel)
            => Where(pm, strategy, e => dto.IsCompany(e.CompanyCode) && InRange(e.TenderTimeStamp, dto.DateRangeStart, dto.DateRangeEnd));
    }

    /// <summary>AR activity by its transaction date (EndDate).</summary>
    public class viewQuickBooksCustomerArService : EntityService<viewQuickBooksCustomerAr>
    {
        public EntityList<viewQuickBooksCustomerAr> SearchBy(PersistenceManager pm, viewQuickBooksCustomerArSearchDTO dto, LoggingService logger, QueryStrategy strategy, string loggingLevel)
            => Where(pm, strategy, e => dto.IsCompany(e.CompanyCode) && InRange(e.EndDate, dto.DateRangeStart, dto.DateRangeEnd));
    }

    /// <summary>Reads the sales-order AR view with the AR search DTO.</summary>
    public class viewQuickBooksCustomerArSalesOrderService : EntityService<viewQuickBooksCustomerArSalesOrder>
    {
        public EntityList<viewQuickBooksCustomerArSalesOrder> SearchBy(PersistenceManager pm, viewQuickBooksCustomerArSearchDTO dto, LoggingService logger, QueryStrategy strategy, string loggingLevel)
            => Where(pm, strategy, e => dto.IsCompany(e.CompanyCode) && InRange(e.EndDate, dto.DateRangeStart, dto.DateRangeEnd));
    }

    public class viewQuickBooksCustomerArVoidsService : EntityService<viewQuickBooksCustomerArVoids>
    {
        public EntityList<viewQuickBooksCustomerArVoids> SearchBy(PersistenceManager pm, viewQuickBooksCustomerArVoidsSearchDTO dto, LoggingService logger, QueryStrategy strategy, string loggingLevel)
            => Where(pm, strategy, e => dto.IsCompany(e.CompanyCode) && InRange(e.EndDate, dto.DateRangeStart, dto.DateRangeEnd));
    }
}
