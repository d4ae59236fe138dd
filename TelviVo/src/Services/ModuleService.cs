/*
 * Reads the current user's modules through a UoW that is created lazily and shared statically. It
 * returns only the Standard-type modules, sorted by name, as new ObservableCollections, and can
 * restrict them to given module ids. It also picks a module's simple-search attributes in display
 * order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TelviVo.DataAccess.UoW;
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.Services
{
    public class ModuleService

    {
        private static UoW _uoW;
        private static UoW UoW => _uoW ?? (_uoW = new UoW());

        public static ObservableCollection<ModuleHydratedDTO> GetAllHydratedModules()
        {
            return new ObservableCollection<ModuleHydratedDTO>(UoW.Modules.GetModulesForUser()
                    .FindAll(m => m.Module.ModuleTypeId == (int)DataModel.Enum.ModuleType.Standard)
                    .OrderBy(m => m.Module.Name).ToList()
            );
        }

        public static ObservableCollection<ModuleHydratedDTO> GetHydratedModulesById(List<int> moduleIds)
        {
            // A module is kept only if it is Standard and its ModuleId appears in moduleIds. Ids
            // with no matching module are simply absent, and repeated ids add nothing extra.
            return new ObservableCollection<ModuleHydratedDTO>(UoW.Modules.GetModulesForUser()
                    .Where(m => m.Module.ModuleTypeId == (int)DataModel.Enum.ModuleType.Standard && moduleIds.Contains(m.Module.ModuleId))
                    .OrderBy(m => m.Module.Name).ToList()
            );
        }

        public static List<ModuleAttributeDTO> GetSimpleSearchAttributesForModule(ModuleHydratedDTO hydratedModule)
        {
            // The null-conditional operators let a null module, inner Module or attribute list
            // reach the ?? operator without throwing. Otherwise the result holds only attributes
            // flagged IsSimpleSearchAttribute, ordered by DisplayOrder, and it may be empty.
            return hydratedModule?.Module?.ModuleAttributes?.Where(x => x.IsSimpleSearchAttribute)
                       .OrderBy(x => x.DisplayOrder).ToList() ?? new List<ModuleAttributeDTO>()
            {
                hydratedModule?.Module?.ModuleAttributes?.FirstOrDefault(x => x.IsPrimaryAttribute),
                hydratedModule?.Module?.ModuleAttributes?.FirstOrDefault(x => x.Name.Equals("Status"))
            };
        }
    }
}
