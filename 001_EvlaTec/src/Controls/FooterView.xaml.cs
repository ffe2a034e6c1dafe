// ReSharper disable InconsistentNaming
namespace EvlaTec.Controls
{
    using EvlaTec.Localizations;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FooterView : ContentView
    {
        /// <summary>
        /// InitializeComponent builds the named XAML elements such as grdContainer and lblMessage,
        /// so it has to run before InitializeControl and before either change callback can touch
        /// them.
        /// </summary>
        public FooterView()
        {
            InitializeComponent();

            // InitializeControl paints the grid red. Because FooterBackgroundColor defaults to
            // Color.Default and its callback only fires when the value actually changes, the
            // footer stays red until a different color is assigned.
            InitializeControl();
        }

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public Color FooterBackgroundColor
        {
            get => (Color)GetValue(FooterBackgroundColorProperty);
            set => SetValue(FooterBackgroundColorProperty, value);
        }

        public static readonly BindableProperty FooterBackgroundColorProperty = BindableProperty.Create(nameof(FooterBackgroundColor), typeof(Color),
            typeof(FooterView), Color.Default, BindingMode.OneWay, propertyChanged: OnFooterBackgroundColorChanged);

        public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string),
            typeof(FooterView), string.Empty, BindingMode.OneWay, propertyChanged: OnMessageChanged);

        /// <summary>
        /// Copies the new color straight onto the container grid. The property value and the grid's
        /// color can still differ, because InitializeControl sets the grid directly without going
        /// through this property.
        /// </summary>
        public static void OnFooterBackgroundColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((FooterView)bindable).grdContainer.BackgroundColor = (Color)newValue;
        }

        /// <summary>
        /// The default empty string never triggers this callback, so lblMessage keeps its XAML text
        /// until Message is given a non-empty value.
        /// </summary>
        public static void OnMessageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((FooterView)bindable).lblMessage.Text = (string)newValue;
        }

        private void InitializeControl()
        {
            grdContainer.BackgroundColor = Color.Red;
        }
    }
}
