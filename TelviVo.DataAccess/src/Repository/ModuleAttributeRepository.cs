/*
 * Exposes the generic repository for ModuleAttribute through IModuleAttributeRepository, adding no
 * members.
 */
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataAccess.Repository
{
    public class ModuleAttributeRepository : Repository<ModuleAttribute>, IModuleAttributeRepository
    {
    }
}
