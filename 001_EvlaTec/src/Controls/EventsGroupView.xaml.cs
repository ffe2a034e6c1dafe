/*
 * Shows a list cell that, when tapped, plays a shrink animation on its content and then runs its
 * binding context's NextActionCommand with a null parameter.
 */
using System;
using System.Windows.Input;
using EvlaTec.Extensions;
using EvlaTec.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsGroupView : ViewCell
    {
        #region Propriedades de Propriedades
        /// <summary>
        /// Bindable so XAML can set or bind ClickCommand; the default value is null.
        /// </summary>
        public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create("ClickCommand", typeof(ICommand), typeof(EventsGroupView), null);
        #endregion

        #region Construtores
        public EventsGroupView() { InitializeComponent(); }
        #endregion

        #region Métodos de Propriedades
        public ICommand ClickCommand
        {
            get => (ICommand)GetValue(ClickCommandProperty);
            set => SetValue(ClickCommandProperty, value);
        }
        #endregion

        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Awaited so the command runs only after the animation has finished.
            await View.RunShrinkAnimation();

            LaunchNextAction(null);
        }

        void LaunchNextAction(object parameter)
        {
            var viewmodel = BindingContext as ViewModelBase;
            // Does nothing if the binding context is null or is not a ViewModelBase.
            viewmodel?.NextActionCommand.Execute(parameter);
        }
    }
}
