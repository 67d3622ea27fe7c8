/*
 * Entry point for an AutoCAD extension. On load it sets up a Sentry-backed Serilog logger and a
 * dependency-injection container, then starts pipe communication with a desktop client, the
 * documents handler and the operate wizard. It also keeps IsDark in step with AutoCAD's colour
 * theme. The static constructor runs first and registers an assembly resolver, a Syncfusion
 * license and two themes. On unload it notifies the desktop side, then flushes the logger.
 */
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Alrato.DiG.CAD.Main.AcadHandlers;
using Alrato.DiG.CAD.Main.Cmds;
using Alrato.DiG.CAD.Main.AcadUi;
using Alrato.DiG.CAD.Main.OperateWizard;
using Alrato.DiG.CAD.Main.SentrySerilogSink;
using Alrato.DiG.CAD.Main.Services;
using Alrato.DiG.CAD.Main.ViewModels;
using Alrato.DiG.CAD.Public.Interface;
using Alrato.DiG.CAD.Public.Services;
using Alrato.DiG.Core;
using Alrato.DiG.Core.DiGSettings;
using Alrato.DiG.Core.Expressions;
using Alrato.DiG.Core.Messages;
using Alrato.DiG.OcpApi;
using Alrato.DiG.OcpClient.PersistenceManager;
using Alrato.DiG.Service;
using Alrato.DiG.Service.DiGConfigs;
using Alrato.DiG.Service.Projects;
using Alrato.DiG.Shared.Wrap;
using Microsoft.Extensions.DependencyInjection;
using NCalc.DependencyInjection;
using Serilog;
using Serilog.Events;
using Serilog.Filters;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Media;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core;
using Env = System.Environment;
using Exception = System.Exception;

namespace Alrato.DiG.CAD.Main
{
    public class TheMainApp : FsAppModule, IExtensionApplication, IDiGApp
    {
        public IServiceProvider Services => ServiceProvider;
        private ILogger _logger;

        /// <summary>
        /// Holds the managed id of the thread that ran DiGInitialize, so other code can compare its
        /// own thread against it.
        /// </summary>
        public static int MainThreadId { get; private set; }
        public static string RVersion = string.Empty;
        /// <summary>
        /// Evaluated once, when the type is initialised: the folder the executing assembly was
        /// loaded from.
        /// </summary>
        public static string LoadPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        protected override void DiGInitialize()
        {
            try
            {
                // Recorded first, so the value is the thread that AutoCAD calls initialization on,
                // whatever happens later in the method.
                MainThreadId = Thread.CurrentThread.ManagedThreadId;

                // IsDark is read once here and then refreshed whenever COLORTHEME changes.
                IsDark = CurrentThemeIsDark();
                // This is an application-wide event for every system variable, so AcadThemeHandler
                // filters it down to COLORTHEME.
                AcadApp.Application.SystemVariableChanged += AcadThemeHandler;

                // The logger is built before the services because ConfigServices registers the
                // static Log.Logger, so it is assigned there as well as kept in _logger.
                Log.Logger = _logger = ConfigLogger();
                ServiceProvider = ConfigServices();

                // Must follow ConfigServices, because StartPipeClientService resolves its services
                // from the container built there.
                StartPipeClientService();
                ServiceProvider.GetRequiredService<DocumentsHandler>().Start();
                new OperateWizardCmd().Run();
            }
            catch (Exception ex)
            {
                // Any failure skips the remaining startup steps. The message and stack trace
                // appear in a task dialog owned by AutoCAD's main window. Logging uses ?. because
                // the failure may occur before the logger exists.
                var taskDialog = new Autodesk.Windows.TaskDialog()
                {
                    WindowTitle = $"加载错误！",
                    MainInstruction = ex.Message,
                    ContentText = ex.StackTrace,
                };

                taskDialog.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
                _logger?.Error("初始化模块错误: {@Exception}", ex);
            }
        }

        protected override void DiGTerminate()
        {
            _logger?.Information("插件退出:{@Name}", nameof(TheMainApp));
            try
            {
                // An exception from resolving the client, or from a faulted exit call, is logged
                // here. The finally block still flushes Serilog so pending Sentry events are sent.
                SendCadExit();
            }
            catch (Exception ex)
            {
                _logger?.Error("插件退出错误：{@Exception} {@Name}", ex, nameof(TheMainApp));
            }
            finally
            {
                Log.CloseAndFlush();
            }
        }

