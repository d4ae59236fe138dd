/*
 * Generic CRUD contract keyed by int id, where Add returns an int and GetAll returns an
 * IQueryable.
 */
using System.Linq;

namespace TelviVo.DataAccess.Interfaces
{
    public interface IRepository<T> where T : class
    {
        IQueryable<T> GetAll();
        T Find(int id);
        int Add(T entity);
        void Update(T entity);
        void Delete(int id);
    }
}
