namespace Torritix.SupportAssist.Client.DataStore
{
    /// <summary>
    /// Unit of work over a local data store; T identifies the owner, whose assembly holds the
    /// entity mappings. Transactions are kept per thread.
    /// </summary>
    public interface IUnitOfWork<T>
    {
        /// <summary>
        /// Opens a session on the calling thread and begins a transaction in it.
        /// </summary>
        void BeginTransaction();

        /// <summary>
        /// Commits the calling thread's transaction, saving changed entities, and closes its
        /// session.
        /// </summary>
        void CommitTransaction();

        /// <summary>
        /// Rolls back the calling thread's transaction if one is active and closes its session;
        /// does nothing when no session is open.
        /// </summary>
        void RollbackTransaction();

        /// <summary>
        /// Repository of the given entity in the calling thread's current transaction.
        /// </summary>
        IRepository<TEntity> Repository<TEntity>() where TEntity : class;

        /// <summary>
        /// Whether the given table has a column with the given name.
        /// </summary>
        bool CheckIfColumnExists(string table, string column);

        /// <summary>
        /// Executes the given SQL in the calling thread's current transaction.
        /// </summary>
        void RunSqlQuery(string query);
    }
}
