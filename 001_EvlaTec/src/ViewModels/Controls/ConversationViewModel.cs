using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Chat;
using EvlaTec.Helpers;
using EvlaTec.Interfaces.Helpers;
using EvlaTec.ViewModels.Base;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace EvlaTec.ViewModels.Controls
{
    /// <summary>
    /// Reperesents a conversation entity.
    /// </summary>
    public class ConversationViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// The navigation manager.
        /// </summary>
        INavigationManager _navigationManager;

        /// <summary>
        /// Determines whether the conversation is cached; otherwise, <c>false</c>.
        /// </summary>
        bool _isConversationCached;

        /// <summary>
        /// Determines whether the notification indicator is presented or not.
        /// </summary>
        bool _isNotificationIndicatorActive;

        /// <summary>
        /// The last message text.
        /// </summary>
        string _lastMessageText = string.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConversationViewModel"/> class.
        /// </summary>
        /// <param name="conversation">The conversation.</param>
        /// <param name="navigationManager">The navigation manager.</param>
        public ConversationViewModel(ChatPartnerEntity conversation, INavigationManager navigationManager)
        {
            this.Initialize(conversation, navigationManager);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the conversation entity.
        /// </summary>
        /// <value>
        /// The conversation entity.
        /// </value>
        public ChatPartnerEntity ConversationEntity { get; set; }

        /// <summary>
        /// Gets or sets the open details command.
        /// </summary>
        /// <value>
        /// The open details command.
        /// </value>
        public ICommand OpenDetailsCommand { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is notification indicator active.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is notification indicator active; otherwise, <c>false</c>.
        /// </value>
        public bool IsNotificationIndicatorActive
        {
            get { return this._isNotificationIndicatorActive; }
            set
            {
                this._isNotificationIndicatorActive = value;
                this.OnPropertyChanged(nameof (this.IsNotificationIndicatorActive));
            }
        }

        /// <summary>
        /// Gets the last message time.
        /// </summary>
        /// <value>
        /// The last message time.
        /// </value>
        public string LastMessageTime
        {
            get
            {
                // The first message in the list is taken as the latest, so Messages must be
                // ordered newest first.
                var message = this.ConversationEntity?.Messages?.FirstOrDefault()?.CreatedOn ?? null;

                return (message.HasValue) ? message.Value.ToString("dd. MMM   H:mm") : string.Empty;
            }
        }

        /// <summary>
        /// Gets the conversation title.
        /// </summary>
        /// <value>
        /// The conversation title.
        /// </value>
        public string ConversationTitle
        {
            // A conversation created with a null entity gets an empty entity, so the title then
            // shows the default first name.
            get { return this.ConversationEntity.SenderFirstName; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is conversation cached.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is conversation cached; otherwise, <c>false</c>.
        /// </value>
        public bool IsConversationCached
        {
            get { return this._isConversationCached; }
            set
            {
                // The change notification fires only on a real change, and it also refreshes
                // LastMessageTime, which depends on the cached messages.
                if (this._isConversationCached != value)
                {
                    this._isConversationCached = value;
                    this.OnPropertyChanged(nameof(this.IsConversationCached));
                    this.OnPropertyChanged(nameof(this.LastMessageTime));
                }
            }
        }

        /// <summary>
        /// Gets or sets the last message text.
        /// </summary>
        /// <value>
        /// The last message text.
        /// </value>
        public string LastMessageText
        {
            get { return this._lastMessageText; }
            set
            {
                this._lastMessageText = value;
                this.OnPropertyChanged(nameof(this.LastMessageText));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="conversation">The conversation.</param>
        /// <param name="navigationManager">The navigation manager.</param>
        private void Initialize(ChatPartnerEntity conversation, INavigationManager navigationManager)
        {
            if (conversation != null)
            {
                this.ConversationEntity = conversation;
                this.LastMessageText = this.ConversationEntity.LastChatMessageText;
            }
            else
            {
                // An empty entity is substituted so the property getters don't dereference null.
                this.ConversationEntity = new ChatPartnerEntity();
            }

            this.OpenDetailsCommand = new Command(this.OpenDetails);
            // Starts in the busy state; this class never clears it.
            this.IsBusy = true;
            this.NextAction = NavigationAction.ChatMessages;
            this.CurrentAction = NavigationAction.Chat;
            this._navigationManager = navigationManager;
        }

        /// <summary>
        /// Opens the details.
        /// </summary>
        private async void OpenDetails()
        {
            // The view model itself is the navigation argument, so the message page receives the
            // whole conversation.
            await this._navigationManager.GoToAction(this.CurrentAction, this.NextAction, this);
        }

        #endregion
    }
}
