/*
 * Reports the device orientation as a DeviceOrientations enum value.
 */
using TelviVo.DataAccess.Enums;

namespace TelviVo.DataAccess.Interfaces
{
    public interface IDeviceOrientation
    {
        DeviceOrientations GetOrientation();
    }
}
