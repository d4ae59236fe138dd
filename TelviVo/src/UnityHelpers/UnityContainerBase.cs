/*
 * Holds one Unity container for subclasses, either a new empty one or one the caller supplies,
 * readable from outside through Container.
 */
using Unity;

namespace TelviVo.UnityHelpers
{
    public class UnityContainerBase
    {
        protected IUnityContainer _container;
        public IUnityContainer Container { get { return _container; } }

        public UnityContainerBase()
        {
            _container = new UnityContainer();
        }

        public UnityContainerBase(IUnityContainer container)
        {
            _container = container;
        }
    }
}
