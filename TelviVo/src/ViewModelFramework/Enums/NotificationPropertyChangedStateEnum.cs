namespace TelviVo.ViewModelFramework.Enums
{
    /// <summary>
    /// How a view model routes its property-change notices: raised now, queued, or dropped.
    /// </summary>
    public enum NotificationPropertyChangedStateEnum
    {
        Active,
        Spooling,
        Inactive
    }
}
