/*
 * Registers the HCNetSDK wrapper services in the dependency injection container and releases the
 * native SDKs when the application stops. Device-wide modules are singletons, while playback,
 * preview, download and voice modules are transient. On shutdown, account cleanup runs first, then
 * the HCNetSDK and SADP native cleanup calls.
 */
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Autofac;
using Volo.Abp.Modularity;
using Albevan.HCNetSDK;

namespace Albevan.Abp.HCNetSDK
{
    /// <summary>
    /// Depending on AbpAutofacModule makes ABP load the Autofac container module before this one.
    /// </summary>
    [DependsOn(typeof(AbpAutofacModule))]
    public class HCNetSDKModule : AbpModule
    {
        /// <summary>
        /// A singleton keeps one instance for the container's lifetime, so any state it holds is
        /// shared by all consumers.
        /// </summary>
        public override Task ConfigureServicesAsync(ServiceConfigurationContext context)
        {
            //Error
            context.Services.AddSingleton<IErrorService, ErrorService>();

            //Manage
            context.Services.AddSingleton<IHikAccountService, HikAccountService>();

            context.Services.AddSingleton<IPTZControlModule, PTZControlModule>();
            context.Services.AddSingleton<IRemoteDeviceMaintenanceModule, RemoteDeviceMaintenanceModule>();
            context.Services.AddSingleton<IParamsConfigModule, ParamsConfigModule>();
            context.Services.AddSingleton<IAlertModule, AlertModule>();
            context.Services.AddSingleton<IAlphaChannelModule, AlphaChannelModule>();
            context.Services.AddSingleton<IBehaviorAnalysisModule, BehaviorAnalysisModule>();
            context.Services.AddSingleton<IDecoderModule, DecoderModule>();
            context.Services.AddSingleton<ISadpModule, SadpModule>();
            context.Services.AddSingleton<IDeviceCaptureModule, DeviceCaptureModule>();
            // Transient registrations create a new instance on each resolve, so each playback,
            // preview or download consumer gets its own object and state.
            context.Services.AddTransient<IRealPlayModule, RealPlayModule>();
            context.Services.AddTransient<IRemoteBackPlayModule, RemoteBackPlayModule>();
            context.Services.AddTransient<IFilePreviewModule, FilePreviewModule>();
            context.Services.AddTransient<IDownloadModule, DownloadModule>();
            // Voice modules are registered by concrete type, so consumers must request the class
            // itself; IVoiceModule is the intercom, whose SDK session carries the sound itself.
            context.Services.AddTransient<G711VoiceMRModule>();
            context.Services.AddTransient<G722VoiceMRModule>();
            context.Services.AddTransient<VoiceIntercomMdoule>();
            // Both registrations are transient, so resolving the class and resolving IVoiceModule
            // return two separate instances.
            context.Services.AddTransient<IVoiceModule, VoiceIntercomMdoule>();
            return base.ConfigureServicesAsync(context);
        }

        public override async Task OnApplicationShutdownAsync(ApplicationShutdownContext context)
        {
            // Awaiting this before the native cleanup calls means any SDK calls it makes complete
            // before NET_DVR_Cleanup.
            await context.ServiceProvider.GetRequiredService<IHikAccountService>().CleanUpAsync();
            CHCNetSDK.NET_DVR_Cleanup();
            SadpSDK.SADP_Clearup();
            await base.OnApplicationShutdownAsync(context);
        }
    }
}
