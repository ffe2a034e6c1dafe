/*
 * Builds the settings page entirely in code as a gradient root grid with three rows: a toolbar, a
 * scrolling middle area and a footer. The scrolling area stacks a general-settings card, a card
 * holding geolocation and iOS-only geolocation sub-cards, and a logout button, all bound by path
 * to the page's binding context. Localized text comes from indexer bindings on
 * DynamicResourceLoader.Instance, and small static helpers build the repeated labels, entries,
 * switches and buttons and set their grid cells.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using EvlaTec.Controls;
using EvlaTec.Converters;
using EvlaTec.ViewModels;
using ZXing.Net.Mobile.Forms;
using EvlaTec.Localizations;
using EvlaTec.Views.Base;
using EvlaTec.Controls.CustomRenderer;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Pages;

namespace EvlaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPageView : Base.PageViewBase
    {
        private SettingsPageView pViewSettings;
        private ContentView MainContent;

        public SettingsPageView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The cast requires the binding context to be a SettingsPageViewModel, or it throws
        /// InvalidCastException. The save command executes before the base back-button handling
        /// runs.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ((SettingsPageViewModel)BindingContext).SaveDataCommand.Execute(null);
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Resources is assigned before the later lookups of both converters by key, which would
        /// fail if the dictionary lacked them.
        /// </summary>
        private void InitializeComponent()
        {
            var localizer = DynamicResourceLoader.Instance;

            var nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            ((INameScope)nameScope).RegisterName("pViewSettings", this);
            if (StyleId == null)
                StyleId = "pViewSettings";

            var mainContent = new ContentView();
            ((INameScope)nameScope).RegisterName("MainContent", mainContent);
            if (mainContent.StyleId == null)
                mainContent.StyleId = "MainContent";

            pViewSettings = this;
            MainContent = mainContent;

            Resources = new ResourceDictionary
            {
                { "InvertedBoolConverter", new InvertedBoolConverter() },
                { "UriToStringConverter", new UriToStringConverter() }
            };

            // Page background
            var rootGrid = new GradientGrid();
            rootGrid.SetDynamicResource(GradientGrid.StartColorProperty, "PageBackgroundGradientStartColor");
            rootGrid.SetDynamicResource(GradientGrid.EndColorProperty, "PageBackgroundGradientEndColor");
            rootGrid.SetDynamicResource(GradientGrid.SolidBackgroundColorProperty, "StandardBackgroundColor");
            rootGrid.SetValue(GradientGrid.StartXPercentageProperty, 0.65f);
            rootGrid.SetValue(GradientGrid.StartYPercentageProperty, 0.35f);
            rootGrid.SetValue(GradientGrid.EndXPercentageProperty, 0.15f);
            rootGrid.SetValue(GradientGrid.EndYPercentageProperty, 0.9f);
            rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100, GridUnitType.Star) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Toolbar
            var toolbar = new NavigationToolbar();
            Grid.SetRow(toolbar, 0);
            Grid.SetColumn(toolbar, 0);
            toolbar.SetBinding(BindingContextProperty, new Binding("ToolbarViewModel", BindingMode.TwoWay));
            toolbar.SetBinding(NavigationToolbar.TitleProperty, new Binding("[SettingsActionText]", source: localizer));
            rootGrid.Children.Add(toolbar);

            var scrollView = new ScrollView { Orientation = ScrollOrientation.Vertical };
            Grid.SetRow(scrollView, 1);
            Grid.SetColumn(scrollView, 0);

            var stackLayout = new StackLayout { Orientation = StackOrientation.Vertical };

            // General settings
            var generalCard = new DetailsCard { Margin = new Thickness(20, 10, 20, 0) };
            Grid.SetRow(generalCard, 0);

            var generalHeaderLabel = CreateHeaderLabel("GeneralSettingsText");
            var apiTracingTap = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            apiTracingTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("APITracingCommand"));
            generalHeaderLabel.GestureRecognizers.Add(apiTracingTap);
            var generalHeaderGrid = new Grid();
            generalHeaderGrid.Children.Add(generalHeaderLabel);
            generalCard.SetValue(DetailsCard.HeaderContentProperty, generalHeaderGrid);

            var generalBodyGrid = new Grid();
            AddAutoRows(generalBodyGrid, 2);

            var generalFieldsGrid = new Grid { Margin = new Thickness(15, 15, 15, 0) };
            Grid.SetRow(generalFieldsGrid, 0);
            AddAutoRows(generalFieldsGrid, 8);

            generalFieldsGrid.Children.Add(CreateFieldLabel("UserText", 0));
            generalFieldsGrid.Children.Add(CreateFieldEntry("User", 1, true, false));
            generalFieldsGrid.Children.Add(CreateFieldLabel("URLText", 2));

            var webApiPicker = new Picker();
            Grid.SetRow(webApiPicker, 3);
            webApiPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("AvailableWebApis"));
            webApiPicker.SetBinding(Picker.SelectedItemProperty, new Binding("CurrentWebApi"));
            webApiPicker.ItemDisplayBinding = new Binding("URL", converter: (IValueConverter)Resources["UriToStringConverter"]);
            generalFieldsGrid.Children.Add(webApiPicker);

            generalFieldsGrid.Children.Add(CreateFieldLabel("LanguageText", 4));

            var languageSelector = new LanguageSelector();
            languageSelector.SetBinding(LanguageSelector.RefreshStateCommandProperty, new Binding("RefreshLanguageSelectorStateCommand", BindingMode.OneWayToSource));
            Grid.SetRow(languageSelector, 5);
            languageSelector.SetBinding(LanguageSelector.LocalizationManagerProperty, new Binding("ServiceAccessor.LocalizationManager"));
            generalFieldsGrid.Children.Add(languageSelector);

            generalFieldsGrid.Children.Add(CreateFieldLabel("SynchronizationIntervalText", 6));
            generalFieldsGrid.Children.Add(CreateFieldEntry("PollingInterval", 7, false, true));

            generalBodyGrid.Children.Add(generalFieldsGrid);

            var actionsGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            Grid.SetRow(actionsGrid, 1);
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(33, GridUnitType.Star) });
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(33, GridUnitType.Star) });
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(33, GridUnitType.Star) });

            actionsGrid.Children.Add(CreateActionButton("ic_search.png", 0, new Thickness(0, 0, 1, 0), "OpenApiConfigurationCommand", "IsAPISelectorEnabled"));
            actionsGrid.Children.Add(CreateActionButton("ic_wifi.png", 1, new Thickness(0, 0, 1, 0), "TestConnectionCommand", "IsConnectionTestEnabled"));
            actionsGrid.Children.Add(CreateActionButton("ic_my_location.png", 2, null, "SendGeolocationCommand", "IsSendGeolocationEnabled"));

            generalBodyGrid.Children.Add(actionsGrid);
            generalCard.SetValue(DetailsCard.BodyContentProperty, generalBodyGrid);
            stackLayout.Children.Add(generalCard);

            // Web settings
            var webCard = new DetailsCard { Margin = new Thickness(20, 10, 20, 0) };
            Grid.SetRow(webCard, 1);

            var webHeaderLabel = new Label
            {
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            webHeaderLabel.SetBinding(Label.TextProperty, new Binding("[WebSpedSettingsText]", source: localizer));
            webCard.SetValue(DetailsCard.HeaderContentProperty, webHeaderLabel);

            var webBodyGrid = new Grid { Padding = new Thickness(5, 0, 5, 0) };
            AddAutoRows(webBodyGrid, 2);

            // Geolocation settings
            var geolocationCard = new DetailsCard();
            Grid.SetRow(geolocationCard, 0);
            var geolocationHeaderGrid = new Grid();
            geolocationHeaderGrid.Children.Add(CreateHeaderLabel("GeolocationSettingsText"));
            geolocationCard.SetValue(DetailsCard.HeaderContentProperty, geolocationHeaderGrid);

            var geolocationFieldsGrid = new Grid { Margin = new Thickness(15) };
            AddAutoRows(geolocationFieldsGrid, 4);
            geolocationFieldsGrid.Children.Add(CreateFieldLabel("MinimumTimeText", 0));
            geolocationFieldsGrid.Children.Add(CreateFieldEntry("MinimumTime", 1, false, false));
            geolocationFieldsGrid.Children.Add(CreateFieldLabel("MinimumDistanceText", 2));
            geolocationFieldsGrid.Children.Add(CreateFieldEntry("MinimumDistance", 3, false, false));
            geolocationCard.SetValue(DetailsCard.BodyContentProperty, geolocationFieldsGrid);
            webBodyGrid.Children.Add(geolocationCard);

            // iOS geolocation settings
            var iosGeolocationCard = new DetailsCard();
            Grid.SetRow(iosGeolocationCard, 1);
            iosGeolocationCard.SetBinding(IsVisibleProperty, new Binding("IsPlatformiOS"));
            var iosGeolocationHeaderGrid = new Grid();
            iosGeolocationHeaderGrid.Children.Add(CreateHeaderLabel("iOSGeolocationSettingsText"));
            iosGeolocationCard.SetValue(DetailsCard.HeaderContentProperty, iosGeolocationHeaderGrid);

            var iosGeolocationFieldsGrid = new Grid { Margin = new Thickness(15) };
            AddAutoRows(iosGeolocationFieldsGrid, 12);
            iosGeolocationFieldsGrid.Children.Add(CreateFieldLabel("AllowBackgroundUpdatesText", 0));
            iosGeolocationFieldsGrid.Children.Add(CreateReadOnlySwitch("AllowBackgroundUpdates", 1));
            iosGeolocationFieldsGrid.Children.Add(CreateFieldLabel("PauseLocationUpdatesAutomaticallyText", 2));
            iosGeolocationFieldsGrid.Children.Add(CreateReadOnlySwitch("PauseLocationUpdatesAutomatically", 3));
            iosGeolocationFieldsGrid.Children.Add(CreateFieldLabel("ListenForSignificantChangesText", 4));
            iosGeolocationFieldsGrid.Children.Add(CreateReadOnlySwitch("ListenForSignificantChanges", 5));
            iosGeolocationFieldsGrid.Children.Add(CreateFieldLabel("DeferLocationUpdatesText", 6));
            iosGeolocationFieldsGrid.Children.Add(CreateReadOnlySwitch("DeferLocationUpdates", 7));
            iosGeolocationFieldsGrid.Children.Add(CreateFieldLabel("DeferralDistanceMetersText", 8));
            iosGeolocationFieldsGrid.Children.Add(CreateFieldEntry("DeferralDistanceMeters", 9, false, true));
            iosGeolocationFieldsGrid.Children.Add(CreateFieldLabel("DeferralTimeText", 10));
            iosGeolocationFieldsGrid.Children.Add(CreateFieldEntry("DeferralTime", 11, false, true));
            iosGeolocationCard.SetValue(DetailsCard.BodyContentProperty, iosGeolocationFieldsGrid);
            webBodyGrid.Children.Add(iosGeolocationCard);

            webCard.SetValue(DetailsCard.BodyContentProperty, webBodyGrid);
            stackLayout.Children.Add(webCard);

            // Logout
            var logoutButton = new CustomizableButton
            {
                Margin = new Thickness(20, 10, 20, 10),
                Text = "Logout",
                TextColor = Color.White
            };
            logoutButton.SetValue(CustomizableButton.HorizontalTextAlignmentProperty, TextAlignment.Center);
            Grid.SetRow(logoutButton, 2);
            logoutButton.SetBinding(Button.CommandProperty, new Binding("LogoutCommand"));
            logoutButton.SetDynamicResource(BackgroundColorProperty, "AccentColor");
            stackLayout.Children.Add(logoutButton);

            mainContent.Content = stackLayout;
            scrollView.Content = mainContent;
            rootGrid.Children.Add(scrollView);

            // Footer
            var footer = new FooterView();
            Grid.SetRow(footer, 2);
            footer.SetBinding(IsVisibleProperty, new Binding("ToolbarViewModel.IsOnline", converter: (IValueConverter)Resources["InvertedBoolConverter"]));
            rootGrid.Children.Add(footer);

            Content = rootGrid;
        }

        /// <summary>
        /// The fields grids need one row per label or control, so the iOS grid asks for 12 rows for
        /// its six label and control pairs.
        /// </summary>
        private static void AddAutoRows(Grid grid, int count)
        {
            for (int i = 0; i < count; i++)
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        }

        private static Label CreateHeaderLabel(string textKey)
        {
            var label = new Label
            {
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold
            };
            // The path "[GeneralSettingsText]" reads the loader's indexer with that key.
            label.SetBinding(Label.TextProperty, new Binding("[" + textKey + "]", source: DynamicResourceLoader.Instance));
            return label;
        }

        private static Label CreateFieldLabel(string textKey, int row)
        {
            var label = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End
            };
            label.SetBinding(Label.TextProperty, new Binding("[" + textKey + "]", source: DynamicResourceLoader.Instance));
            Grid.SetRow(label, row);
            return label;
        }

        /// <summary>
        /// A false isEnabled makes the entry display-only. For example, PollingInterval is built
        /// disabled with a numeric keyboard.
        /// </summary>
        private static Entry CreateFieldEntry(string path, int row, bool isEnabled, bool isNumeric)
        {
            var entry = new Entry
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End,
                IsEnabled = isEnabled
            };
            if (isNumeric)
                entry.Keyboard = Keyboard.Numeric;
            entry.SetBinding(Entry.TextProperty, new Binding(path));
            Grid.SetRow(entry, row);
            return entry;
        }

        /// <summary>
        /// Disabling the switch shows the bound value but blocks user toggling.
        /// </summary>
        private static Switch CreateReadOnlySwitch(string path, int row)
        {
            var toggle = new Switch
            {
                IsEnabled = false,
                HorizontalOptions = LayoutOptions.Start
            };
            toggle.SetBinding(Switch.IsToggledProperty, new Binding(path));
            Grid.SetRow(toggle, row);
            return toggle;
        }

        /// <summary>
        /// A null margin keeps the default. The image is resolved immediately through
        /// ProvideValue(null), with no service provider.
        /// </summary>
        private static FlatButton CreateActionButton(string imageFile, int column, Thickness? margin, string commandPath, string isEnabledPath)
        {
            var button = new FlatButton();
            Grid.SetColumn(button, column);
            button.ImageSource = (ImageSource)((IMarkupExtension)new ImageProviderExtension { Source = imageFile }).ProvideValue(null);
            button.SetDynamicResource(VisualElement.BackgroundColorProperty, "AccentColor");
            if (margin.HasValue)
                button.Margin = margin.Value;
            button.SetBinding(FlatButton.CommandProperty, new Binding(commandPath));
            button.SetBinding(VisualElement.IsEnabledProperty, new Binding(isEnabledPath));
            return button;
        }
    }
}
