/*
 * Code-behind for the status page: it attaches shared item templates to the substatus and document
 * repeaters and manages the signature pad as the page appears and disappears. When the view model
 * reports that photo taking is in progress, the page hides and shows again, so the pad only has
 * its touch effects removed and restored. Otherwise it is disposed on disappearing and initialized
 * again on appearing.
 */
using EvlaTec.Controls;
using EvlaTec.ViewModels.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StatusPageView : Base.PageViewBase
    {
        /// <summary>
        /// Static templates are shared by every page instance. Each template calls its factory to
        /// build a fresh view for every item.
        /// </summary>
        private static readonly DataTemplate OptionItemTemplate = new DataTemplate(CreateOptionItemView);

        private static readonly DataTemplate DocumentTemplate = new DataTemplate(() => new DocumentView());

        public StatusPageView()
        {
            InitializeComponent();
            rptSubstatuses.ItemTemplate = OptionItemTemplate;
            rptDocuments.ItemTemplate = DocumentTemplate;
        }

        protected override void OnAppearing()
        {
            // The cast throws if ViewModel is not a StatusPageViewModel.
            if (!((StatusPageViewModel)(object)ViewModel).IsPhotoTakingInProgress)
            {
                spadSignature.Initialize();
            }
            else
            {
                spadSignature.AddTouchEffects();
            }

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            if(!((StatusPageViewModel)(object)ViewModel).IsPhotoTakingInProgress)
            {
                spadSignature.Dispose();
            }
            else
            {
                spadSignature.RemoveTouchEffects();
            }

            base.OnDisappearing();
        }

        /// <summary>
        /// Builds a two-row grid. The first row has the label in a star column and the switch in an
        /// auto column. The second row is one unit high and holds a separator spanning both
        /// columns.
        /// </summary>
        private static object CreateOptionItemView()
        {
            var grid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 5)
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

            var label = new Label
            {
                FontSize = 12
            };
            Grid.SetColumn(label, 0);
            Grid.SetRow(label, 0);
            label.SetBinding(Label.TextProperty, "Text");
            // A dynamic resource lets the text color follow runtime resource changes.
            label.SetDynamicResource(Label.TextColorProperty, "ShipmentSecondaryTextColor");
            grid.Children.Add(label);

            var toggle = new Switch();
            Grid.SetColumn(toggle, 1);
            Grid.SetRow(toggle, 0);
            // IsToggled binds two-way by default, so flipping the switch writes back to
            // IsSelected.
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
            Grid.SetColumnSpan(separator, 2);
            grid.Children.Add(separator);

            return grid;
        }
    }
}
