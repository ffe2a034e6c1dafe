/*
 * A card control whose three bindable properties are pushed straight into named XAML elements by
 * inline propertyChanged callbacks: HeaderContent goes into cvHeader, BodyContent into cvBody, and
 * IsRequired sets the visibility of lblRequired.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls
{
    /// <summary>
    /// Card with a coloured header and a body; a required card marks its header with "*".
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DetailsCard : ContentView
    {
        /// <summary>
        /// The callbacks cast the new value, so a null header or body clears its container.
        /// </summary>
        public static readonly BindableProperty HeaderContentProperty = BindableProperty.Create(nameof(HeaderContent), typeof(View), typeof(DetailsCard), null, propertyChanged: (b, o, n) => ((DetailsCard)b).cvHeader.Content = (View)n);

        public static readonly BindableProperty BodyContentProperty = BindableProperty.Create(nameof(BodyContent), typeof(View), typeof(DetailsCard), null, propertyChanged: (b, o, n) => ((DetailsCard)b).cvBody.Content = (View)n);

        /// <summary>
        /// propertyChanged runs only when the value differs, so setting false on a new card leaves
        /// lblRequired at whatever visibility the XAML gives it.
        /// </summary>
        public static readonly BindableProperty IsRequiredProperty = BindableProperty.Create(nameof(IsRequired), typeof(bool), typeof(DetailsCard), false, propertyChanged: (b, o, n) => ((DetailsCard)b).lblRequired.IsVisible = (bool)n);

        public DetailsCard()
        {
            InitializeComponent();
        }

        public View HeaderContent
        {
            get => (View)GetValue(HeaderContentProperty);
            set => SetValue(HeaderContentProperty, value);
        }

        public View BodyContent
        {
            get => (View)GetValue(BodyContentProperty);
            set => SetValue(BodyContentProperty, value);
        }

        public bool IsRequired
        {
            get => (bool)GetValue(IsRequiredProperty);
            set => SetValue(IsRequiredProperty, value);
        }
    }
}
