// Stands in for the phone's touch screen and keyboard: finds what the user names on the screen and does what a finger does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Phone
{
    internal static class Touch
    {
        /// <summary>tap &lt;text or name&gt;[n]: the n-th match (from 1) when several match.</summary>
        public static string Tap(string query)
        {
            var nodes = Touchable(Screen.Walk());
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            var node = Find(nodes, query, n => n.Tap != null, null, out var error);
            if (node == null && popup != null && !Alerts.IsOpen && query.Equals("outside", StringComparison.OrdinalIgnoreCase))
            {
                popup.SendBackgroundClick();
                return "tapped outside the popup";
            }
            if (node == null)
                return error;
            if (!node.Enabled)
                return Describe(node) + " is disabled: nothing happens";
            if (node.Target is Picker picker)
                return Describe(node) + " opens its list (use pick): " + string.Join(" | ", picker.Items);
            if (node.Tap == null)
                return node.Kind + " \"" + (node.Text ?? node.Extra) + "\" does not react to a tap";
            node.Tap();
            return "tapped " + Describe(node);
        }

        /// <summary>type &lt;name, placeholder or current text&gt; &lt;text&gt;: the longest leading words that name a field name it.</summary>
        public static string Type(string args)
        {
            var nodes = Touchable(Screen.Walk()).Where(n => n.Type != null).ToList();
            var (node, text, error) = Split(nodes, args);
            if (node == null)
                return error;
            if (!node.Enabled)
                return node.Kind + " is disabled: nothing happens";
            var field = Describe(node);
            node.Type(text);
            return "typed \"" + text + "\" into " + field;
        }

        /// <summary>pick &lt;picker&gt; &lt;item&gt;: chooses the item as the picker's dialog does.</summary>
        public static string Pick(string args)
        {
            var nodes = Touchable(Screen.Walk()).Where(n => n.Target is Picker).ToList();
            var (node, item, error) = Split(nodes, args);
            if (node == null)
                return error;
            if (!node.Enabled)
                return node.Kind + " is disabled: nothing happens";
            var picker = (Picker)node.Target;
            var items = picker.Items.ToList();
            var index = items.FindIndex(i => string.Equals(i, item, StringComparison.OrdinalIgnoreCase));
            if (index < 0) index = items.FindIndex(i => i != null && i.IndexOf(item, StringComparison.OrdinalIgnoreCase) >= 0);
            if (index < 0)
                return "no item \"" + item + "\" in " + Describe(node) + "; items: " + string.Join(" | ", items);
            picker.SelectedIndex = index;
            return "picked \"" + items[index] + "\" in " + Describe(node);
        }

        /// <summary>draw [name]: a finger stroke across a touch area (a signature pad), sent as the platform's touch effect reports it.</summary>
        public static string Draw(string query)
        {
            var nodes = Touchable(Screen.Walk()).Where(n => n.Draw != null).ToList();
            var node = query.Length == 0 ? nodes.FirstOrDefault() : Find(nodes, query, n => true, null, out _);
            if (node == null)
                return "no touch area" + (query.Length == 0 ? "" : " matches \"" + query + "\"") + " on the screen";
            node.Draw();
            return "drew on " + Describe(node);
        }

        // Down, a zigzag of moves across the middle of the area, up: motion events in pixels to the element's native view.
        internal static void Stroke(VisualElement element)
        {
            var view = (Android.Views.View)element.EffectControlProvider;
            double w = element.Width > 0 ? element.Width : 200, h = element.Height > 0 ? element.Height : 200, px = Device.Info.ScalingFactor;
            void Send(Android.Views.MotionEventActions action, double x, double y) => view.DispatchTouchEvent(new Android.Views.MotionEvent(action, 0, (0, (float)(w * x * px), (float)(h * y * px))));
            Send(Android.Views.MotionEventActions.Down, 0.1, 0.5);
            for (var i = 1; i <= 8; i++)
                Send(Android.Views.MotionEventActions.Move, 0.1 + 0.1 * i, i % 2 == 0 ? 0.4 : 0.6);
            Send(Android.Views.MotionEventActions.Up, 0.9, 0.5);
        }

        /// <summary>pull [name]: pulls a list down to refresh it, as the platform does when pull-to-refresh is on.</summary>
        public static string Pull(string query)
        {
            var nodes = Touchable(Screen.Walk()).Where(n => n.Target is ListView).ToList();
            var node = query.Length == 0 ? nodes.FirstOrDefault() : Find(nodes, query, n => true, null, out _);
            if (node == null)
                return "no list" + (query.Length == 0 ? "" : " matches \"" + query + "\"") + " on the screen";
            var list = (ListView)node.Target;
            if (!list.IsPullToRefreshEnabled || !list.IsEnabled)
                return "the list does not refresh on a pull";
            ((IListViewController)list).SendRefreshing();
            return "pulled " + Describe(node) + " to refresh";
        }

        /// <summary>The back key: an open dialog is cancelled; otherwise the activity gets it (the app hands it to its popups and pages).</summary>
        public static string Back()
        {
            var dialog = Alerts.Back();
            if (dialog != null)
                return dialog;
            ActivityThread.TopActivity?.OnBackPressed();
            return "back";
        }

        // What lies under a dialog or popup takes no touches (unless the popup lets them through).
        private static List<Node> Touchable(List<Node> nodes)
        {
            var layer = nodes.Count == 0 ? 0 : nodes.Max(n => n.Layer);
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            var lowest = !Alerts.IsOpen && popup != null && popup.BackgroundInputTransparent ? layer - 1 : layer;
            return nodes.Where(n => n.Layer >= lowest).OrderByDescending(n => n.Layer).ToList();
        }

        private static (Node, string, string) Split(List<Node> nodes, string args)
        {
            var words = args.Split(' ');
            foreach (var contains in new[] { false, true })
                foreach (var k in Enumerable.Range(1, words.Length - 1).Reverse().Append(words.Length))
                {
                    var name = string.Join(" ", words.Take(k)).Trim('"');
                    var node = Find(nodes, name, n => true, contains, out _);
                    if (node != null)
                        return (node, string.Join(" ", words.Skip(k)), null);
                }
            return (null, null, "no field matches \"" + args + "\"");
        }

        /// <summary>Exact (case-insensitive) text or name first, then containing (or only the one given); within each, the ones that react first.</summary>
        private static Node Find(List<Node> nodes, string query, Func<Node, bool> preferred, bool? contains, out string error)
        {
            error = null;
            var nth = 1;
            var m = Regex.Match(query, @"^(.*\S)\s*\[(\d+)\]$");
            if (m.Success) { query = m.Groups[1].Value; nth = int.Parse(m.Groups[2].Value); }
            query = query.TrimStart('#');
            foreach (var part in contains.HasValue ? new[] { contains.Value } : new[] { false, true })
            {
                var matches = nodes.Where(n => Keys(n, part).Any(k => part ? k.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0 : string.Equals(k, query, StringComparison.OrdinalIgnoreCase)))
                    .OrderBy(n => preferred(n) ? 0 : 1).ToList();
                if (matches.Count >= nth)
                    return matches[nth - 1];
                if (matches.Count > 0)
                {
                    error = "only " + matches.Count + " match \"" + query + "\"";
                    return null;
                }
            }
            error = "nothing on the screen matches \"" + query + "\"";
            return null;
        }

        private static IEnumerable<string> Keys(Node n, bool contains)
        {
            if (n.Text != null) yield return n.Text;
            foreach (var name in n.Names) yield return name;
            if (n.Target is Picker picker && picker.Title != null) yield return picker.Title;
            var placeholder = n.Extra == null ? null : Regex.Match(n.Extra, "placeholder=\"([^\"]*)\"");
            if (placeholder != null && placeholder.Success) yield return placeholder.Groups[1].Value;
            if (contains && n.Extra != null) yield return n.Extra;
            if (!contains) yield return n.Kind;
        }

        private static string Describe(Node n) => n.Kind + (!string.IsNullOrEmpty(n.Text) ? " \"" + n.Text + "\"" : "") + (n.Names.Length > 0 ? " #" + n.Names[0] : "");
    }
}
