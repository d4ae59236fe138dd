/*
 * Generic CRUD, upload and transaction contract that every ISql repository interface here extends.
 * T needs a parameterless constructor because sqlite-net builds rows from query results that way.
 */
using System.Collections.Generic;

namespace TelviVo.SQLiteAccess.Interface
{
    public interface ISQLiteDatabaseBase
    {
        List<T> GetAll<T>() where T : new();

        T GetById<T>(int id) where T : new();

        int Add<T>(T entity) where T : new();

        int Update<T>(T entity) where T : new();

        int Delete<T>(int id) where T : new();

        List<T> GetForUpload<T>() where T : new();

        void BeginTransaction();

        void CommitTransaction();

        void RollbackTransaction();




    }

}
