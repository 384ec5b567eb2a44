/*
 * Registers the application's services with Autofac as an ABP module that depends on the Autofac
 * and HCNetSDK modules. ConfigureServices adds, in order, the Caliburn window manager and event
 * aggregator, views by name, shared infrastructure singletons, repositories, an AutoMapper mapper,
 * the view models, and finally touch calibration options read from conf.ini. Registrations without
 * SingleInstance use Autofac's default of a new instance per resolve. OnApplicationInitialization
 * then initializes FFmpeg once service configuration has finished.
 */
using Autofac;
using Autofac.Extensions.DependencyInjection;

using AutoMapper;

using AudioCore;

using RenbeNor.Domain;
using RenbeNor.Domain.Authen;
using RenbeNor.Domain.Dicom;
using RenbeNor.Domain;

using Caliburn.Micro;

using HttpUtil;

using Infrastructure;

using Microsoft.Extensions.DependencyInjection;

using NativaMothod;

using RepositoryService;

using ScreenRecorderLib;

using System;
using System.IO;
using System.Net.Http;

using CybeLix.RenbeNor.DicomModule;
using CybeLix.RenbeNor.ETouch;

using Volo.Abp.Autofac;
using Volo.Abp.Modularity;
using Albevan.Abp.HCNetSDK;

namespace CybeLix.RenbeNor;

