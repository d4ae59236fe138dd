/*
 * Ends the app at once by killing its own process through the Android process API.
 */
using Android.OS;
using TelviVo.DataAccess.Interfaces;

namespace TelviVo.Droid
{
    public class CloseApplication : ICloseApplication
    {
        public void Close()
        {
            Process.KillProcess(Process.MyPid());
        }
    }
}
