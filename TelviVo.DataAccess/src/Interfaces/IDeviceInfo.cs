/*
 * Returns the device's DeviceInformation model through a single method.
 */
using TelviVo.DataAccess.Model;

namespace TelviVo.DataAccess.Interfaces
{
    public interface IDeviceInfo
    {
        DeviceInformation GetInformation();
    }
}
