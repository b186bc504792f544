using NHibernate.Driver;

namespace Torritix.SupportAssist.Client.DataStore
{
    /// <summary>
    /// NHibernate driver for Microsoft.Data.Sqlite, which NHibernate has no driver of its own for.
    /// </summary>
    internal sealed class MicrosoftDataSqliteDriver : ReflectionBasedDriver
    {
        /// <summary>
        /// Creates the driver over the Microsoft.Data.Sqlite connection and command types.
        /// </summary>
        public MicrosoftDataSqliteDriver()
            : base("Microsoft.Data.Sqlite", "Microsoft.Data.Sqlite", "Microsoft.Data.Sqlite.SqliteConnection", "Microsoft.Data.Sqlite.SqliteCommand")
        {
        }

        /// <summary>
        /// Parameters are named in the SQL text.
        /// </summary>
        public override bool UseNamedPrefixInSql => true;

        /// <summary>
        /// Parameter names carry the prefix.
        /// </summary>
        public override bool UseNamedPrefixInParameter => true;

        /// <summary>
        /// Prefix of parameter names.
        /// </summary>
        public override string NamedPrefix => "@";

        /// <summary>
        /// A SQLite connection reads one result set at a time.
        /// </summary>
        public override bool SupportsMultipleOpenReaders => false;
    }
}
