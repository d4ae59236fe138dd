using Unity;

namespace TelviVo.DataAccess.UnityHelpers
{
    public class UnityContainerBase
    {
        #region field
        protected IUnityContainer _container;
        #endregion

        #region proper
        /// <summary>
        /// Get unity container
        /// </summary>
        public IUnityContainer Container
        {
            get { return _container; }

        }
        #endregion

        #region ctor
        /// <summary>
        /// constructor
        /// </summary>
        public UnityContainerBase()
        {
            _container = new UnityContainer();
        }

        /// <summary>
        /// constructor using custom container
        /// </summary>
        /// <param name="container">unity container</param>
        public UnityContainerBase(IUnityContainer container)
        {
            _container = container;
        }
        #endregion


    }
}
