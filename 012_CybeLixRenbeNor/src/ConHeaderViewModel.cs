/*
 * Adds no behaviour of its own: a CameraHeaderViewModel subtype whose constructor hands every
 * injected dependency unchanged to the base class.
 */
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using CybeLix.RenbeNor;
namespace CybeLix.RenbeNor
{
    public class ConHeaderViewModel : CameraHeaderViewModel
    {
        /// <summary>
        /// All nine arguments are passed by position, so their order must match the base
        /// constructor exactly.
        /// </summary>
        public ConHeaderViewModel(IWindowManager windowManager, SignalViewModel signalViewModel, IEventAggregator eventAggregator, CacheAccessor cacheAccessor, ISettingRepository setting, ILifetimeScope lifetimeScope, EbsConfig ebsConfig, User user, IConduitRepository conduitRepository) : base(windowManager, signalViewModel, eventAggregator, cacheAccessor, setting, lifetimeScope, ebsConfig, user,conduitRepository)
        {
        }
    }
}
