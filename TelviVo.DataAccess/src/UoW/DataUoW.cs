/*
 * Base unit of work that builds one repository factory of type F when it is constructed and hands
 * repository lookups to it. F must have a public parameterless constructor or Activator throws
 * during construction.
 */
using TelviVo.DataAccess.Factory;
using TelviVo.DataAccess.Interfaces;
using System;

namespace TelviVo.DataAccess.UoW
{
    public abstract class DataUoW<F>: IUoW where F : RepositoryFactory
    {

        protected F _factory;
        protected string _url;
        protected string _comanyname;
        protected string _username;
        protected DataUoW()
        {

            CreateFactory();
        }

        /// <summary>
        /// Get repository
        /// </summary>
        /// <typeparam name="T">repository class</typeparam>
        /// <returns>repository</returns>
        protected T GetRepo<T>() where T : class
        {
            return _factory.GetRepository<T>();
        }

        /// <summary>
        /// Dispose only suppresses finalization and releases nothing else.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        private void CreateFactory()
        {
            _factory =  (F)Activator.CreateInstance(typeof(F));
        }

    }
}
