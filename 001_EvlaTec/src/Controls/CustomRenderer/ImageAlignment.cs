/*
 * Enum with two members, Left and Right, for image alignment.
 */
using Xamarin.Forms;

namespace EvlaTec.Controls.CustomRenderer
{
    public enum ImageAlignment
    {
        Left,
        Right
    }
}
