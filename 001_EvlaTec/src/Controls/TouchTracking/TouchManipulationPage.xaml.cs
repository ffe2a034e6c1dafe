/*
 * Declares the delegate signature for handlers taking a sender and TouchActionEventArgs.
 */
using EvlaTec.Core.Common.Constants;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls.TouchTracking
{
    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);
}
