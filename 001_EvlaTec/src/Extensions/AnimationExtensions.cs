/*
 * Plays a pulse: scale to 80% over 100 ms, hold 100 ms, then scale back to full size over 100 ms,
 * about 300 ms in all. The ContentView overload repeats the VisualElement body.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvlaTec.Extensions
{
    public static class AnimationExtensions
    {
        public static async Task RunShrinkAnimation(this VisualElement view)
        {
            await view.ScaleTo(0.8, 100, Easing.Linear);
            await Task.Delay(100);
            await view.ScaleTo(1, 100, Easing.Linear);
        }
        public static async Task RunShrinkAnimation(this ContentView view)
        {
            await view.ScaleTo(0.8, 100, Easing.Linear);
            await Task.Delay(100);
            await view.ScaleTo(1, 100, Easing.Linear);
        }
    }
}
