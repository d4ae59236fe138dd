namespace TelviVo.DataModel.Entities
{
    /// <summary>
    /// Kinds of link between two modules (ModuleModuleTypeId). Attribute links a module used as a
    /// field of another module.
    /// </summary>
    public enum ModuleRelationType
    {
        Attribute = 1
    }
}
