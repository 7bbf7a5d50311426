// Stand-in for SqlSugar: entity mapping from SugarTable/SugarColumn, value conversion and reading rows into objects.
using System.Collections.Concurrent;
using System.Data.Common;
using System.Dynamic;
using System.Globalization;
using System.Reflection;
using MySqlConnector;

namespace SqlSugar
{
    /// <summary>
    /// EntityColumnInfo here holds only part of SqlSugar's column metadata; flags such as IsIgnore
    /// and IsJson are absent.
    /// </summary>
    public class EntityColumnInfo
    {
        public PropertyInfo PropertyInfo { get; set; }
        public string PropertyName { get; set; }
        public string DbColumnName { get; set; }
        public bool IsPrimarykey { get; set; }
        public bool IsIdentity { get; set; }
        public bool IsOnlyIgnoreInsert { get; set; }
        public bool IsOnlyIgnoreUpdate { get; set; }
        public bool IsNullable { get; set; }
        public string DataType { get; set; }
        public int Length { get; set; }
        public int DecimalDigits { get; set; }
        public string ColumnDescription { get; set; }
        public string DefaultValue { get; set; }

        public object GetValue(object entity) => PropertyInfo.GetValue(entity);
        public void SetValue(object entity, object value) => PropertyInfo.SetValue(entity, ValueConverter.Convert(value, PropertyInfo.PropertyType));
    }

    /// <summary>Table and columns of a class: table from [SugarTable] or the class name, columns from its public read/write properties.</summary>
    public class EntityInfo
    {
        private static readonly ConcurrentDictionary<Type, EntityInfo> Cache = new ConcurrentDictionary<Type, EntityInfo>();

        public Type Type { get; private set; }
        public string DbTableName { get; private set; }
        public string TableDescription { get; private set; }
        public List<EntityColumnInfo> Columns { get; private set; }
        public List<EntityColumnInfo> PrimaryKeys => Columns.Where(c => c.IsPrimarykey).ToList();
        public EntityColumnInfo Identity => Columns.FirstOrDefault(c => c.IsIdentity);

        public static EntityInfo Get(Type type) => Cache.GetOrAdd(type, Build);

        /// <summary>Column by property name, or by column name (any case).</summary>
        public EntityColumnInfo Find(string name)
            => Columns.FirstOrDefault(c => c.PropertyName == name)
               ?? Columns.FirstOrDefault(c => string.Equals(c.DbColumnName, name, StringComparison.OrdinalIgnoreCase))
               ?? Columns.FirstOrDefault(c => string.Equals(c.PropertyName, name, StringComparison.OrdinalIgnoreCase));

        public string ColumnName(string propertyName) => Find(propertyName)?.DbColumnName ?? propertyName;

        private static EntityInfo Build(Type type)
        {
            var table = type.GetCustomAttribute<SugarTable>(true);
            var info = new EntityInfo
            {
                Type = type,
                DbTableName = string.IsNullOrWhiteSpace(table?.TableName) ? type.Name : table.TableName,
                TableDescription = Optional<string>(table, "TableDescription"),
                Columns = new List<EntityColumnInfo>()
            };
            foreach (var prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!prop.CanRead || !prop.CanWrite || prop.GetSetMethod() == null || prop.GetIndexParameters().Length > 0) continue;
                var attr = prop.GetCustomAttribute<SugarColumn>(true);
                if (attr != null && attr.IsIgnore) continue;
                var dataType = Optional<string>(attr, "ColumnDataType");
                if (!ValueConverter.IsSimple(prop.PropertyType) && dataType == null) continue;
                if (info.Columns.Any(c => c.PropertyName == prop.Name)) continue; // hidden by a "new" property
                info.Columns.Add(new EntityColumnInfo
                {
                    PropertyInfo = prop,
                    PropertyName = prop.Name,
                    DbColumnName = string.IsNullOrWhiteSpace(attr?.ColumnName) ? prop.Name : attr.ColumnName,
                    IsPrimarykey = attr?.IsPrimaryKey ?? false,
                    IsIdentity = Optional<bool>(attr, "IsIdentity"),
                    IsOnlyIgnoreInsert = attr?.IsOnlyIgnoreInsert ?? false,
                    IsOnlyIgnoreUpdate = attr?.IsOnlyIgnoreUpdate ?? false,
                    IsNullable = Optional<bool>(attr, "IsNullable"),
                    DataType = dataType,
                    Length = Optional<int>(attr, "Length"),
                    DecimalDigits = Optional<int>(attr, "DecimalDigits"),
                    ColumnDescription = Optional<string>(attr, "ColumnDescription"),
                    DefaultValue = Optional<string>(attr, "DefaultValue")
                });
            }
            return info;
        }

