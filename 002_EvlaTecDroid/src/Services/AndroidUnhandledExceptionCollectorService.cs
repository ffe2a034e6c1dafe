/*
 * Funnels two .NET crash sources, AppDomain unhandled exceptions and unobserved task exceptions,
 * into one UnhandledException event. Subscriptions begin in the constructor and end in Dispose, so
 * an instance reports only between the two.
 */
using EvlaTec.Core.Interfaces.PlatformSpecific;
using System;
using System.Threading.Tasks;

namespace EvlaTec.Droid.Services
{
    public class AndroidUnhandledExceptionCollectorService : IUnhandledExceptionCollectorService
    {
        public event EventHandler<Exception> UnhandledException;

        public AndroidUnhandledExceptionCollectorService()
        {
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        }

        private void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            UnhandledException?.Invoke(sender, e.Exception);
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed object. If it is not an Exception, the cast yields null, so
            // handlers can receive a null exception.
            UnhandledException?.Invoke(sender, e.ExceptionObject as Exception);
        }

        public void Dispose()
        {
            AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
            TaskScheduler.UnobservedTaskException -= OnUnobservedTaskException;
        }
    }
}
