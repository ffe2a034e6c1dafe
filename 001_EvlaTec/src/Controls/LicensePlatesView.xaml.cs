/*
 * Shows a truck and a trailer license plate in two labels and opens an editor popup for them when
 * tapped. The plates arrive through two-way bindable properties, and their change callbacks copy
 * each value into its label, putting a placeholder in place of a null or empty value. A tap runs a
 * shrink animation and then pushes a popup through the navigation manager. The popup gets a
 * parameter built from the current property values and the binding context's current action.
 * IsControlEnabled gates taps and stays false while the animation and push are running.
 */
using EvlaTec.Core.Common;
using EvlaTec.DataClasses;
using EvlaTec.Extensions;
using EvlaTec.Helpers;
using EvlaTec.Interfaces.Helpers;
using EvlaTec.ViewModels.Base;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicensePlatesView : ContentView
    {
        /// <summary>
        /// A run of spaces that the labels show when there is no plate, in place of an empty
        /// string.
        /// </summary>
        private readonly string EMPTY_PLACEHOLDER                       = "                    ";

        #region Bindable Properties Configuration
        /// <summary>
        /// Only the two plate properties have change callbacks. TourInternalNumber is read only
        /// when the editor parameter is built.
        /// </summary>
        public static readonly BindableProperty TruckLicensePlateProperty = BindableProperty.Create("TruckLicensePlate", typeof(string), typeof(LicensePlatesView), string.Empty, BindingMode.TwoWay, null, OnTruckLicensePlateChanged);
		public static readonly BindableProperty TrailerLicensePlateProperty = BindableProperty.Create("TrailerLicensePlate", typeof(string), typeof(LicensePlatesView), string.Empty, BindingMode.TwoWay, null, OnTrailerLicensePlateChanged);
		public static readonly BindableProperty TourInternalNumberProperty = BindableProperty.Create("TourInternalNumber", typeof(int), typeof(LicensePlatesView), 0, BindingMode.TwoWay);
		/// <summary>
		/// Defaults to false, so taps do nothing until a binding or code sets this to true.
		/// </summary>
		public static readonly BindableProperty IsControlEnabledProperty = BindableProperty.Create("IsControlEnabled", typeof(bool), typeof(LicensePlatesView), false, BindingMode.TwoWay, null, OnControlEnabledChanged);
		#endregion

		#region UI Events
		public static void OnControlEnabledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue != newValue && newValue != null)
            {
                bool isEnabled = (bool)newValue;
                LicensePlatesView licensePlatesView = (LicensePlatesView)bindable;
            }
        }
        /// <summary>
        /// A null value becomes a null string through the ?. operator, and then the placeholder
        /// replaces it. For example, setting "" shows the spaces, not a blank label.
        /// </summary>
        public static void OnTruckLicensePlateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue != newValue)
            {
                LicensePlatesView licensePlatesView = (LicensePlatesView)bindable;
                String licensePlate = newValue?.ToString();
				licensePlate = licensePlate.IsNullOrEmpty() ? licensePlatesView.EMPTY_PLACEHOLDER : licensePlate;
				licensePlatesView.lblTruckLicensePlate.Text = licensePlate;
            }
        }
        /// <summary>
        /// Does the same placeholder substitution as the truck callback, then sets the trailer
        /// label's visibility.
        /// </summary>
        public static void OnTrailerLicensePlateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue != newValue)
            {
                LicensePlatesView licensePlatesView = (LicensePlatesView)bindable;
                String licensePlate = newValue?.ToString();
				licensePlate = licensePlate.IsNullOrEmpty() ? licensePlatesView.EMPTY_PLACEHOLDER : licensePlate;
				licensePlatesView.lblTrailerLicensePlate.Text = licensePlate;

				if (licensePlate.IsNullOrEmpty())
                {
					licensePlatesView.lblTrailerLicensePlate.IsVisible = false;
				}
				else
                {
					licensePlatesView.lblTrailerLicensePlate.IsVisible = true;
				}
            }
        }
        #endregion

        #region Inner Variables
        public string EmptyPlaceholder  => EMPTY_PLACEHOLDER;
        public bool IsControlEnabled
        {
            get => (bool)GetValue(IsControlEnabledProperty);
            set => SetValue(IsControlEnabledProperty, value);
        }
        public string TruckLicensePlate
        {
            get => (string)GetValue(TruckLicensePlateProperty);
            set => SetValue(TruckLicensePlateProperty, value);
        }
        public int TourInternalNumber
        {
            get => (int)GetValue(TourInternalNumberProperty);
            set => SetValue(TourInternalNumberProperty, value);
        }
        public string TrailerLicensePlate
        {
            get => (string)GetValue(TrailerLicensePlateProperty);
            set => SetValue(TrailerLicensePlateProperty, value);
        }
        #endregion

        #region CTOR
        /// <summary>
        /// InitializeComponent has to run first because it creates the named labels that Initialize
        /// writes to.
        /// </summary>
        public LicensePlatesView()
        {
            InitializeComponent ();
            Initialize();
        }
        #endregion

        #region Helpers
		/// <summary>
		/// Change callbacks fire only when a value changes, so a plate left at its default empty
		/// string never triggers one. This puts the placeholder in both labels from the start.
		/// </summary>
		private void Initialize()
        {
			this.lblTrailerLicensePlate.Text     = EMPTY_PLACEHOLDER;
			this.lblTruckLicensePlate.Text       = EMPTY_PLACEHOLDER;
		}
        #endregion

        #region EventHandler
        private void ClickedOnElement(object sender, EventArgs e)
        {
            // The cast requires the sender of the tap event to be a View.
            View button = (View)sender;
            HandleClick(button);
        }
        private async void HandleClick(View view)
		{
			// Clearing the flag before the first await makes a second tap during the animation or
			// popup push fall through. The flag is set back to true only after the push returns.
			if (IsControlEnabled)
			{
				IsControlEnabled = false;
				await view.RunShrinkAnimation();
				await DependencyService.Get<INavigationManager>().GoToPopupAction(Core.Common.Enumes.PopupNavigationAction.PushPopupAsync, GetLicensePlateEditorParameter(), Core.Common.Enumes.NavigationAction.None);
				IsControlEnabled = true;
			}
		}
        #endregion

        #region DataClasses
        private LicensePlaterEditorParameter GetLicensePlateEditorParameter()
        {
            // The cast throws if BindingContext is not a ViewModelBase. If BindingContext is null,
            // reading CurrentAction throws instead.
            ViewModelBase viewModelBase = (ViewModelBase)this.BindingContext;
            // Copies the current property values, and sets ReturnAction from the view model's
            // CurrentAction.
            LicensePlaterEditorParameter licensePlaterEditorParameter = new LicensePlaterEditorParameter
            {
                TourInternalNumber = TourInternalNumber,
                TruckLicensePlate = TruckLicensePlate,
                TrailerLicensePlate = TrailerLicensePlate,
                ReturnAction = viewModelBase.CurrentAction
            };
            return licensePlaterEditorParameter;
        }
        #endregion
    }
}
