// Stand-in for IdeaBlade DevForce's relational query (IdeaBlade.Persistence.Rdb.RdbQuery) and the paged
// query wrapper the services load customers through. Clauses are AND-ed; each value is converted to its
// column's type when added, so "12" or 0 compare with a long column and EQ null matches null.
using System;
using System.Collections.Generic;
using System.Linq;

namespace IdeaBlade.Persistence.Rdb
{
    public class RdbQuery
    {
        private static readonly object NoMatch = new object();
        private readonly List<Tuple<EntityColumn, EntityQueryOp, object>> _clauses = new List<Tuple<EntityColumn, EntityQueryOp, object>>();

        public RdbQuery(Type entityType)
        {
            EntityType = entityType;
        }

        public Type EntityType { get; }

        public void AddClause(EntityColumn column, EntityQueryOp op, object value)
        {
            object converted;
            try
            {
                converted = PersistenceManager.ToType(value, column.DataType);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
                converted = NoMatch; // a value the column can never hold matches no row
            }
            _clauses.Add(Tuple.Create(column, op, converted));
        }

        /// <summary>Related rows live in the same local file, so a span needs no extra fetch.</summary>
        public void AddSpan(EntityRelation relation)
        {
        }

        internal bool Matches(Entity entity) => _clauses.All(c => Test(entity.GetType().GetProperty(c.Item1.ColumnName).GetValue(entity), c.Item2, c.Item3));

        private static bool Test(object held, EntityQueryOp op, object value)
        {
            if (op == EntityQueryOp.EQ) return Equals(held, value);
            if (held == null || value == null || held.GetType() != value.GetType()) return false;
            var order = ((IComparable)held).CompareTo(value);
            return op == EntityQueryOp.GT ? order > 0 : op == EntityQueryOp.GE ? order >= 0 : op == EntityQueryOp.LT ? order < 0 : order <= 0;
        }
    }

    /// <summary>A query loaded in pages; every page comes from the one local file, so the services run Query whole.</summary>
    public class PagedRdbQuery
    {
        public PagedRdbQuery(RdbQuery query)
        {
            Query = query;
        }

        public RdbQuery Query { get; }

        public int PageSize { get; set; }

        public bool PagesShouldOverlap { get; set; }
    }
}
