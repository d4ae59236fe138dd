/*
 * Supplies a device Position both synchronously and through an asynchronous current-position call.
 */
using System.Threading.Tasks;
using TelviVo.DataAccess.Model;

namespace TelviVo.DataAccess.Interfaces
{
    public interface ICurrentPosition
    {
        Position GetPosition();
        Task<Position> GetCurrentPositionAsync();
    }
}
