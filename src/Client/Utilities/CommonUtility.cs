namespace Torritix.SupportAssist.Client.Utilities
{
    /// <summary>
    /// Kind of ALTER TABLE command.
    /// </summary>
    public enum AlterSqlCommandType
    {
        /// <summary>
        /// Adds a column.
        /// </summary>
        ADD
    }

    /// <summary>
    /// SQLite data type of an altered column.
    /// </summary>
    public enum AlterSqlDataType
    {
        /// <summary>
        /// Integer column.
        /// </summary>
        INTEGER
    }

    /// <summary>
    /// Common helpers for the client.
    /// </summary>
    public static class CommonUtility
    {
        /// <summary>
        /// SQLite ALTER TABLE statement for the given table and column, e.g. "ALTER TABLE
        /// FileUploadDetails ADD COLUMN RetryCount INTEGER NOT NULL DEFAULT 0"; the column is NOT
        /// NULL with default 0, so existing rows get 0. Identifiers are inserted as given, so they
        /// must not come from untrusted input.
        /// </summary>
        public static string GenerateAlterSqlQuery(string table, string column, AlterSqlCommandType commandType, AlterSqlDataType dataType)
        {
            return $"ALTER TABLE {table} {commandType} COLUMN {column} {dataType} NOT NULL DEFAULT 0";
        }
    }
}
