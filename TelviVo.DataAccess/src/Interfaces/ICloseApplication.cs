/*
 * Abstracts closing the running application behind one parameterless call.
 */
namespace TelviVo.DataAccess.Interfaces
{
    public interface ICloseApplication
    {
        void Close();
    }
}
