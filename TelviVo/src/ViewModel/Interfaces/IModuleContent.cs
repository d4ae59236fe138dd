namespace TelviVo.ViewModel.Interfaces
{
    /// <summary>
    /// A module content record shown in the app.
    /// </summary>
    public interface IModuleContent
    {
    }
}
