/*
 * A toolbar control whose three properties are applied by change callbacks to lblTitle and
 * grdToolbar. The title label starts bound to the theme resource ToolbarTitle and goes back to it
 * whenever Title becomes null or empty. An explicit title overrides the resource only while it is
 * set.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls
{
    /// <summary>
    /// Top bar of every page: back button, title, and the menu button with its notification
    /// indicator. Its BindingContext is the page's NavigationToolbarViewModel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationToolbar : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(NavigationToolbar), null, propertyChanged: OnTitleChanged);

        public static readonly BindableProperty IsTitleOfDetailTypeProperty = BindableProperty.Create(nameof(IsTitleOfDetailType), typeof(bool), typeof(NavigationToolbar), false, propertyChanged: OnIsTitleOfDetailTypeChanged);

        public static readonly BindableProperty ToolbarBackgroundColorProperty = BindableProperty.Create(nameof(ToolbarBackgroundColor), typeof(Color), typeof(NavigationToolbar), Color.Default, propertyChanged: OnToolbarBackgroundColorChanged);

        public NavigationToolbar()
        {
            InitializeComponent();

            // Until a page gives a title, the theme's toolbar title shows.
            lblTitle.SetDynamicResource(Label.TextProperty, "ToolbarTitle");
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// Detail pages show a smaller, plain title.
        /// </summary>
        public bool IsTitleOfDetailType
        {
            get => (bool)GetValue(IsTitleOfDetailTypeProperty);
            set => SetValue(IsTitleOfDetailTypeProperty, value);
        }

        public Color ToolbarBackgroundColor
        {
            get => (Color)GetValue(ToolbarBackgroundColorProperty);
            set => SetValue(ToolbarBackgroundColorProperty, value);
        }

        private static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var toolbar = (NavigationToolbar)bindable;

            // Setting Text directly replaces the dynamic-resource link, so clearing the title must
            // set the link again rather than leave the last text showing.
            if (string.IsNullOrEmpty((string)newValue))
            {
                toolbar.lblTitle.SetDynamicResource(Label.TextProperty, "ToolbarTitle");
            }
            else
            {
                toolbar.lblTitle.Text = (string)newValue;
            }
        }

        private static void OnIsTitleOfDetailTypeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var toolbar = (NavigationToolbar)bindable;
            // The detail style is 16 and regular; otherwise the title is 20 and bold. The callback
            // fires only on a change, so with the default false the label keeps its XAML font
            // until the property is set to true.
            toolbar.lblTitle.FontSize = (bool)newValue ? 16 : 20;
            toolbar.lblTitle.FontAttributes = (bool)newValue ? FontAttributes.None : FontAttributes.Bold;
        }

        /// <summary>
        /// The initial value is Color.Default, so the grid keeps its XAML background until a page
        /// sets another colour.
        /// </summary>
        private static void OnToolbarBackgroundColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((NavigationToolbar)bindable).grdToolbar.BackgroundColor = (Color)newValue;
        }
    }
}
