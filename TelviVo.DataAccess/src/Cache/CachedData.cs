using System.Collections.Generic;
using Unity;
using TelviVo.DataAccess.Model;
using TelviVo.DataModel.Entities;
using TelviVo.DataModel.TransferObjects;

namespace TelviVo.DataAccess.Cache
{
    /// <summary>
    /// Class that defines data used by rest of the application
    /// </summary>
    public class CachedData
    {
        /// <summary>
        /// Unity container object.
        /// </summary>
        private static UnityContainer _container;
        /// <summary>
        /// Unity container references used to store references.
        /// </summary>
        public static UnityContainer Container
        {
            // Created on first access and shared for the life of the process. The null check is
            // not locked, so two threads racing on the first access could each create a container.
            get {
                return _container ?? (_container = new UnityContainer());
            }
        }
        /// <summary>
        /// CompanyUrl String value.
        /// </summary>
        public static string CompanyUrl { get; set; }
        /// <summary>
        /// Email String value.
        /// </summary>
        public static string Email { get; set; }
        /// <summary>
        /// UserName String value.
        /// </summary>
        public static string UserName { get; set; }
        /// <summary>
        /// Password String value.
        /// </summary>
        public static string Password { get; set; }
        /// <summary>
        /// LoginSuccess Boolean value.
        /// </summary>
        public static bool LoginSuccess { get; set; }
        /// <summary>
        /// Contains a list of <see cref="AvailableInstance" />'s.
        /// </summary>
        public static List<AvailableInstance> Instances { get; set; }
        /// <summary>
        /// Contains list of companies mobile user is assigned to.
        /// </summary>
        public static LoginResult LoginResults { get; set; }
        /// <summary>
        /// HydratedModule is the user selected module.
        /// </summary>
        public static HydratedModuleDTO HydratedModule { get; set; }
        /// <summary>
        /// Module Contents for Hydrated Module.
        /// </summary>
        public static List<ModuleContent> HydratedModuleContents { get; set; }
    }
}
