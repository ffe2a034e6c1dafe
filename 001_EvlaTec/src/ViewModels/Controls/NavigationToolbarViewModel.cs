using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Services;
using EvlaTec.Core.Models;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Base;
using EvlaTec.ViewModels.Pages;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace EvlaTec.ViewModels.Controls
{
    /// <summary>
    /// View Model for navigation toolbar.
    /// </summary>
    public class NavigationToolbarViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Holds a value that specifies if the notification indicator is visible.
        /// </summary>
        private bool _isNotificationIndicatorVisible;

        /// <summary>
        /// The status starts online until it is first set.
        /// </summary>
        private bool _IsOnline = true;

        /// <summary>
        /// Holds a value that specify if the back button should be visible
        /// </summary>
        bool _isBackButtonEnabled = true;

        /// <summary>
        /// Holds a value that specifies if the navigation menu is enabled
        /// </summary>
        bool _isMenuButtonEnabled = true;

        /// <summary>
        /// Holds a value that specify the title which will be shown at view
        /// </summary>
        private string _dynamicTitle = string.Empty;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationToolbarViewModel"/> class.
        /// </summary>
        /// <param name="accessor">The accessor.</param>
        public NavigationToolbarViewModel(ServiceAccessor accessor)
            : base(accessor)
        {
            this.DisplayNavigationMenuCommand = new Command(this.NavigateTo);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value that specify if the back button should be visible
        /// </summary>
        public bool IsBackButtonEnabled
        {
            get { return this._isBackButtonEnabled; }
            set
            {
                this._isBackButtonEnabled = value;
                this.OnPropertyChanged(nameof(this.IsBackButtonEnabled));
            }
        }

        /// <summary>
        /// Gets or sets a value that specifies if the navigation menu is enabled
        /// </summary>
        public bool IsMenuButtonEnabled
        {
            get { return this._isMenuButtonEnabled; }
            set
            {
                this._isMenuButtonEnabled = value;
                this.OnPropertyChanged(nameof(this.IsMenuButtonEnabled));
            }
        }

        /// <summary>
        /// Gets or sets dynamic toolbar title.
        /// </summary>
        public string DynamicTitle
        {
            get { return this._dynamicTitle; }
            set
            {
                this._dynamicTitle = value;
                this.OnPropertyChanged(nameof(this.DynamicTitle));
            }
        }

        public bool IsOnline
        {
            get { return _IsOnline; }
            set
            {
                // Change notifications fire only when the value actually changes.
                if (_IsOnline!= value)
                {
                    _IsOnline = value;
                    OnPropertyChanged(nameof(IsOnline));
                }
            }
        }
        


        /// <summary>
        /// Gets or sets a value that specifies if notification indicator is visible.
        /// </summary>
        public bool IsNotificationIndicatorActive
        {
            get { return this._isNotificationIndicatorVisible; }
            set
            {
                this._isNotificationIndicatorVisible = value;
                this.OnPropertyChanged(nameof(this.IsNotificationIndicatorActive));
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Changes the navigation visibility.
        /// </summary>
        /// <param name="navigationState">State of the navigation.</param>
        public void ChangeNavigationVisibility(bool navigationState)
        {
            this.IsBackButtonEnabled = navigationState;
            this.IsMenuButtonEnabled = navigationState;
        }

        /// <summary>
        /// Navigates to.
        /// </summary>
        public async void NavigateTo()
        {
            // Settings are saved before the menu opens, so changes on the settings page are kept
            // even if the user leaves through the menu.
            this.SaveSettingsOnNavigation();
            await this.ServiceAccessor.DialogManager.DisplayNavigationMenu();
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// Actions that will happen when a back command is executed.
        /// </summary>
        public override void GoBack()
        {
            // Saves before the base navigates back, while CurrentAction still names the settings
            // page.
            this.SaveSettingsOnNavigation();
            base.GoBack();
        }

        /// <summary>
        /// Saves the settings on navigation.
        /// </summary>
        private void SaveSettingsOnNavigation()
        {
            // The lookup is cast to SettingsPageViewModel, so the page registered for Settings
            // must be of that type, or Save runs on null.
            if (this.CurrentAction == NavigationAction.Settings)
            {
                (this.ServiceAccessor.NavigationManager.GetPageViewModel(this.CurrentAction) as SettingsPageViewModel).Save();
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets command that handles when a navigation drawer is requested
        /// </summary>
        public ICommand DisplayNavigationMenuCommand { get; private set; }
    }
}
