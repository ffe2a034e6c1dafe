/*
 * Serves as the base for page view models. It exposes navigation commands that forward the view
 * model's navigation state to ServiceAccessor.NavigationManager, along with bindable busy flags
 * and a toolbar view model. Executing NextActionCommand passes CurrentAction, NextAction and
 * NextActionArgument to NavigationManager.GoToAction, so those values must be set before the
 * command runs. GoBackActionCommand passes only CurrentAction. Both commands dereference
 * ServiceAccessor, so they need the accessor constructor. A view model built with the
 * parameterless constructor has a null accessor and throws a NullReferenceException when
 * navigating.
 */
using EvlaTec.Core.Common.Constants;
using EvlaTec.Core.Common.Enumes;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using EvlaTec.Core.Common.Resources;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Controls;
using System.Windows.Input;
using Xamarin.Forms;
using EvlaTec.Interfaces;

namespace EvlaTec.ViewModels.Base
{
    public class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        public ViewModelBase()
        {
            Initialize();
        }

        /// <summary>
        /// Chaining to this() creates the commands before the accessor is assigned.
        /// </summary>
        public ViewModelBase(ServiceAccessor serviceAccessor) : this()
        {
            _serviceAccessor = serviceAccessor;
        }

        #region Variables

        private bool _IsBusy;
        private bool _IsBackgroundProcessingActive;
        private object _nextActionArgument;
        private NavigationToolbarViewModel _toolbarViewModel;
        private ServiceAccessor _serviceAccessor;

        #endregion Variables

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CurrentAction and NextAction expose these fields without change notification, because
        /// they feed navigation rather than the UI.
        /// </summary>
        NavigationAction _currentAction = NavigationAction.None;
        NavigationAction _nextAction = NavigationAction.None;     

        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        #endregion Events

        #region Diag

        #endregion Diag

        #region Properties

        public ICommand NextActionCommand { get; private set; }
        public ICommand GoBackActionCommand { get; private set; }
        public ICommand OnViewAppearedCommand { get; private set; }

        public ServiceAccessor ServiceAccessor { 
            get {
                return _serviceAccessor;
            }
        }

        /// <summary>
        /// Raises a notification so a bound toolbar view refreshes when the view model is replaced.
        /// </summary>
        public NavigationToolbarViewModel ToolbarViewModel
        {
            get {
                return _toolbarViewModel;
            }
            set {
                _toolbarViewModel = value;
                OnPropertyChanged("ToolbarViewModel");
            }
        }

        public NavigationAction CurrentAction
        {
            get
            {
                return _currentAction;
            }
            set
            {
                _currentAction = value;
            }
        }

        public NavigationAction NextAction
        {
            get
            {
                return _nextAction;
            }
            set
            {
                _nextAction = value;
            }
        }

        /// <summary>
        /// Passed as the third argument to NavigationManager.GoToAction when NextActionCommand
        /// runs.
        /// </summary>
        public object NextActionArgument
        {
            get
            {
                return _nextActionArgument;
            }
            set
            {
                _nextActionArgument = value;

                OnPropertyChanged("NextActionArgument");
            }
        }

        /// <summary>
        /// Raises a notification on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _IsBusy;
            }
            set
            {
                _IsBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public bool IsBackgroundProcessingActive
        {
            get
            {
                return _IsBackgroundProcessingActive;
            }
            set
            {
                _IsBackgroundProcessingActive = value;
                OnPropertyChanged("IsBackgroundProcessingActive");
            }
        }


        #endregion Properties

        #region Methods

        /// <summary>
        /// Make cleanup before navigating from this view.
        /// </summary>
        /// <param name="previousAction">The action that led the application to this point</param>
        /// <param name="argument">Previously supplied argument</param>
        /// <param name="isBackAction">True if this is navigated from a "go back" action</param>
        public virtual void OnNavigatedFrom(NavigationAction previousAction, object argument, bool isBackAction = false)
        {
            
        }
        #endregion Methods

        #region Command Delegates

        /// <summary>
        /// Because this is async void, the command returns before navigation completes, and an
        /// exception from GoToAction cannot be caught by the command's caller. Overrides can adjust
        /// NextAction or NextActionArgument before calling base.
        /// </summary>
        public virtual async void GoToAction()
        {
            await ServiceAccessor.NavigationManager.GoToAction(CurrentAction, NextAction, this.NextActionArgument);
        }

        /// <summary>
        /// Only the current action is sent; NavigationManager decides the destination of a back
        /// navigation.
        /// </summary>
        public virtual async void GoBack()
        {
            await ServiceAccessor.NavigationManager.GoBack(CurrentAction);
        }

        /// <summary>
        /// Called from the parameterless constructor only; the accessor constructor reaches it
        /// through chaining.
        /// </summary>
        private void Initialize()
        {
            NextActionCommand = new Command(GoToAction);
            GoBackActionCommand = new Command(GoBack);
            OnViewAppearedCommand = new Command(ViewAppeared);
        }

        /// <summary>
        /// Empty hook that runs when the view executes OnViewAppearedCommand.
        /// </summary>
        protected virtual void ViewAppeared()
        {
        }

        #endregion Command Delegates


        /// <summary>
        /// Empty by default; subclasses override it to release their own resources.
        /// </summary>
        public virtual void Dispose()
        {
            
        }

    }
}
