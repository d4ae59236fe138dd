using TelviVo.DataAccess.Interfaces;
using TelviVo.SQLiteAccess;
using TelviVo.SQLiteAccess.Tables;
using TelviVo.DataModel.TransferObjects;
using System.Net.Http;
using Newtonsoft.Json;
using TelviVo.DataModel.Entities;
using TelviVo.DataAccess.Properties;

namespace TelviVo.DataAccess.Repository
{
    public partial class ModuleRepository : Repository<ModuleDTO>, IModuleRepository
    {

    }
}
