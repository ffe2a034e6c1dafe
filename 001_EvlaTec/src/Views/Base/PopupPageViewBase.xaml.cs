/*
 * Serves as a base popup that binds a PopupViewModelBase through BindingContext and tells it when
 * the popup opens and when it starts closing.
 */
using System;
using EvlaTec.ViewModels.Base;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Views.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupPageViewBase : PopupPage, IDisposable
    {
        public PopupViewModelBase ViewModel
        {
            get => BindingContext as PopupViewModelBase;
            set => BindingContext = value;
        }

        public PopupPageViewBase()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel?.PopupOpenedCommand.Execute(null);
        }

        /// <summary>
        /// Runs before the base call, so the view model's close command fires as the closing
        /// animation begins.
        /// </summary>
        protected override void OnDisappearingAnimationBegin()
        {
            ViewModel?.ClosePopupCommand.Execute(null);
            base.OnDisappearingAnimationBegin();
        }

        public virtual void Dispose()
        {
            
        }
    }
}