/// <summary>
/// ABP configures the listed modules before this one, so their registrations already exist when
/// this module adds its own.
/// </summary>
[DependsOn(typeof(AbpAutofacModule))]
[DependsOn(typeof(HCNetSDKModule))]
public class RenbeNorModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        // Registrations go onto the Autofac builder taken from the service collection, which
        // relies on the Autofac integration this module depends on.
        var builder = context.Services.GetContainerBuilder();
        // One window manager and one event aggregator for the whole application, so every
        // publisher and subscriber share the same aggregator.
        builder.RegisterType<Caliburn.Micro.WindowManager>().As<IWindowManager>().SingleInstance();
        builder.RegisterType<EventAggregator>().As<IEventAggregator>().SingleInstance();
        // These view models get their views registered by name under "RenbeNor"; a screen left off
        // this list has no registered view.
        builder.RegisterViews("RenbeNor",
            nameof(SelectScreenNumViewModel),
            nameof(MessageViewModel),
            nameof(ContactViewModel),
            nameof(FriendRequestViewModel),
            nameof(PersonCenterViewModel),
            nameof(SettingViewModel),
            nameof(MyViewModel),
            nameof(ConsultationRecordViewModel),
            nameof(PointViewModel),
            nameof(SignalManageMainViewModel),
            nameof(AuthorizationManageViewModel),
            nameof(AuthorizationManageRecordViewModel),
            nameof(AudioManageViewModel),
            nameof(AudioManageRecordViewModel),
            nameof(ManagerSettingViewModel),
            nameof(NewEtouchViewModel));
        // Shared infrastructure: each of these is built on first resolve and then reused by every
        // consumer.
        builder.RegisterType<AudioCore.AudioDevice>().SingleInstance();
        builder.RegisterType<WindowAccessor>().SingleInstance();
        builder.RegisterType<CacheAccessor>().SingleInstance();
        builder.RegisterType<TimMessageWorkerThread>().SingleInstance();
        builder.RegisterType<WavSoundPlayThread>().SingleInstance();
        builder.RegisterType<ProCommandCore>().SingleInstance();
        builder.RegisterType<RSAHelper>().SingleInstance();

        // The client and its BaseAddress are created on first resolve, so an invalid
        // APIConst.BaseUrl surfaces then as a UriFormatException, not while registering.
        builder.Register(ctx => new HttpClient()
        {
            BaseAddress = new Uri( APIConst.BaseUrl )

        }).SingleInstance();

        // WithParameter matches constructor parameters by name, so these three strings must equal
        // HttpServer's parameter names exactly; a parameter renamed there no longer receives its
        // value. The values themselves are read once, while this method runs.
        builder.RegisterType<HttpServer>().SingleInstance()
           .WithParameter( "version", Resource.VersionNum )
           .WithParameter( "needDecrypt", APIConst.ApiNeedDecrypt )
           .WithParameter( "tendantId", RenbeNorImage.GetTenantId );

        builder.RegisterType<User>().SingleInstance();
        builder.RegisterType<TimConfig>().SingleInstance();
        builder.RegisterType<TokenEntity>().SingleInstance();
        builder.RegisterType<QrCodeSocket>().SingleInstance();
        builder.RegisterType<VoiceIntercom>().SingleInstance();
        // VoiceMRViewModel, VoiceRecord and the voice player have no SingleInstance, so each
        // resolve creates a new object.
        builder.RegisterType<VoiceMRViewModel>();
        builder.RegisterType<AudioDevice>().SingleInstance();
        // As replaces the default self service, so this registration exposes VoiceStreamPlayer
        // only as IVoicePlayer.
        builder.RegisterType<VoiceStreamPlayer>()
            .As<IVoicePlayer>();
        builder.RegisterType<VoiceRecord>();
        builder.RegisterType<EbsConfig>().SingleInstance();
        builder.RegisterType<CosAccessor>().SingleInstance();
        builder.RegisterType<KeyboardHook>().SingleInstance();
        builder.RegisterType<RebroadcastMainViewModel>().SingleInstance();
        builder.RegisterType<HikRealplayMaterialViewModel>();

        // Repositories are per-dependency: every consumer gets its own instance.
        builder.RegisterType<UserRepository>().As<IUserRepository>();
        builder.RegisterType<DeviceRepository>().As<IDeviceRepository>();
        builder.RegisterType<SmsRepository>().As<ISmsRepository>();
        builder.RegisterType<ConduitRepository>().As<IConduitRepository>();
        builder.RegisterType<FriendRepository>().As<IFriendRepository>();
        builder.RegisterType<VersionRepository>().As<IVersionRepository>();
        builder.RegisterType<MetricRepository>().As<IMetricRepository>();
        builder.RegisterType<AuthenRepository>().As<IAuthenRepository>();
        builder.RegisterType<EbsRepository>().As<IEbsRepository>();
        builder.RegisterType<CatheterRepository>().As<ICatheterRepository>();
        // global:: forces the top-level RenbeNor.Domain namespace; inside CybeLix.RenbeNor a bare
        // RenbeNor would resolve to CybeLix.RenbeNor first.
        builder.RegisterType<ETouchRepository>().As<global::RenbeNor.Domain.IETouchRepository>();
        builder.RegisterType<RepositoryService.SettingRepository>().As<ISettingRepository>();
        builder.RegisterType<LocalDeviceRepository>().As<ILocalDeviceRepository>();
        builder.RegisterType<RebroadcastRepository>().As<IRebroadcastRepository>();
        builder.RegisterType<SignalManageRepository>().As<ISignalManageRepository>();
        builder.RegisterType<TimRepository>().As<ITimRepository>();
        builder.RegisterType<TrackRepository>().As<ITrackRepository>();
        builder.RegisterType<CatheterMeetingRepository>().As<ICatheterMeetingRepository>();

        // Register the HTTP server for receiving DICOM data
        builder.RegisterType<DicomHttpServer>().SingleInstance();
        builder.RegisterType<DicomRepository>().As<IDicomRepository>();

        builder.RegisterType<ScreenRecorderService>().SingleInstance();

        // The configuration is built once here; since the mapper registration is SingleInstance,
        // CreateMapper runs on first resolve only and all consumers share that mapper.
        var mapperConfiguration = new MapperConfiguration( cfg =>
        {
            cfg.AddProfile<LocalSignalAutoMapDeviceModelProfile>();
        } );

        builder.Register( ( c, p ) => mapperConfiguration.CreateMapper() ).As<IMapper>().SingleInstance();

        builder.RegisterType<SelectScreenNumViewModel>().SingleInstance();  // vm

        // Several view models share a base type: resolving IEnumerable<BaseModuleViewModel> yields
        // them in registration order, while resolving one BaseModuleViewModel gives the last
        // registered, SettingViewModel. With As only, these registrations do not expose the
        // concrete types themselves.
        builder.RegisterType<CameraViewModel>().As<BaseModuleViewModel>().SingleInstance();
        builder.RegisterType<MessageViewModel>().As<BaseModuleViewModel>().SingleInstance();
        builder.RegisterType<FriendRequestViewModel>().SingleInstance();
        builder.RegisterType<ContactViewModel>().As<BaseModuleViewModel>().SingleInstance();
        builder.RegisterType<PersonCenterViewModel>().As<BaseModuleViewModel>().SingleInstance();
        // Person-center and setting pages are per-dependency, so each resolve builds fresh pages
        // while the module view models above stay shared.
        builder.RegisterType<MyViewModel>().As<BasePersonCenterViewModel>();
        builder.RegisterType<ConsultationRecordViewModel>().As<BasePersonCenterViewModel>();
        builder.RegisterType<PointViewModel>().As<BasePersonCenterViewModel>();
        builder.RegisterType<SettingViewModel>().As<BaseModuleViewModel>().SingleInstance();
        builder.RegisterType<ShortcutManageViewModel>().As<BaseSettingViewModel>();
        builder.RegisterType<ResourceManageViewModel>().As<BaseSettingViewModel>();
        builder.RegisterType<CommonSettingViewModel>().As<BaseSettingViewModel>();
        builder.RegisterType<AboutObvoDexViewModel>().As<BaseSettingViewModel>();
        builder.RegisterType<RebroadcastModeViewModel>().As<BaseSettingViewModel>();
        builder.RegisterType<EditRebroadcastModeViewModel>();
        builder.RegisterType<ManagerSettingViewModel>().As<BaseSettingViewModel>();
        // The signal-manage host is shared, but its four BaseSignalManageModule pages are created
        // anew per resolve.
        builder.RegisterType<SignalManageMainViewModel>().SingleInstance();
        builder.RegisterType<AuthorizationManageViewModel>().As<BaseSignalManageModule>();
        builder.RegisterType<AuthorizationManageRecordViewModel>().As<BaseSignalManageModule>();
        builder.RegisterType<AudioManageViewModel>().As<BaseSignalManageModule>();
        builder.RegisterType<AudioManageRecordViewModel>().As<BaseSignalManageModule>();
        // AsSelf().InstancePerDependency() states the default explicitly: each DICOM view model
        // resolve creates a new object.
        builder.RegisterType<DicomDataViewModel>().AsSelf().InstancePerDependency();
        builder.RegisterType<DicomDetailViewModel>().AsSelf().InstancePerDependency();
        builder.RegisterType<DicomRealtimeViewModel>().AsSelf().InstancePerDependency();
        builder.RegisterType<DicomHistoryViewModel>().AsSelf().InstancePerDependency();

        // Adds exactly one HidOptions registration, taken from either the file or the defaults.
        ReadHidOption(builder);
    }

    /// <summary>
    /// 加载 FFmpeg（实时/回放画面的像素转换依赖它）
    /// </summary>
    public override void OnApplicationInitialization(Volo.Abp.ApplicationInitializationContext context)
    {
        // Called during ABP application initialization, after ConfigureServices has run for all
        // modules.
        Albevan.FFMPEG.FFmpegNative.Init();
    }

    /// <summary>
    /// Registers one HidOptions instance: fixed defaults when conf.ini is absent from the
    /// application base directory, otherwise values from its HidOptions section. The defaults are
    /// written in both branches, so changing one means changing it twice.
    /// </summary>
    private void ReadHidOption(ContainerBuilder builder)
    {
        string iniFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "conf.ini");
        if (!File.Exists(iniFilePath))
        {
            // Defaults: scale 1 on both axes, TimeInterval 40, origin 0,0, a 4096 by 4096 range
            // and wheel factor 1.
            builder.Register((t) => new HidOptions()
            {
                RateX = 1.0f,
                RateY = 1.0f,
                TimeInterval = 40,
                Left = 0,
                Top = 0,
                Width = 4096,
                Height = 4096,
                Wheel = 1.0
            }).SingleInstance();
        }
        else
        {
            // Once the file exists, every key is read from the HidOptions section; a key that is
            // missing there (or the whole section) keeps its default.
            string rateX = FileIni.INIRead("HidOptions", "RateX", iniFilePath);
            string rateY = FileIni.INIRead("HidOptions", "RateY", iniFilePath);
            string timeInterval = FileIni.INIRead("HidOptions", "TimeInterval", iniFilePath);
            string left = FileIni.INIRead("HidOptions", "Left", iniFilePath);
            string top = FileIni.INIRead("HidOptions", "Top", iniFilePath);
            string width = FileIni.INIRead("HidOptions", "Width", iniFilePath);
            string height = FileIni.INIRead("HidOptions", "Height", iniFilePath);
            string wheel = FileIni.INIRead("HidOptions", "Wheel", iniFilePath);
            // Convert parses with the thread's current culture, so "1.5" can be read differently
            // where the comma is the decimal separator, and non-numeric text throws
            // FormatException, stopping ConfigureServices. Example: RateX=1.5 with no Width key
            // gives RateX 1.5f and Width 4096.
            var hid = new HidOptions()
            {
                RateX = string.IsNullOrEmpty(rateX) ? 1.0f : Convert.ToSingle(rateX),
                RateY = string.IsNullOrEmpty(rateY) ? 1.0f : Convert.ToSingle(rateY),
                TimeInterval = string.IsNullOrEmpty(timeInterval) ? 40 : Convert.ToInt32(timeInterval),
                Left = string.IsNullOrEmpty(left) ? 0 : Convert.ToInt32(left),
                Top = string.IsNullOrEmpty(top) ? 0 : Convert.ToInt32(top),
                Width = string.IsNullOrEmpty(width) ? 4096 : Convert.ToInt32(width),
                Height = string.IsNullOrEmpty(height) ? 4096 : Convert.ToInt32(height),
                Wheel = string.IsNullOrEmpty(wheel) ? 1.0 : Convert.ToDouble(wheel)
            };
            // The lambda returns the same prebuilt object, so every resolve sees the values parsed
            // here; later edits to conf.ini apply only on the next start.
            builder.Register((t) => hid).SingleInstance();
        }
    }
}
