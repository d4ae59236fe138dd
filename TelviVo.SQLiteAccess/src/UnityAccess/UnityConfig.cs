/*
 * Holds one process-wide UnityContainer, created on the first read of Container and returned on
 * every later read.
 */
namespace TelviVo.SQLiteAccess.UnityAccess
{
    using Unity;

    public class UnityConfig
    {
        private static UnityContainer _container;

        public static UnityContainer Container => _container ?? (_container = new UnityContainer());
    }
}
