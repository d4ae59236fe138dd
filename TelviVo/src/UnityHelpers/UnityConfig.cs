/*
 * Keeps a single lazily built Unity container for the app: the first GetConfiguredContainer call
 * creates it and registers the unit-of-work mapping, and later calls reuse that same container.
 */
using Unity;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.UoW;
using System;

namespace TelviVo.UnityHelpers
{
    public class UnityConfig
    {
        private static readonly Lazy<IUnityContainer> Container = new Lazy<IUnityContainer>(() =>
        {
            var container = new UnityContainer();
            RegisterTypes(container);
            return container;
        });

        public static IUnityContainer GetConfiguredContainer()
        {
            return Container.Value;
        }

        public static void RegisterTypes(IUnityContainer container)
        {
            container.RegisterType<IUoW, UoW>();
        }
    }
}
