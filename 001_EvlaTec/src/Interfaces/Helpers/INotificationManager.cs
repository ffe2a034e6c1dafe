using System.Collections.Generic;
using EvlaTec.Core.Models.FCM;

namespace EvlaTec.Interfaces.Helpers
{
    /// <summary>
    /// Background notifications are kept in two groups, chat messages and routes, and messages can
    /// also be read or removed by senderId. The senderId overload returns IEnumerable rather than
    /// List, so it may yield several notifications or none. StartListening and StopListening act on
    /// the background push service.
    /// </summary>
    public interface INotificationManager : IServiceAccessorInjectionTarget
    {
        /// <summary>
        /// Retorna todas as notificações de mensagem recebidas em background
        /// </summary>
        List<ChatMessageFcmPushNotification> GetMessageNotifications();

        /// <summary>
        /// Retorna uma notificação de mensagem específica entre os recebidas em background.
        /// </summary>
        IEnumerable<ChatMessageFcmPushNotification> GetMessageNotifications(string senderId);

        /// <summary>
        /// Retorna todas as notificações de rota recebidas em background
        /// </summary>
        List<RouteFcmPushNotification> GetRouteNotifications();

        /// <summary>
        /// Remove as notificacoes de background de mensagem e rotas
        /// </summary>
        void RemoveBackgroundNotifications();

        /// <summary>
        /// Remove as notificacoes de background de rotas
        /// </summary>
        void RemoveRouteNotifications();

        /// <summary>
        /// Remove as notificacoes de background de mensagem enviadas por X
        /// </summary>
        /// <param name="senderId"></param>
        void RemoveUnreadMessages(string senderId);

        /// <summary>
        /// Restaura as notificacoes de foreground de mensagem e rotas
        /// </summary>
        void RestoreForegroundNotifications();

        /// <summary>
        /// Inicia a escuta de notificações do push (no serviço Background)
        /// </summary>
        void StartListening();

        /// <summary>
        /// Paraliza a escuta de notificações do push (no serviço Background)
        /// </summary>
        void StopListening();

        /// <summary>
        /// Notifica o ViewModel de Main envolvendo quantidade de novas mensagens e novas rotas
        /// </summary>
        void NotifyMainViewModel();
    }
}
