/*
 * Reports whether the app currently holds location permission.
 */
namespace TelviVo.DataAccess.Interfaces
{
    public interface IGrantLocationPermission
    {
        bool HasLocationPermission();
    }
}
