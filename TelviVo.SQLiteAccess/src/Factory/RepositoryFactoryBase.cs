/*
 * Serves repositories by type. GetRepository looks in the Repositories cache first. On a miss,
 * MakeRepository fills RepositoryFunctions from the subclass's BuildRepositories the first time it
 * is needed, then copies the requested entry into the cache. Entries are cast straight to T, so
 * each value must already be an object of the type it is keyed by.
 */
using TelviVo.SQLiteAccess.Interfaces;
using System;
using System.Collections.Generic;

namespace TelviVo.SQLiteAccess.Factory
{
    public abstract class RepositoryFactoryBase : IRepositoryFactory
    {
        protected abstract IDictionary<Type, object> BuildRepositories();

        protected IDictionary<Type, object> Repositories { get; set; }
        private IDictionary<Type, object> RepositoryFunctions { get; set; }

        public RepositoryFactoryBase()
        {
            this.Repositories = new Dictionary<Type, object>();
        }
        
        public T GetRepository<T>()where T : class
        {
            object repo;
            this.Repositories.TryGetValue(typeof(T), out repo);
            if (repo != null)
            {
                return (T)repo;
            }
            return this.MakeRepository<T>();
        }

         
        protected virtual T MakeRepository<T>()
        {
            if (this.RepositoryFunctions == null)
            {
                this.RepositoryFunctions = BuildRepositories();
            }

            // Null or empty means there is nothing to serve. A null result leaves the field null,
            // so BuildRepositories runs again on the next miss.
            if (this.RepositoryFunctions == null || this.RepositoryFunctions.Count == 0)
            {
                throw new NotImplementedException("No Repositories loaded for Factory");
            }

            // A type with no entry throws KeyNotFoundException here, and an entry of the wrong
            // type throws InvalidCastException.
            var repo = (T)this.RepositoryFunctions[typeof(T)];
            this.Repositories[typeof(T)] = repo;
            return repo;

        }


    }
}
