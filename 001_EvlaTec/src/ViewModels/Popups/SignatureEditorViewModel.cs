/*
 * Backs the signature popup, which holds the drawing as a base64 string. A string argument passed
 * when navigating here preloads it. Save returns the current value through GoBackFromPopup. Cancel
 * closes the popup without returning the value. Both then clear it, so the next opening starts
 * blank unless a new string is passed.
 */
using System;
using System.Windows.Input;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Base;
using Xamarin.Forms;

namespace EvlaTec.ViewModels.Popups
{
    public class SignatureEditorViewModel : PopupViewModelBase
    {
        /// <summary>
        /// Starts as an empty string, while ClearSignature sets the field to null.
        /// </summary>
        private string _signatureAsBase64 = string.Empty;

        public SignatureEditorViewModel(ServiceAccessor serviceAccessor) : base(serviceAccessor)
        {
            Initialize();
        }

        /// <summary>
        /// Command Objects - TIED to UI EVENTS SO WE CAN KEEP ALL OUR BUSINESS LOGIC IN VIEWMODELS
        /// </summary>
        #region "Command Objects"

        public ICommand ClearCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public string SignatureBase64
        {
            get { return _signatureAsBase64; }
            set
            {
                _signatureAsBase64 = value;
                OnPropertyChanged(nameof(SignatureBase64));
            }
        }

        private void ClearSignature()
        {
            SignatureBase64 = null;
        }

        private async void SaveSignature()
        {
            await ServiceAccessor.NavigationManager.GoBackFromPopup(ServiceAccessor.NavigationManager.CurrentAction, PopupNavigationAction.SignatureEditor, SignatureBase64);
            // The value is cleared only after navigation has been awaited, so the string handed
            // back is the one that was shown.
            ClearSignature();
        }

        private async void Close()
        {
            await ServiceAccessor.NavigationManager.ClosePopup(PopupNavigationAction.SignatureEditor, true);
            // The popup is closed without passing the signature back.
            ClearSignature();
        }
        #endregion
        #region Lifecycle
        private void Initialize()
        {
            ClearCommand = new Command(ClearSignature);
            SaveCommand = new Command(SaveSignature);
            CancelCommand = new Command(Close);
        }
        #endregion
        #region Navigation Methods
        public override void OnNavigatedFrom(NavigationAction previousAction, object argument)
        {

            // Any argument that is not a string leaves the current value unchanged.
            if (argument is string)
            {
                SignatureBase64 = argument.ToString();
            }
            base.OnNavigatedFrom(previousAction, argument);
        }

        #endregion
    }
}
