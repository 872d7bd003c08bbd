// Stand-in for the maker's AR audit helpers (RT2_5.Models.ArAuditParams / ArAuditUtility): recording a change
// of a customer's AR balance that is not a sale, as an ArAudit row added to the caller's manager.
using System;
using EntityServices.Models;
using EntityServices.Services;
using IdeaBlade.Persistence;

namespace RT2_5.Models
{
    public class ArAuditParams
    {
        internal readonly PersistenceManager Manager;
        internal readonly Customer Customer;
        internal readonly LoggingService Logger;
        internal readonly ExCoreInfo ExInfo;

        public ArAuditParams(PersistenceManager pm, Customer customer, LoggingService logger, ExCoreInfo exInfo)
        {
            Manager = pm;
            Customer = customer;
            Logger = logger;
            ExInfo = exInfo;
        }

        public decimal PaymentAmount { get; set; }
        public decimal ChargeAmount { get; set; }
        public long InvGroupId { get; set; }
        public long WorkstationId { get; set; }
        public long EmployeeId { get; set; }
        /// <summary>1 = a payment (lowers the balance), 2 = a surcharge (raises it).</summary>
        public int ArNonTransType { get; set; }
    }

    public static class ArAuditUtility
    {
        /// <summary>Adds an ArAudit row (not saved) whose ResultingBalance is the customer's balance less the payment plus the charge; the customer is left unchanged.</summary>
        public static ArAudit CreateArAuditRecord(ArAuditParams p)
        {
            var audit = new ArAudit
            {
                CustomerCode = p.Customer.CustomerCode,
                CreateDate = DateTime.Now,
                ArNonTransType = p.ArNonTransType,
                PaymentAmount = p.PaymentAmount,
                ChargeAmount = p.ChargeAmount,
                PreviousBalance = p.Customer.ARBalance,
                ResultingBalance = p.Customer.ARBalance - p.PaymentAmount + p.ChargeAmount,
                InvGroupId = p.InvGroupId,
                WorkstationId = p.WorkstationId,
                EmployeeId = p.EmployeeId
            };
            p.Manager.AddEntity(audit);
            p.Logger?.LogTrace(nameof(CreateArAuditRecord), $"Customer {audit.CustomerCode}: AR balance {audit.PreviousBalance} -> {audit.ResultingBalance}", p.ExInfo?.LoggingLevel);
            return audit;
        }
    }
}
