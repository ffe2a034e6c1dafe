// Stand-in for the Rg.Plugins.Popup package (PopupPage, PopupNavigation, ScaleAnimation): members 001 uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty HasSystemPaddingProperty = BindableProperty.Create(nameof(HasSystemPadding), typeof(bool), typeof(PopupPage), true);
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty = BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);
        public static readonly BindableProperty BackgroundInputTransparentProperty = BindableProperty.Create(nameof(BackgroundInputTransparent), typeof(bool), typeof(PopupPage), false);
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage));

        public bool HasSystemPadding { get => (bool)GetValue(HasSystemPaddingProperty); set => SetValue(HasSystemPaddingProperty, value); }
        public bool CloseWhenBackgroundIsClicked { get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty); set => SetValue(CloseWhenBackgroundIsClickedProperty, value); }
        public bool BackgroundInputTransparent { get => (bool)GetValue(BackgroundInputTransparentProperty); set => SetValue(BackgroundInputTransparentProperty, value); }
        public IPopupAnimation Animation { get => (IPopupAnimation)GetValue(AnimationProperty); set => SetValue(AnimationProperty, value); }

        /// <summary>
        /// This is the only animation hook here: there are no appearing or disappearing-end
        /// callbacks, and Animation is stored but never played.
        /// </summary>
        protected virtual void OnDisappearingAnimationBegin() { }

        internal void SendDisappearingAnimationBegin() => OnDisappearingAnimationBegin();

        // Not handled by the page itself: whoever delivers the back press closes the popup.
        protected override bool OnBackButtonPressed() => false;

        // A tap outside the content: closes the popup when CloseWhenBackgroundIsClicked.
        public void SendBackgroundClick()
        {
            // Only the property decides; this stub offers no BackgroundClicked event or
            // OnBackgroundClicked override.
            if (CloseWhenBackgroundIsClicked && PopupNavigation.Instance.PopupStack.Contains(this))
                PopupNavigation.Instance.Remove(this);
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Pages;

    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        readonly List<PopupPage> _stack = new List<PopupPage>();

        PopupNavigation() { PopupStack = _stack.AsReadOnly(); }

        // Open popups, bottom first; the last one is on top.
        public IReadOnlyList<PopupPage> PopupStack { get; }

        /// <summary>
        /// animate is ignored: the page is added and gets its appearing call at once, with no
        /// animation.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (_stack.Contains(page))
                throw new InvalidOperationException("The page has been pushed already.");
            _stack.Add(page);
            page.Parent = Application.Current;
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_stack.Count == 0)
                throw new IndexOutOfRangeException("No Page in PopupStack");
            Remove(_stack[_stack.Count - 1]);
            return Task.CompletedTask;
        }

        readonly HashSet<PopupPage> _closing = new HashSet<PopupPage>();

        // A popup whose closing asks to close it again is closed once.
        internal void Remove(PopupPage page)
        {
            if (!_closing.Add(page))
                return;
            page.SendDisappearingAnimationBegin();
            _stack.Remove(page);
            _closing.Remove(page);
            page.SendDisappearing();
            page.Parent = null;
        }
    }
}

namespace Rg.Plugins.Popup.Animations
{
    using Rg.Plugins.Popup.Enums;

    public interface IPopupAnimation { }

    public class ScaleAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; }
        public double ScaleOut { get; set; }
        public uint DurationIn { get; set; }
        public uint DurationOut { get; set; }
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; }
    }
}

namespace Rg.Plugins.Popup.Enums
{
    /// <summary>
    /// Only Center is defined here; the package's enum also has left, right, top and bottom
    /// options.
    /// </summary>
    public enum MoveAnimationOptions { Center }
}

namespace Rg.Plugins.Popup.Extensions
{
    // Namespace named by a using in 001; nothing from it is called.
    internal static class NavigationExtensions { }
}
