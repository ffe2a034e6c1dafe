/*
 * Label subclass that adds no members and exists only as a distinct type.
 */
using Xamarin.Forms;

namespace EvlaTec.Controls.CustomRenderer
{
    public class ChatLabel : Label
    {
        public ChatLabel() : base()
        {

        }
    }
}
