/*
 * Dialog contract, initialized with a ServiceAccessor. It covers version warnings, a QR code
 * picker that reports the code through a callback, a navigation menu, and a forced logout alert.
 * It also offers prompts returning a bool, and alerts keyed by navigation action, plain strings or
 * formatted strings, optionally with a button and a callback.
 */
using System;
using System.Threading.Tasks;
using EvlaTec.Core.Common.Enumes;
using Xamarin.Forms;

namespace EvlaTec.Interfaces.Helpers
{
    public interface IDialogManager : IServiceAccessorInjectionTarget
    {
        Task DisplaySupportedVersionWarning();
        Task DisplayQrCodePicker(NavigationAction currentAction, Action<string> codeCallback);
        Task DisplayNavigationMenu();
        Task DisplayForcedLogoutAlert(Action Callback);
        Task<bool> DisplayPromptAsync(NavigationAction currentAction, string prompt);
        Task DisplayAlert(NavigationAction navigationAction, string message);        
        Task DisplayAlert(string title, string message);
        Task DisplayAlert(FormattedString title, FormattedString message);
        Task DisplayAlert(string title, string message, string buttonText, Action Callback);
    }
}
