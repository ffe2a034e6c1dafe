// Stands in for the phone's dialogs: the platform side of Page.DisplayAlert (Forms sends it through MessagingCenter)
// and the toasts the app shows.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    internal static class Alerts
    {
        private static readonly object s_Subscriber = new object();
        private static readonly List<object> s_Open = new List<object>();
        private static int s_ToastsShown;

        public static void Init()
        {
            // The dialog is built on the main thread, whichever thread asked for it.
            MessagingCenter.Subscribe<Page, AlertArguments>(s_Subscriber, "Xamarin.SendAlert", (page, args) => OnUi(() => s_Open.Add(args)));
        }

        private static void OnUi(Action action) => new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(action);

        public static bool IsOpen => s_Open.Count > 0;

        /// <summary>The dialog on top is drawn over everything; only it takes touches.</summary>
        public static void Walk(List<Node> nodes, int layer)
        {
            var top = s_Open.LastOrDefault();
            void Add(string kind, string text, Action tap = null) =>
                nodes.Add(new Node { Target = top, Kind = kind, Text = text, Depth = kind == "Alert" ? 0 : 1, Layer = layer, Tap = tap });
            if (top is AlertArguments alert)
            {
                Add("Alert", alert.Title ?? "");
                if (!string.IsNullOrEmpty(alert.Message)) Add("Label", alert.Message);
                if (alert.Accept != null) Add("Button", alert.Accept, () => Close(alert, () => alert.SetResult(true)));
                if (alert.Cancel != null) Add("Button", alert.Cancel, () => Close(alert, () => alert.SetResult(false)));
            }
        }

        /// <summary>Back on a dialog cancels it, as Android's dialogs do.</summary>
        public static string Back()
        {
            if (!(s_Open.LastOrDefault() is AlertArguments alert))
                return null;
            Close(alert, () => alert.SetResult(false));
            return "alert cancelled";
        }

        private static void Close(object dialog, Action answer)
        {
            s_Open.Remove(dialog);
            answer();
        }

        /// <summary>Toasts shown since the last call, one text line each.</summary>
        public static IEnumerable<string> NewToasts()
        {
            var shown = Android.Widget.Toast.Shown;
            var fresh = shown.Skip(s_ToastsShown).Select(t => string.Join(" | ", t.Texts.Where(x => !string.IsNullOrEmpty(x)))).ToList();
            s_ToastsShown = shown.Count;
            return fresh;
        }
    }
}
