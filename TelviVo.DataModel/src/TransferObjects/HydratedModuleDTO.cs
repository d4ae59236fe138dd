/*
 * Pairs hydrated modules with hydrated value lists; the constructor sets both lists empty so
 * neither starts null.
 */
using System.Collections.Generic;

namespace TelviVo.DataModel.TransferObjects
{
    public class HydratedModuleDTO
    {
        public HydratedModuleDTO()
        {
            HydratedModules = new List<ModuleHydratedDTO>();
            HydratedValueLists = new List<ValueListDTO>();
        }

        public List<ModuleHydratedDTO> HydratedModules { get; set; }
        public List<ValueListDTO> HydratedValueLists { get; set; }
    }
}
