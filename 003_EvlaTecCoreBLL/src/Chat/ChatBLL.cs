/*
 * Loads the chat partner list for the current web API account, taking it from the web service when
 * that is reachable and otherwise from the local database. A successful web load replaces the
 * stored partners for that account and then clears synchronized messages. The base class overrides
 * check whether the database already holds messages for a partner and fetch a partner's messages
 * from the web into the database. Each method other than the constructor catches exceptions, logs
 * them and returns a failed result, false or null instead of throwing.
 */
using EvlaTec.Core.BLL.Core;
using EvlaTec.Core.Common;
using EvlaTec.Core.DAL.Database.Chat;
using EvlaTec.Core.DAL.Web.Chat;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Models;
using EvlaTec.Core.Models.Entities.Chat;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvlaTec.Core.BLL.Chat
{
    public class ChatBLL : CachableBLL<ChatPartnerEntity, ChatPartnerEntity>
    {
        #region Members
        /// <summary>
        /// Supplies the current web API account whose EvlaTecId scopes every partner and message
        /// query, and the unauthorized handler shared by both web DALs.
        /// </summary>
        WebApiBLL m_WebApiBll;

        // Database

        //  - Chat
        ChatMessageDatabaseDAL m_ChatMessageDatabaseDal;
        ChatPartnerDatabaseDAL m_ChatPartnerDatabaseDal;
        // Web

        //  - Chat
        ChatMessageWebDAL m_ChatMessageWebDAL;
        ChatPartnerWebDAL m_ChatPartnerWebDal;

        IEventLogger m_EventLogger;
        #endregion

        #region Constructor
        public ChatBLL()
        {
            // Tools
            m_WebApiBll = DependencyService.Get<WebApiBLL>();
            m_ChatMessageDatabaseDal = new ChatMessageDatabaseDAL();
            m_ChatMessageWebDAL = new ChatMessageWebDAL();
            m_ChatPartnerDatabaseDal = new ChatPartnerDatabaseDAL();
            m_ChatPartnerWebDal = new ChatPartnerWebDAL();

            // Set token provider
            m_ChatMessageWebDAL.OnUnauthorized = m_WebApiBll.HandleUnauthorizedResponse;
            m_ChatPartnerWebDal.OnUnauthorized = m_WebApiBll.HandleUnauthorizedResponse;

            m_EventLogger = DependencyService.Get<IEventLogger>();
        }
        #endregion

        #region Public Methods
        public async Task<OperationResult<IReadOnlyList<ChatPartnerEntity>>> GetChatPartnersOverviewAsync()
        {
            OperationResult<IReadOnlyList<ChatPartnerEntity>> result = new OperationResult<IReadOnlyList<ChatPartnerEntity>>(EvlaTec.Core.Common.Enumes.OperationResultSource.None);

            try
            {
                // Get online messages
                if (IsWebServiceReachable)
                {
                    result = await GetChatPartnersOverviewFromWebAsync();
                }
                // Get offline messages
                else
                {
                    result = GetChatPartnersOverviewFromDbAsync();
                }
            }
            catch (Exception ex)
            {
                m_EventLogger.Error(ex, nameof(ChatBLL));
                result.Success = false;
                result.Result = null;
            }
            return result;
        }

        /// <summary>
        /// Reads only the local database, never the web; null is returned if the read throws.
        /// </summary>
        public ChatPartnerEntity GetChatPartner(int chatPartnerId)
        {
            ChatPartnerEntity result = null;
            try
            {
                result = m_ChatPartnerDatabaseDal.GetPartnerById(chatPartnerId);
            }
            catch (Exception ex)
            {
                m_EventLogger.Error(ex, nameof(ChatBLL));
            }
            return result;
        }

        /// <summary>
        /// Same database-only read as GetChatPartner but through the DAL's Read method, with null
        /// on an exception.
        /// </summary>
        public ChatPartnerEntity GetFilledChatPartner(int chatPartnerId)
        {
            ChatPartnerEntity result = null;
            try
            {
                result = m_ChatPartnerDatabaseDal.Read(chatPartnerId);
            }
            catch (Exception ex)
            {
                m_EventLogger.Error(ex, nameof(ChatBLL));
            }
            return result;
        }
        #endregion

        #region Base Implementation
        /// <summary>
        /// Looks up messages by the partner's EvlaTecId, the key GetContentByOverviewFromApiAsync
        /// stores them under; a null overview throws inside the try and yields false.
        /// </summary>
        protected override bool CheckIfDatabaseHasContent(ChatPartnerEntity overview)
        {
            bool result = false;
            try
            {
                result = m_ChatMessageDatabaseDal.CheckIfPartnerHasMessages(overview.EvlaTecId);
            }
            catch (Exception ex)
            {
                m_EventLogger.Error(ex, nameof(ChatBLL));
            }
            return result;
        }

        protected override async Task<bool> GetContentByOverviewFromApiAsync(ChatPartnerEntity overview)
        {
            bool result = false;
            try
            {
                // Messages are fetched by the partner's SenderId, but stored under its EvlaTecId.
                OperationResult<IReadOnlyList<ChatMessageEntity>> messageOperaionResult = await m_ChatMessageWebDAL.ReadAsync(m_WebApiBll.CurrentWebApi.EvlaTecId, overview.SenderId, false);
                // On a failed web read nothing is written and the method returns false.
                if (messageOperaionResult.Success)
                {
                    // The monitor spans the whole loop and the batch insert, ending when the using
                    // block disposes it.
                    using (new PerformanceMonitor("Inserts messages for partner: " + overview.SenderId, nameof(GetContentByOverviewFromApiAsync)))
                    {
                        // Every fetched message is flagged as synchronized and linked to the
                        // partner and its web API entity before CreateAll writes the batch, so
                        // CheckIfDatabaseHasContent finds them by EvlaTecId afterwards.
                        foreach (ChatMessageEntity message in messageOperaionResult.Result)
                        {
                            message.IsMessageTextSynchronizedWithWebApi = true;
                            message.AppSpedWebApiEntityId = overview.AppSpedWebApiEntityId;
                            message.AppSpedChatPartnerEntity = overview;
                            message.AppSpedChatPartnerEntityId = overview.EvlaTecId;
                        }
                        m_ChatMessageDatabaseDal.CreateAll(messageOperaionResult.Result);
                    }
                }
                result = messageOperaionResult.Success;
            }
            catch (Exception ex)
            {
                m_EventLogger.Error(ex, nameof(ChatBLL));
                result = false;
            }
            return result;
        }
        #endregion

        #region Private Methods
        private async Task<OperationResult<IReadOnlyList<ChatPartnerEntity>>> GetChatPartnersOverviewFromWebAsync()
        {
            OperationResult<IReadOnlyList<ChatPartnerEntity>> result = new OperationResult<IReadOnlyList<ChatPartnerEntity>>(EvlaTec.Core.Common.Enumes.OperationResultSource.None);
            try
            {
                // Try to load from Web
                result = await m_ChatPartnerWebDal.ReadAsync(m_WebApiBll.CurrentWebApi.EvlaTecId);
                // Only a successful result touches the database; a failed one is returned
                // unchanged and the previously stored partners stay in place.
                if (result.Success)
                {
                    // Replace partners
                    m_ChatPartnerDatabaseDal.ReplaceChatPartnersByWebApi(result.Result, m_WebApiBll.CurrentWebApi.EvlaTecId);
                    // Clear all synchronized messages: Only there if partner is hold, there will be some messages
                    m_ChatMessageDatabaseDal.ClearSynchronizedMessages();
                }
            }
            catch (Exception ex)
            {
                m_EventLogger.Error(ex, nameof(ChatBLL));
                result.Success = false;
                result.Result = null;
            }
            return result;
        }

        /// <summary>
        /// Runs synchronously; the result is tagged with the Database source so callers can tell it
        /// came from local storage.
        /// </summary>
        private OperationResult<IReadOnlyList<ChatPartnerEntity>> GetChatPartnersOverviewFromDbAsync()
        {
            OperationResult<IReadOnlyList<ChatPartnerEntity>> result = new OperationResult<IReadOnlyList<ChatPartnerEntity>>(EvlaTec.Core.Common.Enumes.OperationResultSource.None);
            try
            {
                // Get chat partners
                IReadOnlyList<ChatPartnerEntity> chatOverview = m_ChatPartnerDatabaseDal.ReadAllByWebApi(m_WebApiBll.CurrentWebApi.EvlaTecId);
                // Create result
                result = OperationResult<IReadOnlyList<ChatPartnerEntity>>.Create(EvlaTec.Core.Common.Enumes.OperationResultSource.Database, chatOverview);
            }
            catch (Exception ex)
            {
                m_EventLogger.Error(ex, nameof(ChatBLL));
                result.Success = false;
                result.Result = null;
            }
            return result;
        }
        #endregion
    }
}
