using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using TelviVo.DataAccess.Extensions;
using TelviVo.DataAccess.Interfaces;

namespace TelviVo.DataAccess.Factory
{
    /// <summary>
    /// Repository Factory Base abstract class.
    /// </summary>
    public abstract class RepositoryFactoryBase : IRepositoryFactory
    {
        /// <summary>
        /// Builds a table of repositories.
        /// </summary>
        /// <returns></returns>
        protected abstract IDictionary<Type, object> BuildRepositories();

        /// <summary>
        /// Returns a list of repositories.
        /// </summary>
        protected IDictionary<Type, object> Repositories { get; set; }

        /// <summary>
        /// Returns a list of repositories for functions.
        /// </summary>
        private IDictionary<Type, object> RepositoryFunctions { get; set; }

        /// <summary>
        /// Repository Factory Base class.
        /// </summary>
        public RepositoryFactoryBase()
        {
            // Cache available repositories. Initialized in ctor. A view model's tasks share its
            // UoW and may ask for their first repositories at the same time.
            Repositories = new ConcurrentDictionary<Type, object>();
        }

        /// <summary>
        /// Returns the repository of the given type.
        /// </summary>
        /// <typeparam name="T">Type of class.</typeparam>
        /// <returns>Returns the repository to be used.</returns>
        public T GetRepository<T>() where T : class
        {
            object repo;
            // TryGetValue leaves repo null when the type has not been requested before, which
            // falls through to MakeRepository.
            Repositories.TryGetValue(typeof(T), out repo);
            // A type that is registered but maps to a null value is never cached, so each request
            // for it goes back to MakeRepository.
            return repo != null ? (T)repo : MakeRepository<T>();
        }

        /// <summary>
        /// Makes a repository that will be used to communicate with the server.
        /// </summary>
        /// <typeparam name="T">Type of repository.</typeparam>
        /// <returns>Repository to be used.</returns>
        protected virtual T MakeRepository<T>()
        {
            // The table is built lazily on first use and then kept, so repositories are
            // constructed only once per factory.
            if (RepositoryFunctions == null)
                RepositoryFunctions = BuildRepositories();

            // An empty or null table means the derived factory registered nothing.
            if (RepositoryFunctions == null || RepositoryFunctions.Count.Equals(0))
                throw new NotImplementedException("No Repositories loaded for Factory");
            // The indexer throws KeyNotFoundException for a type absent from the table, and the
            // cast throws InvalidCastException if the stored object does not implement T.
            var repository = (T)RepositoryFunctions[typeof(T)];
            // Caching here lets later GetRepository calls skip the table lookup and return the
            // same instance.
            Repositories[typeof(T)] = repository;
            return repository;
        }
    }
}
