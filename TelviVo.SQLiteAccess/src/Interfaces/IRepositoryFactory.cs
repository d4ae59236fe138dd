/*
 * Declares a factory that returns a repository for the requested type.
 */
namespace TelviVo.SQLiteAccess.Interfaces
{
    public interface IRepositoryFactory
    {
        /// <summary>
        /// The class constraint limits T to reference types.
        /// </summary>
        T GetRepository<T>() where T : class;
    }
}
