using EvlaTec.Controls;
using EvlaTec.Controls.CustomButtons;
using EvlaTec.Converters.Shipment;
using EvlaTec.Core.BLL;
using EvlaTec.Core.Common;
using EvlaTec.Core.Interfaces.Services;
using EvlaTec.Core.Models;
using AppSped.Custom;
using EvlaTec.ViewModels;
using EvlaTec.Views.Base;
using Autofac;
using FFImageLoading;
using FFImageLoading.Cache;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views\\StatusPageView.xaml")]
    public partial class StatusPageView : PageViewBase
    {
        /// <summary>
        /// One shared template for all instances; the factory builds a fresh grid per item, so no
        /// view is reused across lists.
        /// </summary>
        private static readonly DataTemplate OptionItemTemplate = new DataTemplate(CreateOptionItemView);

        private static readonly DataTemplate DocumentTemplate = new DataTemplate(() => new DocumentView());

        public StatusPageView()
        {
            __InitComponentRuntime();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // BindingContext is cast directly, so anything other than a StatusViewModel (or null)
            // throws here; a null context skips the location shutdown.
            var vm = (StatusViewModel)BindingContext;
            // Location reading is switched off before the base call so it stops whenever the page
            // leaves the screen, not only when it is destroyed.
            if (vm != null)
                vm.ReadingLocation = false;

            base.OnDisappearing();
        }

        private static object CreateOptionItemView()
        {
            var grid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 5)
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Fixed one-unit row holds the separator line under each option.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

            var label = new Label
            {
                FontSize = 12
            };
            Grid.SetColumn(label, 0);
            Grid.SetRow(label, 0);
            label.SetBinding(Label.TextProperty, "Text");
            label.SetDynamicResource(Label.TextColorProperty, "ShipmentSecondaryTextColor");
            grid.Children.Add(label);

            var toggle = new Switch();
            Grid.SetColumn(toggle, 1);
            Grid.SetRow(toggle, 0);
            // Two-way by Switch default, so toggling writes IsSelected back on the item.
            toggle.SetBinding(Switch.IsToggledProperty, "IsSelected");
            grid.Children.Add(toggle);

            var separator = new BoxView
            {
                BackgroundColor = Color.Silver,
                HeightRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(separator, 1);
            Grid.SetColumn(separator, 0);
            // Spans both columns so the line runs under the label and the switch.
            Grid.SetColumnSpan(separator, 2);
            grid.Children.Add(separator);

            return grid;
        }
    }

}
