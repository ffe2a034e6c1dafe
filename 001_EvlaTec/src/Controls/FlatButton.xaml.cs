/*
 * Implements a tappable button control that shows an image and, outside image-only mode, a text
 * label beneath it. Each bindable property with a change callback pushes its new value straight
 * into the matching named child from the XAML, so the children only reflect values set after
 * construction. A tap awaits the shrink animation first, then executes the bound command if
 * allowed, then raises OnClicked. IsImageOnly switches the layout between a bare image and a
 * padded, rounded frame with a label.
 */
using System;
using System.Windows.Input;
using EvlaTec.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlatButton
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(FlatButton), null, BindingMode.TwoWay);

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(FlatButton), null, BindingMode.TwoWay);

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(FlatButton), null, BindingMode.TwoWay, null, OnImageSourceChanged);

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(FlatButton), null, BindingMode.TwoWay, null, OnTextChanged);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Defaults to true; Xamarin does not run the change callback for a default value, which is
        /// why the constructor applies image-only layout itself.
        /// </summary>
        public static readonly BindableProperty IsImageOnlyProperty =
            BindableProperty.Create(nameof(IsImageOnly), typeof(bool), typeof(FlatButton), true, BindingMode.TwoWay, null, OnButtonModeChanged);

        public bool IsImageOnly
        {
            get => (bool)GetValue(IsImageOnlyProperty);
            set => SetValue(IsImageOnlyProperty, value);
        }

        public event EventHandler<EventArgs> OnClicked;

        public FlatButton()
        {
            InitializeComponent();

            // Without this call a new button would keep whatever layout the XAML declares until
            // IsImageOnly is first changed.
            ChangeButtonMode(true);
        }

        public static void OnImageSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (FlatButton)bindable;

            // A null value clears the displayed image.
            control.imgContentImage.Source = (ImageSource)newValue;
        }

        public static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control  = (FlatButton)bindable;
            var newText = (string)newValue;

            control.lblText.Text = newText;
        }

        /// <summary>
        /// Runs whenever IsImageOnly changes, so toggling it at runtime re-lays out the control.
        /// </summary>
        public static void OnButtonModeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (FlatButton)bindable;
            var newMode = (bool)newValue;

            control.ChangeButtonMode(newMode);
        }

        private async void OnImageTapped(object sender, System.EventArgs e)
        {
            await this.RunShrinkAnimation();

            // IsEnabled is checked here because tapping still reaches this handler when the
            // control is disabled; CanExecute gets the same CommandParameter that Execute
            // receives.
            if (IsEnabled && Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }

            // Raised on every tap, even when the command is missing, refused or the control is
            // disabled.
            OnClicked?.Invoke(sender, e);
        }

        private void ChangeButtonMode(bool isImageOnly)
        {
            if (isImageOnly)
            {
                frmContentFrame.Padding = new Thickness(0);
                frmContentFrame.CornerRadius = 0;

                // Spanning both rows lets the image fill the space the hidden label would
                // otherwise take.
                Grid.SetRowSpan(imgContentImage, 2);

                lblText.IsVisible = false;
            }
            else
            {
                frmContentFrame.Padding = new Thickness(5);
                frmContentFrame.CornerRadius = 4;

                // Back to one row so the now-visible label gets the second row.
                Grid.SetRowSpan(imgContentImage, 1);

                lblText.IsVisible = true;
            }
        }
    }
}
