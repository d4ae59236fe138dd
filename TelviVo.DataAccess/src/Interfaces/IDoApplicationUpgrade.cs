/*
 * Runs an application upgrade step through a single parameterless call.
 */
namespace TelviVo.DataAccess.Interfaces
{
    public interface IDoApplicationUpgrade
    {
        void Upgrade();
    }
}
