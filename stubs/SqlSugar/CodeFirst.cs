// Stand-in for SqlSugar: CodeFirst (tables from SugarTable/SugarColumn) and DbMaintenance (schema look-ups).

namespace SqlSugar
{
    public class CodeFirstProvider
    {
        private readonly SqlSugarClient _db;
        private int _stringDefaultLength = 255;

        public CodeFirstProvider(SqlSugarClient db)
        {
            _db = db;
        }

        /// <summary>Length of string columns that set none.</summary>
        public CodeFirstProvider SetStringDefaultLength(int length)
        {
            _stringDefaultLength = length;
            return this;
        }

        public void InitTables<T>() => InitTables(typeof(T));

        /// <summary>Creates each missing table and adds the columns an existing table lacks.</summary>
        public void InitTables(params Type[] entityTypes)
        {
            foreach (var type in entityTypes)
            {
                var entity = EntityInfo.Get(type);
                if (entity.Columns.Count == 0) continue;
                if (!_db.DbMaintenance.IsAnyTable(entity.DbTableName))
                    _db.Ado.ExecuteCommand(CreateTableSql(entity));
                else
                    AddMissingColumns(entity);
            }
        }

        private string CreateTableSql(EntityInfo entity)
        {
            var lines = entity.Columns.Select(ColumnSql).ToList();
            var keys = entity.PrimaryKeys;
            if (keys.Count > 0)
                lines.Add("PRIMARY KEY (" + string.Join(", ", keys.Select(k => ExpressionTranslator.Quote(k.DbColumnName))) + ")");
            else if (entity.Identity != null)
                lines.Add("KEY (" + ExpressionTranslator.Quote(entity.Identity.DbColumnName) + ")");
            var sql = "CREATE TABLE IF NOT EXISTS " + ExpressionTranslator.Quote(entity.DbTableName) + " (\n  " + string.Join(",\n  ", lines)
                      + "\n) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4";
            if (!string.IsNullOrEmpty(entity.TableDescription)) sql += " COMMENT=" + Literal(entity.TableDescription);
            return sql;
        }

        private void AddMissingColumns(EntityInfo entity)
        {
            var existing = new HashSet<string>(_db.Ado.SqlQuery<string>(
                "SELECT COLUMN_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @table",
                new SugarParameter("@table", entity.DbTableName)), StringComparer.OrdinalIgnoreCase);
            foreach (var column in entity.Columns.Where(c => !existing.Contains(c.DbColumnName)))
                _db.Ado.ExecuteCommand("ALTER TABLE " + ExpressionTranslator.Quote(entity.DbTableName) + " ADD COLUMN " + ColumnSql(column));
        }

        /// <summary>
        /// `name` type [NOT] NULL [DEFAULT ..] [AUTO_INCREMENT] [COMMENT ..]. Value-type columns are NOT NULL: numbers default to 0,
        /// dates to the current time (kept current on update too when the column is left out of both INSERT and UPDATE).
        /// </summary>
        private string ColumnSql(EntityColumnInfo c)
        {
            var clr = c.PropertyInfo.PropertyType;
            var underlying = Nullable.GetUnderlyingType(clr) ?? clr;
            var type = DataType(c, underlying);
            var sql = ExpressionTranslator.Quote(c.DbColumnName) + " " + type;
            var notNull = c.IsPrimarykey || c.IsIdentity || (!c.IsNullable && clr.IsValueType && Nullable.GetUnderlyingType(clr) == null);
            sql += notNull ? " NOT NULL" : " NULL";
            if (c.IsIdentity) sql += " AUTO_INCREMENT";
            else if (c.DefaultValue != null) sql += " DEFAULT " + Literal(c.DefaultValue);
            else if (notNull && !c.IsPrimarykey && (underlying.IsPrimitive || underlying.IsEnum || underlying == typeof(decimal))) sql += " DEFAULT 0";
            else if (notNull && !c.IsPrimarykey && underlying == typeof(DateTime))
                sql += c.IsOnlyIgnoreInsert && c.IsOnlyIgnoreUpdate ? " DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP" : " DEFAULT CURRENT_TIMESTAMP";
            if (!string.IsNullOrEmpty(c.ColumnDescription)) sql += " COMMENT " + Literal(c.ColumnDescription);
            return sql;
        }

