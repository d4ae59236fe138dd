namespace TelviVo.DataModel.TransferObjects
{
    /// <summary>
    /// A category of a module.
    /// </summary>
    public class ModuleCategoryDTO
    {
        public int ModuleCategoryId { get; set; }
        public int ModuleId { get; set; }
        public string Name { get; set; }
    }
}
