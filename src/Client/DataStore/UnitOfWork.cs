using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using Microsoft.Data.Sqlite;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Dialect;
using NHibernate.Tool.hbm2ddl;
using System;
using System.IO;
using System.Threading;

namespace Torritix.SupportAssist.Client.DataStore
{
    /// <summary>
    /// NHibernate unit of work over a SQLite file, mapped with the FluentNHibernate class maps of
    /// T's assembly. A relative file path resolves against the process's current directory. A
    /// missing file is created with its tables; an existing file is opened as it is, without
    /// schema changes. Each thread has its own session and transaction.
    /// </summary>
    public class UnitOfWork<T> : IUnitOfWork<T>
    {
        /// <summary>
        /// Session factory of the data store, built once per instance.
        /// </summary>
        private readonly ISessionFactory _sessionFactory;

        /// <summary>
        /// Session of the calling thread's current transaction.
        /// </summary>
        private readonly ThreadLocal<ISession> _session = new ThreadLocal<ISession>();

        /// <summary>
        /// Opens the SQLite data store at the given path, creating it with its tables if it does
        /// not exist; showSql logs the executed SQL.
        /// </summary>
        public UnitOfWork(string dbFilePath, bool showSql)
        {
            string fullPath = Path.GetFullPath(dbFilePath);
            SQLiteConfiguration database = SQLiteConfiguration.Standard
                .Driver<MicrosoftDataSqliteDriver>()
                .Dialect<SQLiteDialect>()
                .ConnectionString(new SqliteConnectionStringBuilder { DataSource = fullPath }.ToString());
            if (showSql)
            {
                database.ShowSql();
            }

            Configuration configuration = Fluently.Configure()
                .Database(database)
                .Mappings(m => m.FluentMappings.AddFromAssembly(typeof(T).Assembly))
                .BuildConfiguration();
            configuration.SetProperty(NHibernate.Cfg.Environment.Hbm2ddlKeyWords, "none");
            if (!File.Exists(fullPath))
            {
                new SchemaExport(configuration).Create(false, true);
            }
            _sessionFactory = configuration.BuildSessionFactory();
        }

        /// <summary>
        /// Opens a session on the calling thread and begins a transaction in it; a session left
        /// open on this thread is closed first.
        /// </summary>
        public void BeginTransaction()
        {
            CloseSession();
            _session.Value = _sessionFactory.OpenSession();
            _session.Value.BeginTransaction();
        }

        /// <summary>
        /// Commits the calling thread's transaction, flushing changed entities, and closes its
        /// session.
        /// </summary>
        public void CommitTransaction()
        {
            try
            {
                CurrentSession.GetCurrentTransaction().Commit();
            }
            finally
            {
                CloseSession();
            }
        }

        /// <summary>
        /// Rolls back the calling thread's transaction if one is active and closes its session;
        /// does nothing when no session is open.
        /// </summary>
        public void RollbackTransaction()
        {
            try
            {
                ITransaction transaction = _session.Value?.GetCurrentTransaction();
                if (transaction is not null && transaction.IsActive)
                {
                    transaction.Rollback();
                }
            }
            finally
            {
                CloseSession();
            }
        }

        /// <summary>
        /// Repository of the given entity in the calling thread's current transaction.
        /// </summary>
        public IRepository<TEntity> Repository<TEntity>() where TEntity : class
        {
            return new Repository<TEntity>(CurrentSession);
        }

        /// <summary>
        /// Whether the given table has a column with the given name; uses the current session if
        /// the calling thread has one, otherwise a session of its own.
        /// </summary>
        public bool CheckIfColumnExists(string table, string column)
        {
            ISession session = _session.Value ?? _sessionFactory.OpenSession();
            try
            {
                object count = session.CreateSQLQuery("SELECT COUNT(*) FROM pragma_table_info(:table) WHERE name = :column")
                    .SetParameter("table", table)
                    .SetParameter("column", column)
                    .UniqueResult();
                return Convert.ToInt64(count) > 0;
            }
            finally
            {
                if (session != _session.Value)
                {
                    session.Dispose();
                }
            }
        }

        /// <summary>
        /// Executes the given SQL in the calling thread's current transaction.
        /// </summary>
        public void RunSqlQuery(string query)
        {
            CurrentSession.CreateSQLQuery(query).ExecuteUpdate();
        }

        /// <summary>
        /// Session of the calling thread's current transaction.
        /// </summary>
        private ISession CurrentSession => _session.Value ?? throw new InvalidOperationException("No transaction has been begun on this thread.");

        /// <summary>
        /// Closes the calling thread's session, if any.
        /// </summary>
        private void CloseSession()
        {
            _session.Value?.Dispose();
            _session.Value = null;
        }
    }
}
