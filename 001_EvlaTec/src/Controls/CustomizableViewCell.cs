/*
 * Plain Xamarin.Forms view cell that adds no behaviour of its own.
 */
namespace EvlaTec.Controls
{
    public class CustomizableViewCell: Xamarin.Forms.ViewCell
    {
        public CustomizableViewCell()
        {
        }
    }
}
