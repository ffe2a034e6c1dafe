/*
 * Lets the user pick an app language from the cultures that an ILocalizationManager reports. When
 * the manager is assigned, or when the outward-published refresh command runs, the control reloads
 * the culture list into the picker and then selects the manager's current culture. A selection
 * made in the picker is passed back to the manager through SetCulture. The picker's index is used
 * as an index into _supportedCultures, so the two lists must stay in the same order.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using EvlaTec.Converters;
using EvlaTec.DataClasses;
using EvlaTec.Interfaces.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguageSelector : ContentView
    {
        private readonly string DEFAULT_LANGUAGE_CODE = "en-US";
        /// <summary>
        /// Holds the same cultures as _supportedLanguages, in the same order, so a picker index can
        /// be mapped back to a CultureInfo.
        /// </summary>
        private List<CultureInfo> _supportedCultures;
        private List<AppSpedLanguage> _supportedLanguages;

        public LanguageSelector()
        {
            InitializeComponent();

            Initialize();
        }

        public static readonly BindableProperty LocalizationManagerProperty = BindableProperty.Create(
            nameof(LocalizationManager), typeof(ILocalizationManager), typeof(LanguageSelector),
            propertyChanged: OnLocalizationManagerChanged);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            nameof(TextColor), typeof(Color), typeof(LanguageSelector), defaultValue: Color.Default,
            propertyChanged: OnTextColorChanged);

        /// <summary>
        /// OneWayToSource pushes the command that Initialize creates out to the bound source, so a
        /// parent can ask this control to reload its state.
        /// </summary>
        public static readonly BindableProperty RefreshStateCommandProperty = BindableProperty.Create(
            nameof(RefreshStateCommand), typeof(ICommand), typeof(LanguageSelector),
            defaultBindingMode: BindingMode.OneWayToSource);

        public ILocalizationManager LocalizationManager
        {
            get => (ILocalizationManager)GetValue(LocalizationManagerProperty);
            set => SetValue(LocalizationManagerProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public ICommand RefreshStateCommand
        {
            get => (ICommand)GetValue(RefreshStateCommandProperty);
            set => SetValue(RefreshStateCommandProperty, value);
        }

        public static void OnLocalizationManagerChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The culture list has to be loaded before the selection is set, because
            // GetCultureInfoIndex searches _supportedCultures.
            if (oldValue != newValue)
            {
                var control = (LanguageSelector)bindable;
                control.SetSupportedCultures(control.LocalizationManager.GetSupportedCultures());
                control.SetSelectedCulture(control.LocalizationManager.GetCulture());
            }
        }

        public static void OnTextColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue != newValue)
            {
                var control = (LanguageSelector)bindable;

                control.pickerLanguage.TextColor = (Color)newValue;
            }
        }

        private void Initialize()
        {
            _supportedCultures = new List<CultureInfo>();
            _supportedLanguages = new List<AppSpedLanguage>();

            RefreshStateCommand = new Command(RefreshState);
        }

        private void LoadCultureFlag()
        {
        }

        private void RefreshState()
        {
            SetSupportedCultures(LocalizationManager.GetSupportedCultures());
            SetSelectedCulture(LocalizationManager.GetCulture());
        }

        /// <summary>
        /// Replaces both lists and the picker's ItemsSource together. Each item is an
        /// AppSpedLanguage built from the culture's NativeName and Name, and its position matches
        /// the culture's position.
        /// </summary>
        private void SetSupportedCultures(List<CultureInfo> supportedCultures)
        {
            _supportedCultures = supportedCultures;
            _supportedLanguages = _supportedCultures.Select(p => new AppSpedLanguage(p.NativeName, p.Name)).ToList();
            pickerLanguage.ItemsSource = _supportedLanguages;
        }

        private void SetSelectedCulture(CultureInfo cultureInfo)
        {
            pickerLanguage.SelectedIndex = GetCultureInfoIndex(cultureInfo);
        }

        /// <summary>
        /// If there is no exact Name match, the index of en-US is used instead. For example, with
        /// [en-US, de-DE] and fr-FR, the result is 0. If en-US is missing as well, the result is -1
        /// and the picker shows no selection.
        /// </summary>
        private int GetCultureInfoIndex(CultureInfo cultureInfo)
        {
            int index = -1;

            if (_supportedCultures != null)
            {
                // This is an exact string comparison, so "de" does not match "de-DE".
                index = _supportedCultures.FindIndex(p => p.Name.Equals(cultureInfo.Name));

                if (index == -1)
                {
                    index = _supportedCultures.FindIndex(p => p.Name.Equals(DEFAULT_LANGUAGE_CODE));
                }
            }

            return index;
        }

        private void SelectedLanguageIndexChanged(object sender, System.EventArgs e)
        {
            // An index of -1 means nothing is selected, and it would also be out of range for the
            // list, so it is skipped.
            if (pickerLanguage.SelectedIndex != -1)
            {
                var selectedLanguage = _supportedCultures[pickerLanguage.SelectedIndex];
                LocalizationManager.SetCulture(selectedLanguage);
            }
        }
    }
}
