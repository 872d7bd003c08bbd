// Stand-in for IdeaBlade DevForce's PersistenceManager (IdeaBlade.Persistence). The store database is one
// DataSet XML file with its schema (one table per entity type, one column per entity property), named by
// the connection of the first RdbKey when the manager is made. The manager keeps one instance per key
// per type (its cache); data-source queries read the file and merge it under the cache, where rows with
// pending changes win; saves write the pending rows into the file and accept them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using IdeaBlade.Persistence.Rdb;
using IdeaBlade.Util;

namespace IdeaBlade.Persistence
{
    public class PersistenceManager
    {
        private static readonly Dictionary<Type, PropertyInfo[]> ColumnsByType = new Dictionary<Type, PropertyInfo[]>();
        private readonly Dictionary<Type, Dictionary<object, Entity>> _cache = new Dictionary<Type, Dictionary<object, Entity>>();
        private readonly string _dataFile;

        /// <summary>dataSourceExtension names the remote application; every data source is the one file here.</summary>
        public PersistenceManager(bool shouldConnect, string dataSourceExtension)
        {
            _dataFile = Path.GetFullPath(IdeaBladeConfig.Instance.RdbKeys[0].Connection);
            IsConnected = shouldConnect;
            if (DefaultManager == null) DefaultManager = this;
        }

        public static PersistenceManager DefaultManager { get; set; }

        public bool IsConnected { get; private set; }

        public QueryCache QueryCache { get; } = new QueryCache();

        public void Disconnect() => IsConnected = false;

        public EntityList<T> GetEntities<T>(QueryStrategy strategy) where T : Entity => GetEntities<T>(null, strategy);

        /// <summary>Rows of T matching the query: read from the file (unless CacheOnly or disconnected) into the cache, then taken from the cache.</summary>
        public EntityList<T> GetEntities<T>(RdbQuery query, QueryStrategy strategy) where T : Entity
        {
            lock (_cache)
            {
                var rows = Rows(typeof(T));
                if (strategy != QueryStrategy.CacheOnly && IsConnected)
                    foreach (var stored in ReadFile(typeof(T)).Where(e => query == null || query.Matches(e)))
                    {
                        var key = KeyOf(stored);
                        if (!rows.TryGetValue(key, out var cached)) Attach(stored, key, DataRowState.Unchanged);
                        else if (cached.RowState == DataRowState.Unchanged) cached.Values = stored.Values;
                    }
                return new EntityList<T>(rows.Values.Where(e => e.RowState != DataRowState.Deleted && (query == null || query.Matches(e))).Cast<T>().ToList());
            }
        }

        /// <summary>Attaches a new row as Added, giving it the next key (highest in file and cache + 1) when its key is unset.</summary>
        public void AddEntity(Entity entity)
        {
            lock (_cache)
            {
                var type = entity.GetType();
                var keyColumn = Key(type);
                var key = keyColumn.GetValue(entity);
                if (key == null || Convert.ToInt64(key) == 0)
                {
                    var next = ReadFile(type).Concat(Rows(type).Values).Select(e => Convert.ToInt64(KeyOf(e) ?? 0L)).DefaultIfEmpty().Max() + 1;
                    entity.Values[keyColumn.Name] = key = ToType(next, keyColumn.PropertyType);
                }
                Attach(entity, key, DataRowState.Added);
            }
        }

        /// <summary>Drops the given rows from the cache (pending changes included); the file is not touched.</summary>
        public void RemoveEntities(IEnumerable entities)
        {
            if (entities == null) return;
            foreach (var entity in entities.OfType<Entity>().Where(e => e.PersistenceManager == this).ToList()) Detach(entity);
        }

        public SaveResult SaveChanges()
        {
            lock (_cache) return SaveChanges(_cache.Values.SelectMany(r => r.Values).ToList());
        }

