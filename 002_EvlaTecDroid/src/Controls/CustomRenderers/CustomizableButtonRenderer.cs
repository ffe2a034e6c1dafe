/*
 * Renders CustomizableButton on Android with the AppCompat button renderer and maps its
 * HorizontalTextAlignment onto the native button's gravity. The alignment is applied when an
 * element is attached, and again whenever that one bindable property changes.
 */
using Android.Content;
using Android.Views;
using EvlaTec.Controls.CustomRenderer;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(CustomizableButton), typeof(EvlaTec.Droid.Controls.CustomRenderers.CustomizableButtonRenderer))]
namespace EvlaTec.Droid.Controls.CustomRenderers
{
    public class CustomizableButtonRenderer: Xamarin.Forms.Platform.Android.AppCompat.ButtonRenderer
    {
        public CustomizableButtonRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Shadows the base Element with a cast to CustomizableButton, the type the ExportRenderer
        /// attribute registers this renderer for.
        /// </summary>
        public new CustomizableButton Element
        {
            get
            {

                return (CustomizableButton)base.Element;
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            if (Element != null) 
            {
                ApplyTextAlignment();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Only the alignment property re-runs the gravity mapping; all other property changes
            // are left to the base renderer.
            if (e.PropertyName == CustomizableButton.HorizontalTextAlignmentProperty.PropertyName)
            {
                ApplyTextAlignment();
            }
        }

        private void ApplyTextAlignment()
        {
            // Assigning Gravity replaces the control's whole gravity value, including its vertical
            // part.
            Control.Gravity = ConvertToHorizontalGravityFlags(Element.HorizontalTextAlignment);
        }

        private GravityFlags ConvertToHorizontalGravityFlags(TextAlignment alignment)
        {
            // Center gives GravityFlags.Center, which centres on both axes. End gives Right, and
            // Start or any other value gives Left.
            switch (alignment)
            {
                case TextAlignment.Center:
                    return GravityFlags.Center;
                case TextAlignment.End:
                    return GravityFlags.Right;
                default:
                    return GravityFlags.Left;
            }
        }
    }
}
