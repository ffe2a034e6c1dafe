// Test-only: stands in for Forms.Init and the platform registrations (SQLite folder, event log,
// app culture) that the DALs resolve through DependencyService.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using EvlaTec.Core.DAL.Database.Core.Interfaces;
using EvlaTec.Core.BLL.Core;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Interfaces.PlatformSpecific;
using EvlaTec.Core.Services.Core;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace EvlaTec.Tests
{
    /// <summary>
    /// Tests sharing the process-wide DependencyService, SQLite files and Settings run one at a time.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class TestPlatform
    {
        public const string Name = "Platform";

        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "EvlaTecTests-" + Guid.NewGuid().ToString("N"));

        public static readonly ConcurrentQueue<Exception> Errors = new ConcurrentQueue<Exception>();

        static TestPlatform()
        {
            // Settings keeps its file under the personal folder, which .NET on Linux takes as
            // $HOME/Documents and reports as "" while that folder is missing.
            Directory.CreateDirectory(Path.Combine(DataFolder, "Documents"));
            Environment.SetEnvironmentVariable("HOME", DataFolder);
            Device.PlatformServices = DispatchProxy.Create<IPlatformServices, PlatformServices>();
            DependencyService.Register<ISqliteConnectionResolver, SqliteConnectionResolver>();
            DependencyService.Register<IEventLogger, EventLogger>();
            DependencyService.Register<ICultureInfoManager, CultureInfoManager>();
            // Then what the app's start registers (ApplicationRuntimeManager.InitializeAssemblies), before any
            // test asks for it: DependencyService keeps a null for a type asked for before it is registered.
            DependencyService.RegisterSingleton<IUnhandledExceptionCollectorService>(new ExceptionCollector());
            new BllAssemblyInitializer().Initialize();
            new ServiceAssemblyInitializer().Initialize();
        }

        public static void Init()
        {
        }

        public class PlatformServices : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                if (targetMethod.Name == nameof(IPlatformServices.GetAssemblies))
                    return AppDomain.CurrentDomain.GetAssemblies();

                return targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void) ? Activator.CreateInstance(targetMethod.ReturnType) : null;
            }
        }

        /// <summary>Main-thread work goes to the Android stand-in's main looper, as on the phone.</summary>
        public class LooperPlatformServices : PlatformServices
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                if (targetMethod.Name == "get_" + nameof(IPlatformServices.IsInvokeRequired))
                    return !Android.OS.Looper.MainLooper.IsCurrentThread;
                if (targetMethod.Name == nameof(IPlatformServices.BeginInvokeOnMainThread))
                {
                    new Android.OS.Handler(Android.OS.Looper.MainLooper).Post((Action)args[0]);
                    return null;
                }

                return base.Invoke(targetMethod, args);
            }
        }

        public class SqliteConnectionResolver : ISqliteConnectionResolver
        {
            public string GetDatabasePath(string databaseName) => Path.Combine(DataFolder, databaseName);
        }

        public class EventLogger : IEventLogger
        {
            public void Error(Exception ex, string callerName = null) => Errors.Enqueue(ex);
            public void Info(string message, string callerName = null) { }
            public void Warning(string message, string callerName = null) { }
            public void Trace(string message, string callerName = null) { }
        }

        public class ExceptionCollector : IUnhandledExceptionCollectorService
        {
            public event EventHandler<Exception> UnhandledException;
            public void Dispose() { }
        }

        public class CultureInfoManager : ICultureInfoManager
        {
            public CultureInfo GetAppCultureInfo() => CultureInfo.GetCultureInfo("de-DE");
            public CultureInfo GetDeviceCultureInfo() => GetAppCultureInfo();
            public List<CultureInfo> GetSupportedCultures() => new List<CultureInfo> { GetAppCultureInfo() };
            public void SetLocale(CultureInfo ci) { }
        }
    }
}
