using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.Chat;
using EvlaTec.Core.Services;
using EvlaTec.Core.Models;
using EvlaTec.Helpers;
using EvlaTec.ViewModels.Base;
using System;

namespace EvlaTec.ViewModels.Controls
{
    /// <summary>
    /// Represents a chat message.
    /// </summary>
    public class ChatMessageViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// The entity containg chat message information.
        /// </summary>
        ChatMessageEntity _chatMessageEntity;

        /// <summary>
        /// Determines whether the read indicator is visible; otherwise, <c>false</c>.
        /// </summary>
        bool _isReadIndicatorVisible;

        /// <summary>
        /// Determines whether the sent indicator is visible; otherwise, <c>false</c>
        /// </summary>
        bool _isSentIndicatorVisible;

        /// <summary>
        /// The userId
        /// </summary>
        string _userId = string.Empty;

        /// <summary>
        /// What kind of Positiontype should the message have.
        /// </summary>
        MessagePositionType _messagePositionType = MessagePositionType.Middle;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ChatMessageViewModel"/> class.
        /// </summary>
        /// <param name="messageEntity">The message entity.</param>
        /// <param name="previousMessage">The previous message.</param>
        public ChatMessageViewModel(ChatMessageEntity messageEntity, ChatMessageViewModel previousMessage, ServiceAccessor serviceAccessor) 
            : base(serviceAccessor)
        {
            this.Initialize(messageEntity, previousMessage);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the chat message entity.
        /// </summary>
        /// <value>
        /// The chat message entity.
        /// </value>
        public ChatMessageEntity ChatMessageEntity
        {
            get { return this._chatMessageEntity; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is read indicator visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is read indicator visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsReadIndicatorVisible
        {
            get { return this._isReadIndicatorVisible; }
            set
            {
                this._isReadIndicatorVisible = value;
                if (this._isReadIndicatorVisible)
                {
                    // Showing "read" hides "sent", so the two ticks are never both shown after a
                    // read update; setting sent back to true is still allowed.
                    this.IsSentIndicatorVisible = false;
                }

                this.OnPropertyChanged(nameof(this.IsReadIndicatorVisible));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is sent indicator visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is sent indicator visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsSentIndicatorVisible
        {
            get { return this._isSentIndicatorVisible; }
            set
            {
                this._isSentIndicatorVisible = value;
                this.OnPropertyChanged(nameof(this.IsSentIndicatorVisible));
            }
        }

        /// <summary>
        /// Gets or sets the type of the message position.
        /// </summary>
        /// <value>
        /// The type of the message position.
        /// </value>
        public MessagePositionType MessagePositionType
        {
            get { return this._messagePositionType; }
            set
            {
                this._messagePositionType = value;
                this.OnPropertyChanged(nameof (this.MessagePositionType));
            }
        }

        /// <summary>
        /// Gets the message entity.
        /// </summary>
        /// <value>
        /// The message entity.
        /// </value>
        public ChatMessageEntity MessageEntity { get; private set; }

        /// <summary>
        /// Gets the value specify if message was written by the AppSped instance.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is application sped message; otherwise, <c>false</c>.
        /// </value>
        public bool IsAppSpedMessage { get; private set; }

        /// <summary>
        /// Gets the value that specify if the previous message was on appsped
        /// </summary>
        /// <value>
        /// The boolean value
        /// </value>
        public bool IsPreviousMessageAppSpedMessage { get; private set; }

        /// <summary>
        /// Gets the message text.
        /// </summary>
        /// <value>
        /// The message text.
        /// </value>
        public string MessageText { get; private set; }

        /// <summary>
        /// Gets the message date.
        /// </summary>
        /// <value>
        /// The message date.
        /// </value>
        public DateTime MessageDate { get; private set; }

        /// <summary>
        /// Gets the message time.
        /// </summary>
        /// <value>
        /// The message time.
        /// </value>
        public string MessageTime
        {
            get
            {
                // The format follows the current culture's month names, for example "05. Mar
                // 9:07" with a 24-hour clock.
                return this.MessageDate.ToString("dd. MMM   H:mm");
            }
        }

        /// <summary>
        /// Gets the name of the user.
        /// </summary>
        /// <value>
        /// The name of the user.
        /// </value>
        public string UserName { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="messageEntity">The message entity.</param>
        /// <param name="previousMessage">The previous message.</param>
        private void Initialize(ChatMessageEntity messageEntity, ChatMessageViewModel previousMessage)
        {
            this.MessageEntity = messageEntity;
            // Whether a message is the user's own decides its name, indicators and position.
            this.IsAppSpedMessage = messageEntity.IsAppSpedUserMessage(this.ServiceAccessor.WebApiBLL.UserID);
            this.MessageText = messageEntity.MessageText;
            this.MessageDate = messageEntity.CreatedOn;

            // For a partner message with no chat partner entity, the name becomes a single space.
            this.UserName = (this.IsAppSpedMessage) ? "You" : $"{messageEntity.AppSpedChatPartnerEntity?.SenderFirstName} {messageEntity.AppSpedChatPartnerEntity?.SenderLastName}";

            if (this.IsAppSpedMessage)
            {
                // Sent is set before read, so a read message ends up showing only the read
                // indicator.
                this.IsSentIndicatorVisible = messageEntity.IsMessageTextSynchronizedWithWebApi;
                this.IsReadIndicatorVisible = messageEntity.IsRead;
            }

            this._chatMessageEntity = messageEntity;
            this.SetMessagePositionType(previousMessage);
        }

        /// <summary>
        /// Sets the type of the message position.
        /// </summary>
        /// <param name="previousMessage">The previous message.</param>
        private void SetMessagePositionType(ChatMessageViewModel previousMessage)
        {
            if (previousMessage != null)
            {
                if (previousMessage.IsAppSpedMessage != this.IsAppSpedMessage) // if two messages are from different sender
                {
                    // When the sender changes, the previous message closes its run: it becomes
                    // Single if it already started a new run, and Last otherwise.
                    previousMessage.MessagePositionType = previousMessage.IsPreviousMessageAppSpedMessage != previousMessage.IsAppSpedMessage ? MessagePositionType.Single : MessagePositionType.Last;
                    this.MessagePositionType = MessagePositionType.First;
                }

                // This flag records the sender of the message before, so the next message can
                // classify this one with the rule above.
                IsPreviousMessageAppSpedMessage = previousMessage.IsAppSpedMessage;
            }
            else
            {
                // The first message starts a run, as if the sender had changed before it.
                this.MessagePositionType = MessagePositionType.First;
                IsPreviousMessageAppSpedMessage = !this.IsAppSpedMessage;
            }
        }

        #endregion
    }
}
