/*
 * Picker subclass that adds no members and is kept as a separate type.
 */
using Xamarin.Forms;

namespace EvlaTec.Controls.CustomRenderer
{
    public class StatusPicker : Picker
    {       
        public StatusPicker() : base()
        {

        }
    }
}
