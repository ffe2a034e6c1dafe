/*
 * Serves as the abstract base for popup view models. It holds an optional ServiceAccessor, raises
 * property-change notifications and exposes two commands that call virtual hooks. The accessor
 * constructor chains to the parameterless one, so both commands always exist whichever constructor
 * is used. Executing ClosePopupCommand runs PopupClosed, which by default fires the OnPopupClosed
 * callback. PopupOpenedCommand runs PopupOpened, which does nothing unless overridden.
 */
using EvlaTec.Core.Common.Constants;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Common.Resources;
using EvlaTec.Core.Interfaces;
using EvlaTec.Helpers;
using EvlaTec.Interfaces;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvlaTec.ViewModels.Base
{
    public abstract class PopupViewModelBase : INotifyPropertyChanged, IDisposable
    {
        private ServiceAccessor _serviceAccessor;

        public PopupViewModelBase()
        {
            Initialize();
        }

        private void Initialize()
        {
            ClosePopupCommand = new Command(PopupClosed);
            PopupOpenedCommand = new Command(PopupOpened);
        }

        /// <summary>
        /// Chaining to this() runs Initialize before the accessor is stored; the parameterless
        /// constructor leaves ServiceAccessor null.
        /// </summary>
        public PopupViewModelBase(ServiceAccessor serviceAccessor) : this()
        {
            _serviceAccessor = serviceAccessor;
        }

        #region Variables

        PopupNavigationAction _currentPopup = PopupNavigationAction.None;

        #endregion Variables

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region Diag

        #endregion Diag

        #region Properties

        public ServiceAccessor ServiceAccessor 
        { 
            get {
                return _serviceAccessor;
            }
        }

        /// <summary>
        /// The setter raises no PropertyChanged, so bindings do not see changes to the current
        /// popup.
        /// </summary>
        public PopupNavigationAction CurrentPopup
        {
            get
            {
                return _currentPopup;
            }
            set
            {
                _currentPopup = value;
            }
        }

        public ICommand ClosePopupCommand { get; private set; }
        public ICommand PopupOpenedCommand { get; private set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// CallerMemberName fills in the calling member's name, so a property setter can call this
        /// with no argument.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void Dispose()
        {
            
        }

        public virtual void OnNavigatedFrom(NavigationAction previousAction, object argument)
        {
            
        }

        #endregion Methods

        #region Events

        /// <summary>
        /// Set by whoever opens the popup; if it is left null, closing only runs the PopupClosed
        /// hook.
        /// </summary>
        public Action OnPopupClosed { get; set; }

        #endregion Events

        #region Commands Delegates

        /// <summary>
        /// Overrides must call base to keep OnPopupClosed firing.
        /// </summary>
        protected virtual void PopupClosed()
        {
            this.OnPopupClosed?.Invoke();
        }

        protected virtual void PopupOpened()
        {

        }

        #endregion Commands Delegates
    }
}
