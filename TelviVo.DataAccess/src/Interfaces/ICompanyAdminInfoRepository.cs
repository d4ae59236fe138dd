/*
 * Exposes a single asynchronous operation that loads company admin information.
 */
using System.Threading.Tasks;

namespace TelviVo.DataAccess.Interfaces
{
    public interface ICompanyAdminInfoRepository
    {
        Task LoadCompanyAdminInfo();
    }
}
