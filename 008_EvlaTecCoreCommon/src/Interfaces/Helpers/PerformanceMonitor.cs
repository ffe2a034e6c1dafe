/*
 * Timing helper for using blocks. The stopwatch starts when the monitor is constructed, and
 * Dispose stops it and traces the message with the elapsed milliseconds under the caller's name.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace EvlaTec.Core.Interfaces.Helpers
{
    /// <summary>
    /// Traces how long the enclosed block took.
    /// </summary>
    public sealed class PerformanceMonitor : IDisposable
    {
        private readonly string m_Message;
        private readonly string m_CallerName;
        private readonly Stopwatch m_Stopwatch = Stopwatch.StartNew();

        public PerformanceMonitor(string message, [CallerMemberName] string callerName = null)
        {
            m_Message = message;
            m_CallerName = callerName;
        }

        public void Dispose()
        {
            m_Stopwatch.Stop();
            // The output looks like "Load: 42 ms". If no IEventLogger is registered with
            // DependencyService, the timing is dropped without an error.
            DependencyService.Get<IEventLogger>()?.Trace($"{m_Message}: {m_Stopwatch.ElapsedMilliseconds} ms", m_CallerName);
        }
    }
}
