// Stands in for the phone's display: what Forms would draw (current page, popups, dialogs) walked and written as text lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>One thing drawn on the screen: what it shows, its names and what a touch on it does.</summary>
    internal sealed class Node
    {
        public object Target;
        public string Kind;
        public string Text;
        public string Extra;
        public string[] Names = Array.Empty<string>();
        public int Depth;
        public int Layer;
        public bool Enabled = true;
        public Action Tap;
        public Action<string> Type;
        public Action Draw;

        public override string ToString()
        {
            var line = new StringBuilder(new string(' ', 2 * Depth)).Append(Kind);
            if (Text != null) line.Append(" \"").Append(Text).Append('"');
            if (!string.IsNullOrEmpty(Extra)) line.Append(' ').Append(Extra);
            foreach (var name in Names) line.Append(" #").Append(name);
            if (!Enabled) line.Append(" (disabled)");
            return line.ToString();
        }
    }

    internal static class Screen
    {
        private static readonly PropertyInfo s_PlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        private static readonly MethodInfo s_NameOf = typeof(NameScope).GetMethod("NameOf", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> s_ItemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();

        /// <summary>The pages Forms shows, bottom first: the main page's current page, then open popups.</summary>
        public static List<Node> Walk()
        {
            var nodes = new List<Node>();
            var app = Application.Current;
            if (!Shown)
                return nodes;
            EnableAll(app.MainPage);
            var layer = 0;
            var page = app.MainPage.Navigation.ModalStack.LastOrDefault() ?? app.MainPage;
            WalkPage(page, nodes, layer);
            Fit(page);
            foreach (var popup in PopupNavigation.Instance.PopupStack)
            {
                Enable(popup);
                nodes.Add(new Node { Target = popup, Kind = "Popup", Text = NullIfEmpty(popup.Title), Extra = popup.GetType().Name, Layer = ++layer });
                WalkElement(popup.Content, nodes, 1, layer, null);
                Fit(popup);
            }
            Alerts.Walk(nodes, ++layer);
            return nodes;
        }

        /// <summary>The app is on the screen: an activity of it is in front and has loaded the Forms app.</summary>
        public static bool Shown => Android.App.ActivityThread.Activities.Count > 0 && Android.App.ActivityThread.InForeground && Application.Current?.MainPage != null;

        public static string Render() => Shown ? string.Join(Environment.NewLine, Walk()) : "(home screen: the app is not shown)";

        /// <summary>What can change while the app works: the screen and busy flags.</summary>
        public static string Snapshot() => Render() + "|" + string.Join(",", Pages(Application.Current?.MainPage).Select(p => p.IsBusy));

        private static IEnumerable<Page> Pages(Page page)
        {
            if (page == null)
                return Enumerable.Empty<Page>();
            IEnumerable<Page> children = page switch
            {
                NavigationPage navigation => navigation.Navigation.NavigationStack,
                _ => Enumerable.Empty<Page>(),
            };
            if (page == Application.Current?.MainPage)
                children = children.Concat(page.Navigation.ModalStack);
            return new[] { page }.Concat(children.SelectMany(Pages));
        }

        // A page is only shown once the platform has taken it: until then Forms queues its alerts.
        private static void EnableAll(Page root) { foreach (var page in Pages(root)) Enable(page); }

        // The shown page fills the screen; Forms lays it out once the platform has taken all it shows.
        private static void Fit(Page page)
        {
            var screen = Device.Info?.ScaledScreenSize ?? Size.Zero;
            if (screen != Size.Zero && page.Bounds.Size != screen)
                page.Layout(new Rectangle(Point.Zero, screen));
        }

        private static void Enable(VisualElement element) { if (element != null && !(bool)s_PlatformEnabled.GetValue(element)) s_PlatformEnabled.SetValue(element, true); }

        private static void WalkPage(Page page, List<Node> nodes, int layer)
        {
            switch (page)
            {
                case NavigationPage navigation when navigation.CurrentPage != null:
                    WalkPage(navigation.CurrentPage, nodes, layer);
                    return;
            }
            nodes.Add(new Node { Target = page, Kind = "Page", Text = page.Title ?? "", Extra = page.GetType().Name, Layer = layer });
            if (page is ContentPage content)
                WalkElement(content.Content, nodes, 1, layer, null);
        }

        /// <summary>Adds the element and what it contains; <paramref name="inherited"/> is the touch of the nearest tappable container.</summary>
        private static void WalkElement(Element element, List<Node> nodes, int depth, int layer, Action inherited)
        {
            // Only IsVisible hides an element here. One with Opacity 0 is still listed, and
            // InputTransparent is not checked, so touches reach elements that Forms would let them
            // pass through.
            if (element == null || element is VisualElement ve && !ve.IsVisible)
                return;
            Enable(element as VisualElement);
            var node = new Node { Target = element, Names = NamesOf(element), Depth = depth, Layer = layer, Enabled = !(element is VisualElement v) || v.IsEnabled };
            // Forms fires each TapGestureRecognizer on a view once its NumberOfTapsRequired taps
            // arrive. Here only the first recognizer is used, and one touch sends it whatever tap
            // count it asks for.
            var tap = element is View view ? view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() : null;
            if (tap != null && ((View)element).IsEnabled)
            {
                var tapped = (View)element;
                inherited = () => tap.SendTapped(tapped);
            }
            node.Tap = inherited;
            switch (element)
            {
                case Label label:
                    node.Kind = "Label";
                    node.Text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    if (string.IsNullOrEmpty(node.Text) && node.Names.Length == 0)
                        return;
                    break;
                case Button button:
                    node.Kind = "Button";
                    node.Text = button.Text;
                    node.Extra = ImageName(button.ImageSource);
                    // Only Clicked and the Command run. The Pressed and Released events that a
                    // real touch raises first are not sent.
                    node.Tap = button.SendClicked;
                    break;
                case Entry entry:
                    node.Kind = "Entry";
                    node.Text = entry.Text ?? "";
                    node.Extra = Placeholder(entry.Placeholder);
                    // The whole text is set at once, so TextChanged fires once with the final
                    // value, where a keyboard changes it key by key. Focused and Unfocused are not
                    // raised.
                    node.Type = text => entry.Text = text;
                    break;
                case Editor editor:
                    node.Kind = "Editor";
                    node.Text = editor.Text ?? "";
                    node.Extra = Placeholder(editor.Placeholder);
                    node.Type = text => editor.Text = text;
                    break;
                case Picker picker:
                    node.Kind = "Picker";
                    node.Text = picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : "";
                    node.Extra = string.IsNullOrEmpty(picker.Title) ? null : "title=\"" + picker.Title + "\"";
                    break;
                case Switch toggle:
                    node.Kind = "Switch";
                    node.Text = toggle.IsToggled ? "on" : "off";
                    node.Tap = () => toggle.IsToggled = !toggle.IsToggled;
                    break;
                case Image image:
                    node.Kind = "Image";
                    node.Extra = ImageName(image.Source);
                    if (string.IsNullOrEmpty(node.Extra) && node.Names.Length == 0 && node.Tap == null)
                        return;
                    break;
                case ActivityIndicator busy:
                    if (!busy.IsRunning)
                        return;
                    node.Kind = "ActivityIndicator";
                    node.Text = "busy";
                    break;
                case WebView web:
                    node.Kind = "WebView";
                    node.Text = (web.Source as UrlWebViewSource)?.Url ?? (web.Source as HtmlWebViewSource)?.Html;
                    break;
                case ListView list:
                    WalkList(list, node, nodes, depth, layer);
                    return;
                case ItemsView items:
                    WalkItems(items, node, nodes, depth, layer);
                    return;
                default:
                    // Containers draw only what they hold; a tappable one is listed so that it can be touched, and so is one that follows the finger.
                    var touch = element.Effects.FirstOrDefault(e => e.GetType().GetMethod("OnTouchAction") != null);
                    if (touch != null)
                        nodes.Add(new Node { Target = element, Kind = "TouchArea", Names = node.Names, Depth = depth, Layer = layer, Draw = () => Touch.Stroke((VisualElement)element) });
                    else if (tap != null && (node.Names.Length > 0 || !(element is Layout)))
                    {
                        node.Kind = element.GetType().Name;
                        nodes.Add(node);
                    }
                    foreach (var child in ((IElementController)element).LogicalChildren.ToArray())
                        WalkElement(child, nodes, depth, layer, inherited);
                    return;
            }
            nodes.Add(node);
        }

        private static void WalkList(ListView list, Node node, List<Node> nodes, int depth, int layer)
        {
            node.Kind = "ListView";
            node.Extra = list.IsRefreshing ? "(refreshing)" : null;
            node.Tap = null;
            nodes.Add(node);
            var rows = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            // Every row is listed, whether or not it would fit on the screen, where the platform
            // list draws only the rows in view.
            for (var i = 0; i < rows.Count; i++)
            {
                int index = i;
                var cell = rows[i];
                WalkCell(cell, "row " + (i + 1), nodes, depth + 1, layer, () => list.NotifyRowTapped(index, cell));
            }
        }

        private static void WalkCell(Cell cell, string row, List<Node> nodes, int depth, int layer, Action tap)
        {
            var selected = cell.Parent is ListView list && list.SelectedItem != null && Equals(list.SelectedItem, cell.BindingContext);
            var node = new Node { Target = cell, Kind = row, Extra = selected ? "(selected)" : null, Names = NamesOf(cell), Depth = depth, Layer = layer, Enabled = cell.IsEnabled, Tap = cell.IsEnabled ? tap : null };
            nodes.Add(node);
            if (cell is ViewCell viewCell)
                WalkElement(viewCell.View, nodes, depth + 1, layer, node.Tap);
        }

        // CollectionView: one view per item from the item template, kept while the item stays, as the platform recycles them.
        private static void WalkItems(ItemsView items, Node node, List<Node> nodes, int depth, int layer)
        {
            node.Kind = items.GetType().Name;
            nodes.Add(node);
            var known = s_ItemViews.GetOrCreateValue(items);
            var current = new Dictionary<object, View>();
            var index = 0;
            foreach (var item in items.ItemsSource ?? Array.Empty<object>())
            {
                // A null item is left out and a repeated one is listed once, where the platform
                // CollectionView shows one row per position in ItemsSource.
                if (item == null || current.ContainsKey(item))
                    continue;
                if (!known.TryGetValue(item, out var view))
                {
                    view = (View)items.ItemTemplate.CreateContent();
                    view.BindingContext = item;
                    items.AddLogicalChild(view);
                }
                current[item] = view;
                var row = item;
                // With SelectionMode.Multiple a tap still sets SelectedItem, where Forms adds or
                // removes the item in SelectedItems.
                Action tap = items is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None ? () => selectable.SelectedItem = row : (Action)null;
                var selected = items is SelectableItemsView chosen && Equals(chosen.SelectedItem, item);
                nodes.Add(new Node { Target = item, Kind = "row " + ++index, Extra = selected ? "(selected)" : null, Depth = depth + 1, Layer = layer, Tap = tap });
                WalkElement(view, nodes, depth + 2, layer, tap);
            }
            foreach (var gone in known.Where(k => !current.ContainsKey(k.Key)).ToList())
                items.RemoveLogicalChild(gone.Value);
            known.Clear();
            foreach (var kv in current)
                known[kv.Key] = kv.Value;
        }

        /// <summary>x:Name, AutomationId, StyleId and ClassId, each once.</summary>
        public static string[] NamesOf(Element element)
        {
            string xName = null;
            for (var e = element; e != null && xName == null; e = e.Parent)
                if (NameScope.GetNameScope(e) is NameScope scope)
                    xName = (string)s_NameOf.Invoke(scope, new object[] { element });
            return new[] { xName, element.AutomationId, element.StyleId, element.ClassId }.Where(n => !string.IsNullOrEmpty(n)).Distinct().ToArray();
        }

        public static string ImageName(ImageSource source) => source switch
        {
            FileImageSource file => "image=" + file.File,
            UriImageSource uri => "image=" + uri.Uri,
            null => null,
            _ => "image=" + source.GetType().Name,
        };

        private static string Placeholder(string placeholder) => string.IsNullOrEmpty(placeholder) ? "" : "placeholder=\"" + placeholder + "\"";
        private static string NullIfEmpty(string s) => string.IsNullOrEmpty(s) ? null : s;
    }
}