        /// <summary>Writes the Added, Modified and Deleted rows among entities to the file, then accepts them.</summary>
        public SaveResult SaveChanges(IEnumerable<Entity> entities)
        {
            lock (_cache)
            {
                var pending = entities.Where(e => e != null && e.PersistenceManager == this &&
                    (e.RowState == DataRowState.Added || e.RowState == DataRowState.Modified || e.RowState == DataRowState.Deleted)).Distinct().ToList();
                if (pending.Count == 0) return new SaveResult { Ok = true };
                try
                {
                    if (!IsConnected) throw new PersistenceServerException("The persistence manager is not connected.");
                    var data = Load();
                    foreach (var entity in pending) Write(data, entity);
                    data.AcceptChanges();
                    Directory.CreateDirectory(Path.GetDirectoryName(_dataFile));
                    data.WriteXml(_dataFile, XmlWriteMode.WriteSchema);
                }
                catch (Exception ex)
                {
                    return new SaveResult { Ok = false, Exception = ex };
                }
                foreach (var entity in pending)
                {
                    if (entity.RowState == DataRowState.Deleted) Detach(entity);
                    else entity.RowState = DataRowState.Unchanged;
                }
                return new SaveResult { Ok = true };
            }
        }

        internal void Detach(Entity entity)
        {
            lock (_cache)
            {
                var rows = Rows(entity.GetType());
                var key = KeyOf(entity);
                if (key != null && rows.TryGetValue(key, out var cached) && cached == entity) rows.Remove(key);
                entity.RowState = DataRowState.Detached;
                entity.PersistenceManager = null;
            }
        }

        /// <summary>Converts a stored or given value to a column type (null, DBNull and blank text become null).</summary>
        internal static object ToType(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull || type.IsInstanceOfType(value)) return value is DBNull ? null : value;
            if (value is string text && type != typeof(string) && text.Trim().Length == 0) return null;
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>The entity's column properties, its key column first.</summary>
        internal static PropertyInfo[] Columns(Type type)
        {
            lock (ColumnsByType)
            {
                if (!ColumnsByType.TryGetValue(type, out var columns))
                {
                    var key = ((Entity)Activator.CreateInstance(type, true)).KeyName;
                    ColumnsByType[type] = columns = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .Where(p => p.DeclaringType != typeof(Entity) && p.CanWrite).OrderBy(p => p.Name != key).ToArray();
                }
                return columns;
            }
        }

        private static PropertyInfo Key(Type type) => Columns(type)[0];

        private static object KeyOf(Entity entity) => Key(entity.GetType()).GetValue(entity);

        private Dictionary<object, Entity> Rows(Type type)
        {
            if (!_cache.TryGetValue(type, out var rows)) _cache[type] = rows = new Dictionary<object, Entity>();
            return rows;
        }

        private void Attach(Entity entity, object key, DataRowState state)
        {
            entity.PersistenceManager = this;
            entity.RowState = state;
            Rows(entity.GetType())[key] = entity;
        }

        private DataSet Load()
        {
            var data = new DataSet("StoreData");
            if (File.Exists(_dataFile)) data.ReadXml(_dataFile);
            return data;
        }

        /// <summary>The stored rows of a type as detached entities, their values converted to the property types.</summary>
        private IEnumerable<Entity> ReadFile(Type type)
        {
            var table = Load().Tables[type.Name];
            if (table == null) yield break;
            foreach (DataRow row in table.Rows)
            {
                var entity = (Entity)Activator.CreateInstance(type, true);
                foreach (var column in Columns(type).Where(c => table.Columns.Contains(c.Name)))
                    entity.Values[column.Name] = ToType(row[column.Name], column.PropertyType);
                if (KeyOf(entity) == null) throw new PersistenceServerException($"A {type.Name} row in {_dataFile} has no {Key(type).Name}.");
                yield return entity;
            }
        }

        private static void Write(DataSet data, Entity entity)
        {
            var type = entity.GetType();
            var table = data.Tables[type.Name] ?? data.Tables.Add(type.Name);
            foreach (var column in Columns(type).Where(c => !table.Columns.Contains(c.Name)))
            {
                var added = table.Columns.Add(column.Name, Nullable.GetUnderlyingType(column.PropertyType) ?? column.PropertyType);
                if (added.DataType == typeof(DateTime)) added.DateTimeMode = DataSetDateTime.Unspecified;
            }
            var keyColumn = Key(type);
            var key = keyColumn.GetValue(entity);
            var row = table.Rows.Cast<DataRow>().FirstOrDefault(r => Equals(ToType(r[keyColumn.Name], keyColumn.PropertyType), key));
            if (entity.RowState == DataRowState.Deleted)
            {
                row?.Delete();
                return;
            }
            if (row == null) table.Rows.Add(row = table.NewRow());
            foreach (var column in Columns(type)) row[column.Name] = column.GetValue(entity) ?? DBNull.Value;
        }
    }
}
