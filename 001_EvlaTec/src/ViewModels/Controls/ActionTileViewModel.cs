using EvlaTec.Core.Services;
using EvlaTec.Core.Models;
using EvlaTec.ViewModels.Base;
using EvlaTec.Helpers;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace EvlaTec.ViewModels.Controls
{
    /// <summary>
    /// View Model for ActionTile Controls.
    /// </summary>
    public class ActionTileViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Holds a value that specify if the buttons indicator is visible
        /// </summary>
        bool _isIndicatorVisible;

        /// <summary>
        /// Holds a instance of the count of messages
        /// </summary>
        int _notificationsCount;

        /// <summary>
        /// This field is not exposed through any property of this class.
        /// </summary>
        private string _name = string.Empty;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionTileViewModel"/> class.
        /// </summary>
        /// <param name="serviceAccessor">The service accessor.</param>
        public ActionTileViewModel(ServiceAccessor serviceAccessor) 
            : base(serviceAccessor)
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the notification count for unread messages.
        /// </summary>
        /// <value>
        /// The notification count.
        /// </value>
        public int NotificationCount
        {
            // The value is stored as given; this class does not clamp negatives or tie it to
            // IsIndicatorVisible.
            get { return this._notificationsCount; }
            set
            {
                this._notificationsCount = value;
                this.OnPropertyChanged(nameof(this.NotificationCount));
            }
        }

        /// <summary>
        /// Gets or sets a value that specifies if the UI indicator is visible
        /// </summary>
        public bool IsIndicatorVisible
        {
            get { return this._isIndicatorVisible; }
            set
            {
                this._isIndicatorVisible = value;
                this.OnPropertyChanged(nameof (this.IsIndicatorVisible));
            }
        }
        #endregion
    }
}
