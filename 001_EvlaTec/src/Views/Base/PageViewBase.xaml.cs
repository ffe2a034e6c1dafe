/*
 * Serves as a base page whose view model is whatever ViewModelBase sits in BindingContext. The
 * view model's appeared command runs once per appearance, hardware back presses are reported with
 * the view model's current action, and a dashboard is hidden in landscape.
 */
using System;
using EvlaTec.Controls;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.DataClasses;
using EvlaTec.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Views.Base
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PageViewBase : ContentPage, IDisposable
	{
		/// <summary>
		/// Set on appearing and cleared on disappearing, so a repeated OnAppearing without a
		/// disappearance does not run the command again.
		/// </summary>
		private bool _isLoaded;

		public PageViewBase()
		{
			InitializeComponent();
		}
        public virtual ViewModelBase ViewModel
		{
			get => BindingContext as ViewModelBase;
			set => BindingContext = value;
		}

		public event EventHandler<NavigationAction> BackButtonPressed;

        public AppSpedTheme Theme { get; set; }

		protected override bool OnBackButtonPressed()
		{
			// Subscribers receive the action before default back handling.
			BackButtonPressed?.Invoke(this, ViewModel.CurrentAction);
			return base.OnBackButtonPressed();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			if (_isLoaded)
				return;

			_isLoaded = true;


            ViewModel.OnViewAppearedCommand.Execute(null);
		}

		protected override void OnDisappearing()
		{
			_isLoaded = false;
			base.OnDisappearing();
		}

		public bool IsLoaded => _isLoaded;

		public virtual void Dispose()
		{

		}

		/// <summary>
		/// For example, 800 by 400 is landscape, so the dashboard is hidden and the resource gets
		/// the primary toolbar color; equal sides change nothing.
		/// </summary>
		protected void HandleOrientationChange(double width, double height, Dashboard dashboard = null)
		{
			if (dashboard == null)
			{
				return;
			}

			if (height < width)
			{
                Application.Current.Resources["SecondaryToolbarBackgroundColor"] = Theme.ToolbarBackgroundColor;

                dashboard.IsVisible = false;
			}
			else if (width < height)
			{
                Application.Current.Resources["SecondaryToolbarBackgroundColor"] = Theme.SecondaryToolbarBackgroundColor;

                dashboard.IsVisible=true;
			}
		} 
	}
}
