/*
 * Button subclass that adds a bindable HorizontalTextAlignment property. This class only stores
 * the value and never reads it itself, and no default value is supplied when the property is
 * created.
 */
using Xamarin.Forms;

namespace EvlaTec.Controls.CustomRenderer
{
    public class CustomizableButton : Button
    {
        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(CustomizableButton));

        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)this.GetValue(HorizontalTextAlignmentProperty); }
            set { this.SetValue(HorizontalTextAlignmentProperty, value); }
        }        

        public CustomizableButton() : base() {}
    }
}
