/*
 * Logging contract with four levels. Each method also takes the caller's member name, which C#
 * fills in automatically when that argument is omitted.
 */
using System;
using System.Runtime.CompilerServices;

namespace EvlaTec.Core.Interfaces.Helpers
{
    public interface IEventLogger
    {
        void Error(Exception ex, [CallerMemberName] string callerName = null);
        void Info(string message, [CallerMemberName] string callerName = null);
        void Warning(string message, [CallerMemberName] string callerName = null);
        void Trace(string message, [CallerMemberName] string callerName = null);
    }
}
