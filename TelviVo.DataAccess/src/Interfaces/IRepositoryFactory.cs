/*
 * Resolves a repository instance for any requested reference type.
 */
namespace TelviVo.DataAccess.Interfaces
{
    public interface IRepositoryFactory
    {
        T GetRepository<T>() where T : class;
    }
}
