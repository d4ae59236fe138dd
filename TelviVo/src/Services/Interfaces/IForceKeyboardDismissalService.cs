namespace TelviVo.Services.Interfaces
{
    /// <summary>
    /// Hides the on-screen keyboard; each platform registers its own.
    /// </summary>
    public interface IForceKeyboardDismissalService
    {
        void DismissKeyboard();
    }
}
