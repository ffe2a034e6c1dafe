using System.Collections.Generic;
using System.Linq;
using EvlaTec.Core.Common;
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.Models.Entities.Chat;

namespace EvlaTec.Core.DAL.Database.Chat
{
    /// <summary>
    /// Classe de DAL para a entidade "ChatMessageEntity"
    /// </summary>
    public class ChatMessageDatabaseDAL : DatabaseDAL<ChatMessageEntity>
    {
        /// <summary>
        /// Messages whose text was not yet sent or whose read status is not yet known to the web api.
        /// </summary>
        public IReadOnlyList<ChatMessageEntity> ReadNotSynchronizedMessages()
        {
            return ReadAll("SELECT * FROM ChatMessageEntity WHERE IsMessageTextSynchronizedWithWebApi = ? OR IsRead = ?", false, false);
        }

        public bool CheckIfPartnerHasMessages(int chatPartnerId)
        {
            return QueryExecutor.Execute(s => s.ExecuteScalar<int>("SELECT COUNT(*) FROM ChatMessageEntity WHERE AppSpedChatPartnerEntityId = ?", chatPartnerId) > 0);
        }

        public bool CheckIfPartnerHasMessage(int chatPartnerId, int webSpedChatMessageId)
        {
            return QueryExecutor.Execute(s => s.ExecuteScalar<int>("SELECT COUNT(*) FROM ChatMessageEntity WHERE AppSpedChatPartnerEntityId = ? AND WebSpedChatMessageId = ?", chatPartnerId, webSpedChatMessageId) > 0);
        }

        /// <summary>
        /// Limpa todas as mensagens de chat que foram sincronizados com o banco da web api
        /// </summary>
        public void ClearSynchronizedMessages()
        {
            //query para apagar todas as mensagens sincronizadas no banco local
            QueryExecutor.Execute(p => p.Execute("DELETE FROM ChatMessageEntity WHERE IsMessageTextSynchronizedWithWebApi = ?", true));
        }

        /// <summary>
        /// Atualiza o status de lido da mensagem de chat
        /// </summary>
        /// <param name="webSpedChatMessageId">id da mensagem no webSped</param>
        /// <param name="isRead">se a mensagem foi lida ou não</param>
        /// <returns>se atualizou corretamente</returns>
        public bool UpdateIsReadStatusByWebSpedId(int webSpedChatMessageId, bool isRead)
        {
            // Several rows can carry the same WebSped id, so this returns true when at least one
            // row changed and false when none matched, including an unknown id.
            return QueryExecutor.Execute(s => s.Execute("UPDATE ChatMessageEntity SET IsRead = ? WHERE WebSpedChatMessageId = ?", isRead, webSpedChatMessageId) > 0);
        }

        /// <summary>
        /// Atualiza o status de lido das mensagens de chat
        /// </summary>
        /// <param name="messageEntities">mensagens cujos parceiros de chat terão as mensagens atualizadas</param>
        /// <param name="isRead">se a mensagem foi lida ou não</param>
        public void UpdateIsReadStatusByWebSpedId(IEnumerable<ChatMessageEntity> messageEntities, bool isRead)
        {
            // Sets IsRead on the given objects in memory too, then runs one UPDATE per distinct
            // partner id, so every stored message of those partners changes, not only the ones
            // passed in. Distinct keeps three messages of one partner to a single UPDATE. An empty
            // sequence runs nothing.
            messageEntities.Select(s => { s.IsRead = isRead; return s.AppSpedChatPartnerEntityId; }).Distinct().ForEach(s => 
                QueryExecutor.Execute(ap => ap.Execute("UPDATE ChatMessageEntity SET IsRead = ? WHERE AppSpedChatPartnerEntityId = ?", isRead, s)));
        }

        /// <summary>
        /// Atualiza o status de lido da mensagem de chat
        /// </summary>
        /// <param name="chatMessageId">id da mensagem no appSped</param>
        /// <param name="isRead">se a mensagem foi lida ou não</param>
        public void UpdateIsReadStatusByAppSpedId(int chatMessageId, bool isRead)
        {
            // Matches the local AppSped id, which is distinct from the WebSped id used by the
            // methods above; no result is returned, so an unknown id goes unnoticed.
            QueryExecutor.Execute(ap => ap.Execute("UPDATE ChatMessageEntity SET IsRead = ? WHERE EvlaTecId = ?", isRead, chatMessageId));
        }
    }
}
