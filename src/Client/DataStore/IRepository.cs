using System.Collections.Generic;

namespace Torritix.SupportAssist.Client.DataStore
{
    /// <summary>
    /// Reads and creates entities of one type in a unit of work's current transaction.
    /// </summary>
    public interface IRepository<TEntity> where TEntity : class
    {
        /// <summary>
        /// All stored entities, already loaded; changes made to them before the transaction is
        /// committed are saved.
        /// </summary>
        IEnumerable<TEntity> Read();

        /// <summary>
        /// Stores a new entity.
        /// </summary>
        void Create(TEntity entity);
    }
}
