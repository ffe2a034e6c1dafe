using Xamarin.Forms;

namespace EvlaTec.Controls.TouchTracking
{
    /// <summary>
    /// Reports every touch on the view it is attached to; the platform effect registered as
    /// "EvlaTec.TouchEffect" calls OnTouchAction.
    /// </summary>
    public class TouchEffect : RoutingEffect
    {
        public event TouchActionEventHandler TouchAction;

        public TouchEffect() : base("EvlaTec.TouchEffect")
        {
        }

        /// <summary>
        /// When true, the view keeps getting a touch's moves after the finger leaves it.
        /// </summary>
        public bool Capture { set; get; }

        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            TouchAction?.Invoke(element, args);
        }
    }
}
