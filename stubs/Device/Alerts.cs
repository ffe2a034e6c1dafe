// Stands in for the phone's dialogs: the platform side of Page.DisplayAlert / DisplayActionSheet / DisplayPromptAsync
// (Forms sends them through MessagingCenter) and the toasts the app shows.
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
        private static readonly Dictionary<PromptArguments, string> s_PromptText = new Dictionary<PromptArguments, string>();
        private static int s_ToastsShown;

        public static void Init()
        {
            // The dialog is built on the main thread, whichever thread asked for it.
            MessagingCenter.Subscribe<Page, AlertArguments>(s_Subscriber, "Xamarin.SendAlert", (page, args) => OnUi(() => s_Open.Add(args)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(s_Subscriber, "Xamarin.ShowActionSheet", (page, args) => OnUi(() => s_Open.Add(args)));
            MessagingCenter.Subscribe<Page, PromptArguments>(s_Subscriber, "Xamarin.SendPrompt", (page, args) => OnUi(() => { s_PromptText[args] = args.InitialValue ?? ""; s_Open.Add(args); }));
        }

        private static void OnUi(Action action) => new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(action);

        public static bool IsOpen => s_Open.Count > 0;

        /// <summary>The dialog on top is drawn over everything; only it takes touches.</summary>
        public static void Walk(List<Node> nodes, int layer)
        {
            var top = s_Open.LastOrDefault();
            void Add(string kind, string text, Action tap = null, Action<string> type = null, string extra = null) =>
                nodes.Add(new Node { Target = top, Kind = kind, Text = text, Depth = kind == "Alert" ? 0 : 1, Layer = layer, Tap = tap, Type = type, Extra = extra });
            switch (top)
            {
                case AlertArguments alert:
                    Add("Alert", alert.Title ?? "");
                    if (!string.IsNullOrEmpty(alert.Message)) Add("Label", alert.Message);
                    if (alert.Accept != null) Add("Button", alert.Accept, () => Close(alert, () => alert.SetResult(true)));
                    if (alert.Cancel != null) Add("Button", alert.Cancel, () => Close(alert, () => alert.SetResult(false)));
                    break;
                case ActionSheetArguments sheet:
                    Add("Alert", sheet.Title ?? "");
                    foreach (var button in new[] { sheet.Destruction }.Concat(sheet.Buttons ?? Enumerable.Empty<string>()).Append(sheet.Cancel).Where(b => b != null))
                        Add("Button", button, () => Close(sheet, () => sheet.SetResult(button)));
                    break;
                case PromptArguments prompt:
                    Add("Alert", prompt.Title ?? "");
                    if (!string.IsNullOrEmpty(prompt.Message)) Add("Label", prompt.Message);
                    Add("Entry", s_PromptText[prompt], type: text => s_PromptText[prompt] = prompt.MaxLength >= 0 && text.Length > prompt.MaxLength ? text.Substring(0, prompt.MaxLength) : text,
                        extra: string.IsNullOrEmpty(prompt.Placeholder) ? null : "placeholder=\"" + prompt.Placeholder + "\"");
                    Add("Button", prompt.Accept, () => Close(prompt, () => prompt.SetResult(s_PromptText[prompt])));
                    Add("Button", prompt.Cancel, () => Close(prompt, () => prompt.SetResult(null)));
                    break;
            }
        }

        /// <summary>Back on a dialog cancels it, as Android's dialogs do.</summary>
        public static string Back()
        {
            switch (s_Open.LastOrDefault())
            {
                case AlertArguments alert: Close(alert, () => alert.SetResult(false)); return "alert cancelled";
                case ActionSheetArguments sheet: Close(sheet, () => sheet.SetResult(sheet.Cancel)); return "action sheet cancelled";
                case PromptArguments prompt: Close(prompt, () => prompt.SetResult(null)); return "prompt cancelled";
            }
            return null;
        }

        private static void Close(object dialog, Action answer)
        {
            s_Open.Remove(dialog);
            answer();
            if (dialog is PromptArguments prompt)
                s_PromptText.Remove(prompt);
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
