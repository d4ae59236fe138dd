namespace TelviVo.ViewModel.Interfaces
{
    /// <summary>
    /// A row of the landing page settings list.
    /// </summary>
    public interface IAppSetting
    {
    }
}
