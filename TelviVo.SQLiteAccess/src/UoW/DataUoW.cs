/*
 * Base unit of work: it builds a repository factory of type F during construction, and GetRepo
 * hands out repositories from it.
 */
using TelviVo.SQLiteAccess.Interface;
using System;
using TelviVo.SQLiteAccess.Factory;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.DataAccess.Model;
using Unity;


namespace TelviVo.SQLiteAccess.UoW
{
    public abstract class DataUoW<F> : IUoW, IDisposable where F : RepositoryFactory
    {
        protected string _url;
        protected string _comanyname;
        protected string _username;
        protected F _factory;

        protected DataUoW()
        {
            CreateFactory();
        }

        protected T GetRepo<T>() where T : class
        {
            return _factory.GetRepository<T>();
        }

        public void Dispose()
        {
            // Only suppresses finalization; nothing else is released here.
            GC.SuppressFinalize(this);
        }

        private void CreateFactory()
        {
            // F needs a public parameterless constructor; otherwise Activator throws and
            // construction of the unit of work fails.
            _factory = (F)Activator.CreateInstance(typeof(F));
        }
    }
}
