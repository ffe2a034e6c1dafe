/*
 * A badge whose NotificationCount callback writes the number into lblCount and shows the control
 * only for counts above zero.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls
{
    /// <summary>
    /// Red badge with a count; hidden while the count is 0.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationCircle : ContentView
    {
        public static readonly BindableProperty NotificationCountProperty = BindableProperty.Create(nameof(NotificationCount), typeof(int), typeof(NotificationCircle), 0, propertyChanged: OnNotificationCountChanged);

        public NotificationCircle()
        {
            InitializeComponent();
        }

        public int NotificationCount
        {
            get => (int)GetValue(NotificationCountProperty);
            set => SetValue(NotificationCountProperty, value);
        }

        private static void OnNotificationCountChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var circle = (NotificationCircle)bindable;
            circle.lblCount.Text = newValue.ToString();
            // Negative counts also hide the badge. The callback runs only on a change, so a new
            // control at the default 0 keeps its XAML visibility until a count arrives.
            circle.IsVisible = (int)newValue > 0;
        }
    }
}
