/*
 * Renders StatusPicker with the standard picker renderer, giving its native text field an italic
 * typeface and turning off typing suggestions.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views.InputMethods;
using EvlaTec.Controls.CustomRenderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

[assembly: ExportRenderer(typeof(StatusPicker), typeof(EvlaTec.Droid.Controls.CustomRenderers.StatusPickerRenderer))]
namespace EvlaTec.Droid.Controls.CustomRenderers
{
    public class StatusPickerRenderer : PickerRenderer
    {
        public StatusPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            // The styling is applied only on the first attach, when there is no previous element,
            // so it is set once per native control.
            if(e.OldElement == null)
            {
                Control.SetTypeface(Typeface.DefaultFromStyle(TypefaceStyle.Italic),TypefaceStyle.Italic);
                Control.InputType = Android.Text.InputTypes.TextFlagNoSuggestions;
            }
        }
    }
}
