using TelviVo.DataModel.Entities;

namespace TelviVo.DataAccess.Interfaces
{
    /// <summary>
    /// Module attributes through the generic repository members only.
    /// </summary>
    public interface IModuleAttributeRepository : IRepository<ModuleAttribute>
    {
    }
}