        private IServiceProvider ConfigServices()
        {
            var services = new ServiceCollection();
            var userSettings = new UserSettings();
            // The result of Track is discarded. The same tracked instance is then registered, so
            // every consumer shares it.
            _ = Tracker.Track(userSettings);
            services.AddSingleton(userSettings);
            // Registers the current Log.Logger, which is the ConfigLogger instance only because
            // DiGInitialize assigns it before calling this method.
            services.AddSingleton(Log.Logger);
            services.AddSingleton<CadActionService>();
            services.AddSingleton<DesktopActionServiceClient>();
            services.AddSingleton<CadPipeCommunicator>();
            services.AddSingleton<DesktopWeaker>();
            // This client is constructed right away. The other singletons are created by the
            // container on their first resolve.
            services.AddSingleton<IOcpApiClient>(new OcpApiClient());
            services.AddSingleton<IAliyunOssService, AliyunOssService>();
            services.AddSingleton<IOcpCADApiClient, OcpCADApiClient>();
            services.AddSingleton<DocumentsHandler>();
            services.AddSingleton<OperateWizardProvider>();
            services.AddSingleton<ILibraryInfoProvider, LibraryInfoProvider>();
            services.AddSingleton<IDiGProjectProvider, DiGProjectProvider>();
            services.AddSingleton<IOcpDiGConfigsService, OcpDiGConfigsService>();
            services.AddNCalc().WithExpressionFactory<DiGExpressionContext>();
            // Transient, so each resolve yields a new view model.
            services.AddTransient<RegionConfigsWindowViewModel>();

            return services.BuildServiceProvider();
        }
        public static ILogger ConfigLogger()
        {
            var directory = DiGAppShared.CadLogFolder;

            // Creates the CAD log folder if it is missing, before the logger is built.
            if (!Directory.Exists(directory))
                _ = Directory.CreateDirectory(directory);

            // The only sink is Sentry. Enrich.FromLogContext attaches properties pushed onto the
            // log context. A TracesSampleRate of 1.0 samples every transaction.
            var logger = new LoggerConfiguration()
            .Enrich.FromLogContext()
            .WriteTo.Sentry(o =>
            {
                o.Dsn = "https://PUBLIC_KEY@sentry.example/3";
                o.Debug = true;
                o.Environment = "debug";
                o.IsEnvironmentUser = true;
                o.AutoSessionTracking = true;
                o.IsGlobalModeEnabled = false;
                o.TracesSampleRate = 1.0;
            })
            .CreateLogger();

            return logger;
        }

        private static Assembly AssemblyResolveHandler(object sender, ResolveEventArgs args)
        {
            var asmPath = Path.Combine(Path.GetDirectoryName(typeof(TheMainApp).Assembly.Location), new AssemblyName(args.Name).Name + ".dll");
            return File.Exists(asmPath) ? Assembly.LoadFrom(asmPath) : null;
        }

        public static IServiceProvider ServiceProvider { get; private set; }

        public const string LightThemeName = "FluentLight";
        public const string DarkThemeName = "FluentDark";

        /// <summary>
        /// Runs once, before any instance member is used. The resolver and themes are therefore in
        /// place before DiGInitialize touches dependent assemblies.
        /// </summary>
        static TheMainApp()
        {
            AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolveHandler;
            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
            RegisterThemes();
        }
        public static bool AllowDarkTheme { get; } = true;
        public bool IsDark { get; private set; } = false;
        public static bool CurrentThemeIsDark()
        {
            // The variable is boxed as a short, so it is cast before the comparison. A value of 0
            // counts as dark, and any other value counts as light.
            return (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("COLORTHEME") == 0;
        }
        private void AcadThemeHandler(object sender, SystemVariableChangedEventArgs e)
        {
            // e.Changed guards against events where the value did not actually change.
            if (e.Name == "COLORTHEME" && e.Changed)
            {
                IsDark = CurrentThemeIsDark();
            }
        }

        private static void RegisterThemes()
        {
            // Both themes use the system caption font. The dark theme also overrides its primary
            // background to RGB(59, 68, 83).
            Syncfusion.SfSkinManager.SfSkinManager.RegisterThemeSettings(
                LightThemeName,
                new Syncfusion.Themes.FluentLight.WPF.FluentLightThemeSettings()
                {
                    FontFamily = SystemFonts.CaptionFontFamily,
                });

            Syncfusion.SfSkinManager.SfSkinManager.RegisterThemeSettings(
                DarkThemeName,
                new Syncfusion.Themes.FluentDark.WPF.FluentDarkThemeSettings()
                {
                    FontFamily = SystemFonts.CaptionFontFamily,
                    PrimaryBackground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(59, 68, 83))
                });
        }

        /// <summary>
        /// AutoCAD's load and unload calls are forwarded to the Initialize and Terminate inherited
        /// from FsAppModule.
        /// </summary>
        void IExtensionApplication.Initialize() => Initialize();
        void IExtensionApplication.Terminate() => Terminate();


        void StartPipeClientService()
        {
            // start CadPipeCommunicator
            var communicator = Services.GetRequiredService<CadPipeCommunicator>();
            // The communicator receives the CAD-side action service, which handles incoming
            // actions, and the desktop client, which handles outgoing calls.
            communicator.Start(Services.GetRequiredService<CadActionService>(), Services.GetRequiredService<DesktopActionServiceClient>());
        }

        void SendCadExit()
        {
            var client = Services.GetRequiredService<DesktopActionServiceClient>();
            // Wait blocks for at most one second. On timeout it returns false and shutdown
            // continues, while a faulted call throws to DiGTerminate.
            client.CadExit(new CadExitMessage
            {
                DateTime = DateTime.Now,
                ProcessId = Process.GetCurrentProcess().Id,
            }).Wait(TimeSpan.FromSeconds(1));
        }

    }
}
