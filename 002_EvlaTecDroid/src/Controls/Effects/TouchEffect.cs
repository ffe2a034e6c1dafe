/*
 * Feeds the Android touch events of an element's native view into the shared Forms TouchEffect as
 * TouchActionEventArgs. OnAttached picks the native control, or the container when there is none,
 * and finds the Forms effect of that type on the element. It subscribes only when both exist, and
 * OnDetached unsubscribes under the same condition. OnTouch converts each event's pointer id,
 * position and action into one call on the Forms effect.
 */
using System.Linq;
using Android.Views;
using EvlaTec.Controls.TouchTracking;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("EvlaTec")]
[assembly: ExportEffect(typeof(EvlaTec.Droid.Controls.Effects.TouchEffect), "TouchEffect")]

namespace EvlaTec.Droid.Controls.Effects
{
    /// <summary>
    /// Android side of "EvlaTec.TouchEffect": hands the view's touches, in device-independent units,
    /// to the Forms effect. Android keeps sending a touch's moves to the view that took its down
    /// event, so a touch always stays captured.
    /// </summary>
    public class TouchEffect : PlatformEffect
    {
        private Android.Views.View _view;
        private EvlaTec.Controls.TouchTracking.TouchEffect _formsEffect;

        protected override void OnAttached()
        {
            // Layout elements have no Control, so their container view receives the touches.
            _view = Control ?? Container;
            // Without a Forms effect of this type on the element, nothing is subscribed.
            _formsEffect = Element.Effects.OfType<EvlaTec.Controls.TouchTracking.TouchEffect>().FirstOrDefault();

            if (_formsEffect != null && _view != null)
            {
                _view.Touch += OnTouch;
            }
        }

        protected override void OnDetached()
        {
            if (_formsEffect != null && _view != null)
            {
                _view.Touch -= OnTouch;
            }
        }

        private void OnTouch(object sender, Android.Views.View.TouchEventArgs args)
        {
            var motionEvent = args.Event;
            // For Down and Up this is the pointer that changed; Android reports index 0 for Move,
            // so a move gives the position of the first pointer only.
            var pointerIndex = motionEvent.ActionIndex;
            var id = motionEvent.GetPointerId(pointerIndex);
            // FromPixels divides by the display density: at density 2, a touch at x = 300 px
            // becomes 150.
            var location = new Point(_view.Context.FromPixels(motionEvent.GetX(pointerIndex)), _view.Context.FromPixels(motionEvent.GetY(pointerIndex)));

            // ActionMasked removes the pointer index bits, so a second finger's PointerDown and
            // PointerUp fall into the same cases as Down and Up. Any other action, such as hover,
            // is ignored.
            switch (motionEvent.ActionMasked)
            {
                case MotionEventActions.Down:
                case MotionEventActions.PointerDown:
                    _formsEffect.OnTouchAction(Element, new TouchActionEventArgs(id, TouchActionType.Pressed, location, true));
                    break;
                case MotionEventActions.Move:
                    _formsEffect.OnTouchAction(Element, new TouchActionEventArgs(id, TouchActionType.Moved, location, true));
                    break;
                case MotionEventActions.Up:
                case MotionEventActions.PointerUp:
                    _formsEffect.OnTouchAction(Element, new TouchActionEventArgs(id, TouchActionType.Released, location, false));
                    break;
                case MotionEventActions.Cancel:
                    _formsEffect.OnTouchAction(Element, new TouchActionEventArgs(id, TouchActionType.Cancelled, location, false));
                    break;
            }
        }
    }
}
