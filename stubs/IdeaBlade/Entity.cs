// Stand-in for IdeaBlade DevForce's entity base and its small companion types (IdeaBlade.Persistence).
// An entity is not a DataRow here: it keeps its column values by name, and the RT2_5 entity properties
// read and write them through GetColumnValue/SetColumnValue, so RowState keeps DevForce's meaning.
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;

namespace IdeaBlade.Persistence
{
    public abstract class Entity
    {
        internal Dictionary<string, object> Values = new Dictionary<string, object>();

        public DataRowState RowState { get; internal set; } = DataRowState.Detached;

        /// <summary>Real rows are never the null entity; queries answer a miss with no row at all.</summary>
        public bool IsNullEntity => false;

        public PersistenceManager PersistenceManager { get; internal set; }

        /// <summary>The key column; RT2_5 entities whose key is not "Id" override it.</summary>
        protected internal virtual string KeyName => "Id";

        public void RemoveFromManager() => PersistenceManager?.Detach(this);

        /// <summary>A new row is simply dropped; a stored row is deleted from the file by the next save.</summary>
        public void Delete()
        {
            if (RowState == DataRowState.Added) RemoveFromManager();
            else if (RowState != DataRowState.Detached) RowState = DataRowState.Deleted;
        }

        protected T GetColumnValue<T>([CallerMemberName] string column = null)
            => Values.TryGetValue(column, out var value) && value != null ? (T)value : default;

        /// <summary>Stores a value; only a real change makes an unchanged row Modified.</summary>
        protected void SetColumnValue<T>(T value, [CallerMemberName] string column = null)
        {
            if (Equals(GetColumnValue<T>(column), value)) return;
            Values[column] = value;
            if (RowState == DataRowState.Unchanged) RowState = DataRowState.Modified;
        }
    }

    public class EntityList<T> : List<T> where T : Entity
    {
        public EntityList()
        {
        }

        public EntityList(IEnumerable<T> items) : base(items)
        {
        }
    }

    /// <summary>A queryable column of an entity type (the XxxDataRow.YyyEntityColumn statics).</summary>
    public class EntityColumn
    {
        public EntityColumn(Type entityType, string columnName)
        {
            ColumnName = columnName;
            DataType = entityType.GetProperty(columnName).PropertyType;
        }

        public string ColumnName { get; }

        public Type DataType { get; }
    }

    /// <summary>A parent/child relation used to span queries; every table is local, so it carries nothing.</summary>
    public class EntityRelation
    {
    }

    public enum QueryStrategy
    {
        Normal,
        DataSourceThenCache,
        CacheOnly
    }

    public enum EntityQueryOp
    {
        EQ,
        GT,
        GE,
        LT,
        LE
    }

    public class SaveResult
    {
        public bool Ok { get; set; }

        public Exception Exception { get; set; }
    }

    public class PersistenceServerException : Exception
    {
        public PersistenceServerException(string message) : base(message)
        {
        }
    }

    /// <summary>Normal queries read the data file like DataSourceThenCache, so no executed query is remembered.</summary>
    public class QueryCache
    {
        public void Clear()
        {
        }
    }
}
