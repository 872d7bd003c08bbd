// Stand-ins for the maker's generated entities of the store's own tables (RT2_5.Models: Customer, Vendor,
// CompanyInfo, InvGroup, AppPermission, Employee, Workstation, ArAudit) and EntityRelations, with only the
// columns and EntityColumn statics the program uses.
using System;
using IdeaBlade.Persistence;

namespace RT2_5.Models
{
    /// <summary>A store customer, keyed by its customer code.</summary>
    public class Customer : Entity
    {
        protected internal override string KeyName => nameof(CustomerCode);

        public long CustomerCode { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public decimal ARBalance { get => GetColumnValue<decimal>(); set => SetColumnValue(value); }
    }

    public class Vendor : Entity
    {
        public long Id { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public string Name { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string ContactName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Phone { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Fax { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Notes { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Email { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Address1 { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Address2 { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string City { get => GetColumnValue<string>(); set => SetColumnValue(value); }
        public string Zip { get => GetColumnValue<string>(); set => SetColumnValue(value); }
    }

    public abstract class CompanyInfoDataRow : Entity
    {
        public static readonly EntityColumn CompanyCodeEntityColumn = new EntityColumn(typeof(CompanyInfo), "CompanyCode");
    }

    public class CompanyInfo : CompanyInfoDataRow
    {
        protected internal override string KeyName => nameof(CompanyCode);

        public long CompanyCode { get => GetColumnValue<long>(); set => SetColumnValue(value); }
    }

    public abstract class InvGroupDataRow : Entity
    {
        public static readonly EntityColumn DisplayNameEntityColumn = new EntityColumn(typeof(InvGroup), "DisplayName");
        public static readonly EntityColumn InvGroupIdEntityColumn = new EntityColumn(typeof(InvGroup), "InvGroupId");
    }

    /// <summary>An inventory group (store).</summary>
    public class InvGroup : InvGroupDataRow
    {
        protected internal override string KeyName => nameof(InvGroupId);

        public long InvGroupId { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public string DisplayName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
    }

    public class AppPermission : Entity
    {
        public long Id { get => GetColumnValue<long>(); set => SetColumnValue(value); }
    }

    public class EntityRelations
    {
        public static readonly EntityRelation AppPermission_SecurityGroupPermission = new EntityRelation();
    }

    public abstract class EmployeeDataRow : Entity
    {
        public static readonly EntityColumn UserNameEntityColumn = new EntityColumn(typeof(Employee), "UserName");
    }

    public class Employee : EmployeeDataRow
    {
        protected internal override string KeyName => nameof(EmployeeId);

        public long EmployeeId { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public string UserName { get => GetColumnValue<string>(); set => SetColumnValue(value); }
    }

    public abstract class WorkstationDataRow : Entity
    {
        public static readonly EntityColumn InvGroupIdEntityColumn = new EntityColumn(typeof(Workstation), "InvGroupId");
    }

    public class Workstation : WorkstationDataRow
    {
        protected internal override string KeyName => nameof(WorkstationId);

        public long WorkstationId { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long InvGroupId { get => GetColumnValue<long>(); set => SetColumnValue(value); }
    }

    /// <summary>One change of a customer's AR balance outside a sale (ArNonTransType 1 = payment, 2 = surcharge).</summary>
    public class ArAudit : Entity
    {
        public long Id { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long CustomerCode { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public DateTime CreateDate { get => GetColumnValue<DateTime>(); set => SetColumnValue(value); }
        public int ArNonTransType { get => GetColumnValue<int>(); set => SetColumnValue(value); }
        public decimal PaymentAmount { get => GetColumnValue<decimal>(); set => SetColumnValue(value); }
        public decimal ChargeAmount { get => GetColumnValue<decimal>(); set => SetColumnValue(value); }
        public decimal PreviousBalance { get => GetColumnValue<decimal>(); set => SetColumnValue(value); }
        public decimal ResultingBalance { get => GetColumnValue<decimal>(); set => SetColumnValue(value); }
        public long InvGroupId { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long WorkstationId { get => GetColumnValue<long>(); set => SetColumnValue(value); }
        public long EmployeeId { get => GetColumnValue<long>(); set => SetColumnValue(value); }
    }
}
