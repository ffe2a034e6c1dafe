/*
 * Routes unhandled exceptions reported by the platform collector service into the event log.
 * CatchAllUnhandledExceptions subscribes once, guarded by Initialized, and Dispose unsubscribes,
 * disposes the collector and clears the flag.
 */
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Interfaces.PlatformSpecific;
using System;
using Xamarin.Forms;

namespace EvlaTec.Core.Services.Handlers
{
    public class UnhandledExceptionServiceHandler : IDisposable
    {
        private IUnhandledExceptionCollectorService m_UnhandledExceptionEvent;

        public bool Initialized { get; private set; }

        public UnhandledExceptionServiceHandler()
        {
            m_UnhandledExceptionEvent = DependencyService.Get<IUnhandledExceptionCollectorService>();
        }

        public void CatchAllUnhandledExceptions()
        {
            // The flag stops repeated calls from attaching the handler more than once, which would
            // log each exception several times.
            if (!Initialized)
            {
                m_UnhandledExceptionEvent.UnhandledException += OnUnhandledException;
                Initialized = true;
            }
        }

        private void OnUnhandledException(object source, Exception exception)
        {
            DependencyService.Get<IEventLogger>().Error(exception);
        }

        public void Dispose()
        {
            m_UnhandledExceptionEvent.UnhandledException -= OnUnhandledException;
            m_UnhandledExceptionEvent.Dispose();
            Initialized = false;
        }
    }
}
