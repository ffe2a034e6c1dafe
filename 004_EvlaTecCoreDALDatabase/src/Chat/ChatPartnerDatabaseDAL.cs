using System.Collections.Generic;
using System.Linq;
using EvlaTec.Core.Common;
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.Models.Entities.Chat;

namespace EvlaTec.Core.DAL.Database.Chat
{
    /// <summary>
    /// Classe de DAL para a entidade "ChatPartnerEntity"
    /// </summary>
    public class ChatPartnerDatabaseDAL : WebApiBoundedRelationalDatabaseDAL<ChatPartnerEntity>
    {
        #region Fields

        /// <summary>
        /// Created once per instance and reused for all child message operations of this partner
        /// DAL.
        /// </summary>
        private ChatMessageDatabaseDAL m_ChatMessageDatabaseDal;

        #endregion

        #region Constructors

        public ChatPartnerDatabaseDAL() : base()
        {
            m_ChatMessageDatabaseDal = new ChatMessageDatabaseDAL();
        }

        #endregion

        #region Methods

        
        /// <summary>
        /// Substitui os parceiros de chat por parceiros de chat vindo pela webapi
        /// </summary>
        ///  <param name="entities">POCO de "ChatPartnerEntity" vindo pela WebApi</param>
        /// <param name="webApiEntityId">Id do webapiEntity no banco local</param>
        public void ReplaceChatPartnersByWebApi(IReadOnlyList<ChatPartnerEntity> entities, int webApiEntityId)
        {
            //deletando todos os chat partners que são de determinado webApiBound
            DeleteAllByWebApi(webApiEntityId, false);

            //criando os chat partners
            entities.ForEach(s => s.AppSpedWebApiEntityId = webApiEntityId);
            // The delete must run before this insert or the new partners would sit beside the old
            // ones of the same web api entity. The id is assigned first so every new row is linked
            // to that entity.
            Dal.CreateAll(entities);
        }

        /// <summary>
        /// Método para recuperar um partner de chat pelo seu id no appsped
        /// </summary>
        public ChatPartnerEntity GetPartnerById(int chatPartnerId)
        {
            // Returns the partner as Dal.Read gives it; loading its messages is not done here.
            return Dal.Read(chatPartnerId);
        }

        /// <summary>
        /// The stored partner with this sender id, without its messages; null when unknown.
        /// </summary>
        public ChatPartnerEntity GetPartnerBySenderId(string senderId)
        {
            return Dal.Read(senderId, nameof(ChatPartnerEntity.SenderId));
        }

        #endregion

        /// <summary>
        /// Children take the parent's EvlaTecId, so this must run after the partner is stored and
        /// has its id. A null Messages list creates nothing.
        /// </summary>
        protected override void CreateChildrens(ChatPartnerEntity entity)
        {
            if (entity.Messages != null)
                entity.Messages.ForEach(s =>
                {
                    // Copies both foreign keys from the parent so a message always belongs to the
                    // same partner and web api entity as its partner.
                    s.AppSpedChatPartnerEntityId = entity.EvlaTecId;
                    s.AppSpedWebApiEntityId = entity.AppSpedWebApiEntityId;

                    m_ChatMessageDatabaseDal.Create(s);
                });

        }

        /// <summary>
        /// Removes every stored message whose partner id matches, whether or not it is in
        /// entity.Messages.
        /// </summary>
        protected override void DeleteChildrens(ChatPartnerEntity entity)
        {
            DeleteChildrens(m_ChatMessageDatabaseDal, entity.EvlaTecId, nameof(ChatMessageEntity.AppSpedChatPartnerEntityId));
        }

        /// <summary>
        /// Replaces entity.Messages with what is stored, dropping any unsaved messages held in
        /// memory.
        /// </summary>
        protected override void ReadChildrens(ChatPartnerEntity entity)
        {
            var messageEntities = GetChildrens<ChatMessageEntity>(m_ChatMessageDatabaseDal, entity.EvlaTecId,
                nameof(ChatMessageEntity.AppSpedChatPartnerEntityId));

            // Sets the back reference so each loaded message points to this same partner instance.
            messageEntities.ForEach(s => s.AppSpedChatPartnerEntity = entity);
            entity.Messages = messageEntities.ToList();
        }

        /// <summary>
        /// Updates only the messages present in the list; stored messages missing from it are
        /// neither removed nor changed. A null list does nothing.
        /// </summary>
        protected override void UpdateChildrens(ChatPartnerEntity entity)
        {
            if (entity.Messages != null)
                entity.Messages.ForEach(s =>
                {
                    s.AppSpedChatPartnerEntityId = entity.EvlaTecId;
                    s.AppSpedWebApiEntityId = entity.AppSpedWebApiEntityId;

                    m_ChatMessageDatabaseDal.Update(s);
                });
        }
    }
}
