/*
 * Wraps a supplied content page as the root page of a Xamarin.Forms navigation stack.
 */
using Xamarin.Forms;

namespace EvlaTec.Views
{
    public class MainPageContainerView : NavigationPage
    {
        public MainPageContainerView(ContentPage mainPage) : base(mainPage)
        {
        }
    }
}
