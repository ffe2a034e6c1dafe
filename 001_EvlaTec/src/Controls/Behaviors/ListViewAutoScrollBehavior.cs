/*
 * Scrolls a ListView to its last item, with animation, whenever an item appears and the
 * ItemsSource count differs from the last count seen.
 */
using System.Linq;
using Xamarin.Forms;

namespace EvlaTec.Controls.Behaviors
{
    public class ListViewAutoScrollBehavior : Behavior<ListView>
    {
        private int _itemSourceCount;

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);            
            bindable.ItemAppearing += _listView_ItemAppearing;            
        }
        protected override void OnDetachingFrom(ListView bindable)
        {
            base.OnDetachingFrom(bindable);            
            bindable.ItemAppearing -= _listView_ItemAppearing;
        }

        void _listView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var listView = (ListView)sender;
            var itemCount = listView.ItemsSource.Cast<object>().Count();

            // The stored count starts at 0, so the first appearing row of a non-empty list scrolls
            // once. For example, going from 5 to 6 items scrolls once, and later appearances while
            // the list still holds 6 do nothing.
            if (itemCount != _itemSourceCount)
            {
                _itemSourceCount = itemCount;
                var lastObject = listView.ItemsSource.Cast<object>().LastOrDefault();
                listView.ScrollTo(lastObject, ScrollToPosition.MakeVisible, true);
            }
        }
    }
}
