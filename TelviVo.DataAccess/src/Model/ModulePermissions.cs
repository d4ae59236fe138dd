using System.Collections.Generic;
using TelviVo.DataModel.Entities;

namespace TelviVo.DataAccess.Model
{
    /// <summary>
    /// Class that defines a results object that contains module permissions.
    /// </summary>
    public class ModulePermissions
    {
        /// <summary>
        /// List of module permissions.
        /// </summary>
        public List<ModulePermission> value { get; set; }
    }
}
