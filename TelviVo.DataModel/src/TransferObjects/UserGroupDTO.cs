namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// A user or group, without its password.
    /// </summary>
    public class UserGroupDTO
    {
        public int UserGroupId { get; set; }
        public string Name { get; set; }
    }
}
