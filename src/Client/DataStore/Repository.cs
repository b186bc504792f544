using NHibernate;
using System.Collections.Generic;
using System.Linq;

namespace Torritix.SupportAssist.Client.DataStore
{
    /// <summary>
    /// NHibernate repository bound to one session.
    /// </summary>
    internal sealed class Repository<TEntity> : IRepository<TEntity> where TEntity : class
    {
        /// <summary>
        /// Session the repository works in.
        /// </summary>
        private readonly ISession _session;

        /// <summary>
        /// Creates a repository working in the given session.
        /// </summary>
        public Repository(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// All stored entities, materialized so they can be used after the session is closed.
        /// </summary>
        public IEnumerable<TEntity> Read()
        {
            return _session.Query<TEntity>().ToList();
        }

        /// <summary>
        /// Saves a new entity in the session.
        /// </summary>
        public void Create(TEntity entity)
        {
            _session.Save(entity);
        }
    }
}
