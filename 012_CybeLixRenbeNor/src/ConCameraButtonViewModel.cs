/*
 * A view model that takes everything from CameraButtomViewModel. Its constructor accepts the same
 * thirteen dependencies and passes each one straight to the base constructor in the same order. It
 * adds no fields, overrides or behaviour of its own. It differs from its base only by type, so the
 * container can resolve it, and a view can bind to it, separately from the base class.
 */
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using RenbeNor.Domain;
using CybeLix.RenbeNor;
using Infrastructure;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using NAudio.Mixer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using ScreenRecorderLib;
using System.Drawing.Imaging;
using System.Web;
using System.Windows;
using Volo.Abp.DependencyInjection;
using Albevan.Privacy.WPF;
using Newtonsoft.Json.Bson;
using static System.Net.Mime.MediaTypeNames;
using System.Windows.Markup;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// ConCameraButtonViewModel.cs 会诊摄像头的按钮的VM
    /// </summary>
    public class ConCameraButtonViewModel : CameraButtomViewModel
    {
        /// <summary>
        /// The parameters must match the base constructor's in type and order, so any change to the
        /// base parameter list has to be repeated here.
        /// </summary>
        public ConCameraButtonViewModel(IEventAggregator aggregator, ILifetimeScope lifetimeScope,
            SelectScreenNumViewModel selectScreenNumViewModel, SelectDateViewModel selectDateViewModel,
            SignalViewModel signalViewModel, IWindowManager windowManager, TimMessageWorkerThread timMessageWorkerThread,
            ICatheterRepository catheterRepository, VoiceCallViewModel voiceCallViewModel,
            IDeviceRepository deviceRepository,
            User user, CacheAccessor cacheAccessor, IETouchRepository eTouchRepository)
            : base(aggregator, lifetimeScope, selectScreenNumViewModel, selectDateViewModel, signalViewModel,
                  windowManager, timMessageWorkerThread, catheterRepository, voiceCallViewModel, deviceRepository,
                  user, cacheAccessor, eTouchRepository)
        {
        }
    }
}