        /// <summary>A mapping setting the attribute may carry (IsIdentity, Length, ...); default when it has no such property.</summary>
        private static T Optional<T>(Attribute attr, string name)
        {
            var value = attr?.GetType().GetProperty(name)?.GetValue(attr);
            return value is T t ? t : default;
        }
    }

    internal static class ValueConverter
    {
        public static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                   || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(byte[])
                   || type == typeof(DateOnly) || type == typeof(TimeOnly);
        }

        /// <summary>A CLR value as a command parameter: enums as numbers, null as DBNull.</summary>
        public static object ToDbValue(object value)
        {
            switch (value)
            {
                case null: return DBNull.Value;
                case Enum e: return System.Convert.ChangeType(e, Enum.GetUnderlyingType(e.GetType()));
                case char c: return c.ToString();
                default: return value;
            }
        }

        /// <summary>A database value as the given CLR type (NULL to default).</summary>
        public static object Convert(object value, Type type)
        {
            if (value == null || value is DBNull)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value)) return value;
            if (value is MySqlDateTime mdt) value = mdt.IsValidDateTime ? mdt.GetDateTime() : DateTime.MinValue;
            if (target == typeof(object)) return value;
            if (target.IsEnum)
                return value is string s ? Enum.Parse(target, s, true) : Enum.ToObject(target, System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (target == typeof(string))
                return value is DateTime dt ? dt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
                    : value is byte[] bytes ? System.Text.Encoding.UTF8.GetString(bytes)
                    : System.Convert.ToString(value, CultureInfo.InvariantCulture);
            if (target == typeof(Guid)) return value is byte[] g ? new Guid(g) : Guid.Parse(value.ToString());
            if (target == typeof(bool) && value is string b) return b == "1" || bool.TryParse(b, out var parsed) && parsed;
            if (target == typeof(DateTimeOffset) && value is DateTime d) return new DateTimeOffset(d);
            if (target == typeof(DateOnly) && value is DateTime d2) return DateOnly.FromDateTime(d2);
            if (target == typeof(TimeOnly) && value is TimeSpan ts) return TimeOnly.FromTimeSpan(ts);
            if (target == typeof(TimeSpan) && value is string tss) return TimeSpan.Parse(tss, CultureInfo.InvariantCulture);
            return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Reads result rows into T: a simple type from the first column, an entity/DTO by column or property names, a constructor-only type (anonymous) by parameter names, object as ExpandoObject.</summary>
    internal static class RowReader
    {
        public static async Task<List<T>> ReadAll<T>(DbDataReader reader, bool isAsync)
        {
            var list = new List<T>();
            var read = Create<T>(reader);
            while (isAsync ? await reader.ReadAsync() : reader.Read())
                list.Add(read(reader));
            return list;
        }

        private static Func<DbDataReader, T> Create<T>(DbDataReader reader)
        {
            var type = typeof(T);
            var names = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
            if (ValueConverter.IsSimple(type))
                return r => (T)ValueConverter.Convert(r.GetValue(0), type);
            if (type == typeof(object) || type == typeof(ExpandoObject))
                return r =>
                {
                    IDictionary<string, object> row = new ExpandoObject();
                    for (var i = 0; i < names.Length; i++) row[names[i]] = r.IsDBNull(i) ? null : r.GetValue(i);
                    return (T)(object)row;
                };
            if (type.GetConstructor(Type.EmptyTypes) == null)
            {
                var ctor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
                var ps = ctor.GetParameters();
                var ordinals = ps.Select(p => Array.FindIndex(names, n => string.Equals(n, p.Name, StringComparison.OrdinalIgnoreCase))).ToArray();
                return r => (T)ctor.Invoke(ps.Select((p, i) => ValueConverter.Convert(ordinals[i] < 0 ? null : r.GetValue(ordinals[i]), p.ParameterType)).ToArray());
            }
            var entity = EntityInfo.Get(type);
            var setters = new List<(int ordinal, PropertyInfo prop)>();
            for (var i = 0; i < names.Length; i++)
            {
                var prop = entity.Find(names[i])?.PropertyInfo
                           ?? type.GetProperties().FirstOrDefault(p => string.Equals(p.Name, names[i], StringComparison.OrdinalIgnoreCase));
                if (prop != null && prop.CanWrite && prop.GetSetMethod() != null && setters.All(s => s.prop != prop))
                    setters.Add((i, prop));
            }
            return r =>
            {
                var item = Activator.CreateInstance<T>();
                foreach (var (ordinal, prop) in setters)
                    prop.SetValue(item, ValueConverter.Convert(r.GetValue(ordinal), prop.PropertyType));
                return item;
            };
        }
    }
}
