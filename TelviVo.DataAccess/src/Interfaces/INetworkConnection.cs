/*
 * Exposes a read-only flag that tells whether a network connection is available.
 */
namespace TelviVo.DataAccess.Interfaces
{
    public interface INetworkConnection
    {
        bool IsConnected { get; }
    }
}
