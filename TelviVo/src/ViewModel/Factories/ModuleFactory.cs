/*
 * Declares a factory type whose only member is an empty constructor.
 */
using TelviVo.DataAccess.Enums;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.SQLiteAccess.UoW;

namespace TelviVo.ViewModel.Factories
{
    public class ModuleFactory
    {
        public ModuleFactory()
        {
        }
    }
}
