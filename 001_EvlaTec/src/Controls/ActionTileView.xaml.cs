/*
 * A tile control whose body view comes from BodyContent and is copied into the cvBody container.
 * Tapping the tile awaits the shrink animation on frmTile, and only after it finishes does it call
 * LaunchNextAction with a null argument.
 */
using System;
using EvlaTec.Controls.Base;
using EvlaTec.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls
{
    /// <summary>
    /// Dashboard tile; a tap shrinks it and runs the tile view model's next action.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActionTileView : ControlViewBase
    {
        public static readonly BindableProperty BodyContentProperty = BindableProperty.Create(nameof(BodyContent), typeof(View), typeof(ActionTileView), null, propertyChanged: OnBodyContentChanged);

        public ActionTileView()
        {
            InitializeComponent();
        }

        public View BodyContent
        {
            get => (View)GetValue(BodyContentProperty);
            set => SetValue(BodyContentProperty, value);
        }

        /// <summary>
        /// The bindable property system calls this after BodyContent changes. Assigning null
        /// empties the body container.
        /// </summary>
        private static void OnBodyContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ActionTileView)bindable).cvBody.Content = (View)newValue;
        }

        private async void OnTileTapped(object sender, EventArgs e)
        {
            await frmTile.RunShrinkAnimation();
            LaunchNextAction(null);
        }
    }
}