        /// <summary>
        /// Strings with no Length that are not keys become longtext here, so SetStringDefaultLength
        /// only sets the length of key strings. SqlSugar applies that default length to every
        /// string column that sets none.
        /// </summary>
        private string DataType(EntityColumnInfo c, Type t)
        {
            if (!string.IsNullOrWhiteSpace(c.DataType))
            {
                if (c.DataType.Contains("(") || c.Length <= 0) return c.DataType;
                return c.DataType + "(" + c.Length + (c.DecimalDigits > 0 ? "," + c.DecimalDigits : "") + ")";
            }
            // Strings that set no length hold json, tickets and notes as well as names: only keys get a varchar.
            if (t == typeof(string))
                return c.Length > 0 || c.IsPrimarykey ? "varchar(" + (c.Length > 0 ? c.Length : _stringDefaultLength) + ")" : "longtext";
            if (t.IsEnum || t == typeof(int)) return "int";
            if (t == typeof(long)) return "bigint";
            if (t == typeof(short)) return "smallint";
            if (t == typeof(byte)) return "tinyint unsigned";
            if (t == typeof(sbyte)) return "tinyint";
            if (t == typeof(uint)) return "int unsigned";
            if (t == typeof(ulong)) return "bigint unsigned";
            if (t == typeof(ushort)) return "smallint unsigned";
            if (t == typeof(bool)) return "tinyint(1)";
            if (t == typeof(decimal)) return "decimal(" + (c.Length > 0 ? c.Length : 18) + "," + (c.DecimalDigits > 0 ? c.DecimalDigits : 4) + ")";
            if (t == typeof(double)) return "double";
            if (t == typeof(float)) return "float";
            if (t == typeof(DateTime) || t == typeof(DateTimeOffset)) return "datetime";
            if (t == typeof(DateOnly)) return "date";
            if (t == typeof(TimeSpan) || t == typeof(TimeOnly)) return "time";
            if (t == typeof(Guid)) return "char(36)";
            if (t == typeof(byte[])) return "longblob";
            if (t == typeof(char)) return "char(1)";
            return "text";
        }

        private static string Literal(string text) => "'" + text.Replace("\\", "\\\\").Replace("'", "''") + "'";
    }

    public class DbMaintenanceProvider
    {
        private readonly SqlSugarClient _db;

        public DbMaintenanceProvider(SqlSugarClient db)
        {
            _db = db;
        }

        /// <summary>
        /// isCache is ignored: information_schema is queried on every call. SqlSugar answers from a
        /// cached table list when isCache is true.
        /// </summary>
        public bool IsAnyTable(string tableName, bool isCache = true)
            => _db.Ado.GetInt("SELECT COUNT(1) FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @table",
                new SugarParameter("@table", tableName)) > 0;

        /// <summary>
        /// isCache is ignored here too, so every call runs the query, unlike SqlSugar's cached
        /// look-up.
        /// </summary>
        public bool IsAnyColumn(string tableName, string columnName, bool isCache = true)
            => _db.Ado.GetInt("SELECT COUNT(1) FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @table AND COLUMN_NAME = @column",
                new SugarParameter("@table", tableName), new SugarParameter("@column", columnName)) > 0;

        public bool TruncateTable(string tableName)
        {
            _db.Ado.ExecuteCommand("TRUNCATE TABLE " + ExpressionTranslator.Quote(tableName));
            return true;
        }

        public bool TruncateTable<T>() => TruncateTable(EntityInfo.Get(typeof(T)).DbTableName);
    }
}
