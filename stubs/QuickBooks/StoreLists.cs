// Stands in for the maker's QuickBooks wrapper: the list retrieves that also keep the store database's copy of
// the QuickBooks lists (QB_AccountMaster, QB_ItemMaster, QB_TaxCode), saved through the program's persistence
// manager (PersistenceManager.DefaultManager) for the company whose QuickBooks link uses the open company file.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using EntityServices.Services;
using IdeaBlade.Persistence;
using RT2_5.Models;

namespace QBDCls
{
    internal static class StoreLists
    {
        internal delegate void Merge(PersistenceManager pm, long company, DataTable rows, List<Entity> changed);

        internal static readonly Merge Accounts = (pm, company, rows, changed) =>
            Update(pm, rows, changed, pm.GetEntities<QB_AccountMaster>(QueryStrategy.Normal).Where(e => e.CompanyCode == company),
                e => e.QuickBookDId, () => QB_AccountMaster.Create(pm, company, LoggingService.Instance, null), (e, r) =>
                {
                    e.QuickBookDId = Text(r, "ListID");
                    e.Name = Text(r, "Name");
                    e.AccountType = Text(r, "AccountType");
                    e.AccountSubType = Text(r, "ParentAccount");
                    e.Active = (bool)r["IsActive"];
                });

        internal static readonly Merge Items = (pm, company, rows, changed) =>
            Update(pm, rows, changed, pm.GetEntities<QB_ItemMaster>(QueryStrategy.Normal).Where(e => e.CompanyCode == company),
                e => e.CustomerDId, () => Attach(pm, new QB_ItemMaster { CompanyCode = company }), (e, r) =>
                {
                    e.CustomerDId = Text(r, "ListID");
                    e.Name = Text(r, "Name");
                    e.ItemType = Text(r, "ItemType");
                });

        internal static readonly Merge TaxCodes = (pm, company, rows, changed) =>
            Update(pm, rows, changed, pm.GetEntities<QB_TaxCode>(QueryStrategy.Normal).Where(e => e.CompanyCode == company),
                e => e.CustomerDId, () => Attach(pm, new QB_TaxCode { CompanyCode = company }), (e, r) =>
                {
                    e.CustomerDId = e.QuickBookId = Text(r, "ListID");
                    e.Name = Text(r, "Name");
                });

        /// <summary>After a successful retrieve, adds the new list elements to the store and updates the changed ones.</summary>
        internal static NameValueCollection Save(NameValueCollection answer, Merge merge, DataTable rows)
        {
            if (answer["Status"]?.StartsWith(QBCompany.ErrorPrefix) != false) return answer;
            var pm = PersistenceManager.DefaultManager;
            try
            {
                if (pm == null) throw new InvalidOperationException("No store database is open.");
                var changed = new List<Entity>();
                merge(pm, CompanyCode(pm), rows, changed);
                var result = pm.SaveChanges(changed);
                answer["StoreStatus"] = result.Ok ? $"Saved {changed.Count} to the store" : "Store save failed: " + result.Exception?.Message;
            }
            catch (Exception ex)
            {
                answer["StoreStatus"] = "Store save failed: " + ex.Message;
            }
            return answer;
        }

        /// <summary>
        /// The store company the lists belong to: the one whose QuickBooks link (QBD_Config) names the open company
        /// file, else the only/first link, else the first company of the store.
        /// </summary>
        static long CompanyCode(PersistenceManager pm)
        {
            var links = pm.GetEntities<QBD_Config>(QueryStrategy.Normal);
            var link = links.FirstOrDefault(c => !string.IsNullOrWhiteSpace(c.Path) && SamePath(c.Path, QBCompany.FilePath)) ?? links.FirstOrDefault();
            return link?.CompanyCode ?? pm.GetEntities<CompanyInfo>(QueryStrategy.Normal).Select(c => c.CompanyCode).Where(c => c > 0).DefaultIfEmpty(0).First();
        }

        static bool SamePath(string a, string b)
        {
            try
            {
                return string.Equals(Path.GetFullPath(a), Path.GetFullPath(b), StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        static void Update<T>(PersistenceManager pm, DataTable rows, List<Entity> changed, IEnumerable<T> existing,
            Func<T, string> id, Func<T> create, Action<T, DataRow> set) where T : Entity
        {
            var list = existing.ToList();
            foreach (DataRow r in rows.Rows)
            {
                var e = list.FirstOrDefault(x => id(x) == Text(r, "ListID")) ?? create();
                set(e, r);
                if (e.RowState == DataRowState.Added || e.RowState == DataRowState.Modified) changed.Add(e);
            }
        }

        static T Attach<T>(PersistenceManager pm, T entity) where T : Entity
        {
            pm.AddEntity(entity);
            return entity;
        }

        static string Text(DataRow r, string column) => r[column]?.ToString() ?? string.Empty;
    }
}
