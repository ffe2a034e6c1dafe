/*
 * A content view that shows a dashboard image and can shrink its layout through two bindable
 * properties. Each property change runs a static callback, which casts the bindable object back to
 * the Dashboard and writes to elements named in its XAML. DashboardImage is copied into the image
 * element. UseSmallImage set to true fixes the layout's height and clips its content. The
 * callbacks depend on the elements that InitializeComponent creates in the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using EvlaTec.Helpers;

namespace EvlaTec.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Dashboard : ContentView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EvlaTec.Controls.Dashboard"/> class.
        /// </summary>
        public Dashboard()
        {
            // Creates the XAML elements, including imgDashboardImage and slLayout, which the
            // change callbacks write to.
            this.InitializeComponent();
        }

        public ImageSource DashboardImage
        {
            get { return (ImageSource)this.GetValue(DashboardImageProperty); }
            set { this.SetValue(DashboardImageProperty, value); }
        }

        public bool UseSmallImage
        {
            get { return (bool)this.GetValue(UseSmallImageProperty); }
            set { this.SetValue(UseSmallImageProperty, value); }
        }

        /// <summary>
        /// Binds two-way by default. OnDashboardImageChanged forwards each new value to the image
        /// element.
        /// </summary>
        public static readonly BindableProperty DashboardImageProperty =
           BindableProperty.Create(
               propertyName: "DashboardImage",
               returnType: typeof(ImageSource),
               declaringType: typeof(Dashboard),
               defaultValue: default(ImageSource),
               defaultBindingMode: BindingMode.TwoWay,
               propertyChanged: OnDashboardImageChanged
           );

        public static void OnDashboardImageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Returns early when the old and new values are the same object, so the image source
            // is not set again.
            if (oldValue == newValue)
                return;

            (bindable as Dashboard).imgDashboardImage.Source = (ImageSource)newValue;
        }

        /// <summary>
        /// Binds two-way by default. OnUseSmallImageChanged applies the value to the layout.
        /// </summary>
        public static readonly BindableProperty UseSmallImageProperty =
           BindableProperty.Create(
               propertyName: "UseSmallImage",
               returnType: typeof(bool),
               declaringType: typeof(Dashboard),
               defaultValue: null,
               defaultBindingMode: BindingMode.TwoWay,
               propertyChanged: OnUseSmallImageChanged
           );

        static void OnUseSmallImageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue == newValue)
                return;

            var control = bindable as Dashboard;

            // Only true changes the layout. The height request is pinned to 64, and anything
            // beyond that is clipped. A false value leaves the layout as it already is.
            if ((bool)newValue)
            {
                control.slLayout.HeightRequest = 64;
                control.slLayout.IsClippedToBounds = true;
            }
        }
    }
}
