using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls
{
    public partial class EventsGroupView : ContentView
    {
        #region Propriedades de Propriedades
        /// <summary>
        /// The registered name must stay "ClickCommand" to match the wrapper below; the default is
        /// null until a binding or setter supplies a command.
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
    }
}
