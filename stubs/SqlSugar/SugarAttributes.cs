// Stand-in for SqlSugar's mapping attributes (the ORM is not served): the table and column attributes the entities set.
namespace SqlSugar
{
    /// <summary>
    /// Maps an entity class to its database table.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class SugarTable : Attribute
    {
        public SugarTable()
        {
        }

        public SugarTable(string tableName)
        {
            TableName = tableName;
        }

        /// <summary>
        /// Table name in the database.
        /// </summary>
        public string TableName { get; set; }
    }

    /// <summary>
    /// Maps an entity property to its column, or keeps it out of the table.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class SugarColumn : Attribute
    {
        /// <summary>
        /// Column name in the database.
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// The column is (part of) the primary key.
        /// </summary>
        public bool IsPrimaryKey { get; set; }

        /// <summary>
        /// The property has no column: never read, inserted or updated.
        /// </summary>
        public bool IsIgnore { get; set; }

        /// <summary>
        /// The column is left out of INSERT statements.
        /// </summary>
        public bool IsOnlyIgnoreInsert { get; set; }

        /// <summary>
        /// The column is left out of UPDATE statements.
        /// </summary>
        public bool IsOnlyIgnoreUpdate { get; set; }
    }
}
