/*
 * String constants naming the web service endpoints, some with string.Format placeholders {0} and
 * {1} that callers fill before building an HttpRequestMessage. Relative templates are resolved
 * against the base URL that WebApiAccessProvider takes from the bound token, so they are passed in
 * unresolved.
 */
namespace EvlaTec.Core.DAL.Web.Core
{
    public class ApiRequestTemplates
    {
        #region Constants
        /// <summary>
        /// The only absolute template here. Every other constant is a relative path and gets its
        /// host only when ExecuteAsync combines it with the token URL.
        /// </summary>
        public const string GetWebApiUrlByInfoNr = "https://portal.example/Downloads/AppSpedUrls.aspx?InfoNo={0}";

        /// <summary>
        /// The relative templates have no leading slash; with one, Uri combination would drop any
        /// path segment of the base URL.
        /// </summary>
        public const string GetAuthenticationTokenRequest = "api/Authentication/Login?AuthenticationId={0}";
        public const string GetValidateUserIdRequest = "api/Authentication/Validate?UserId={0}";
        public const string GetCurrentApiSettingsRequest = "api/Authentication/GetCurrentApiSettings";

        public const string GetChatOverviewRequest = "api/Chat/GetChatOverview";
        /// <summary>
        /// Formatting a bool into {0} writes "True" or "False", e.g. string.Format(template, true,
        /// 5) gives OnlyUnread=True&amp;SenderId=5.
        /// </summary>
        public const string GetChatMessagesRequest = "api/Chat/GetChatMessages?OnlyUnread={0}&SenderId={1}";
        public const string GetShipmentsOverviewByTourNoAndTourIdRequest = "api/TrackAndTrace/GetStatusOverview?TourNo={0}&TourId={1}";
        public const string GetShipmentsOverviewByLocationCoordinatesRequest = "api/TrackAndTrace/GetStatusOverview?Latitude={0}&Longitude={1}";
        public const string GetPendingShipmentsOverview = "api/TrackAndTrace/GetPendingStatusOverview";
        public const string GetStationsOverview = "api/TrackAndTrace/GetStopOverview?TourNo={0}";
        public const string GetPendingStationsOverview = "api/TrackAndTrace/GetPendingStopsOverview";
        public const string GetShipmentHistory = "api/TrackAndTrace/GetShipmentHistory";
        public const string GetShipmentByIdRequest = "api/TrackAndTrace/GetShipmentDetail?ShipmentId={0}";
        public const string GetShipmentWorkflowByIdRequest = "api/TrackAndTrace/GetShipmentWorkflowById?ShipmentId={0}";

        public const string SaveFirebaseCloudMessagingTokenRequest = "api/Authentication/UpdateMessagingKey?MessagingKey={0}&OS={1}";
        public const string SaveEventsGroupRequest = "api/Diagnostic/AddEventLogItems";
        public const string SaveShipmentStatusRequest = "api/TrackAndTrace/SaveOrderStatus";
        public const string SaveGeolocationDataRequest = "api/InputMessage/SaveInputMessage";
        public const string SendChatMessageRequest = "api/Chat/SendMessage";
        public const string MarkMessageAsReadenRequest = "api/Chat/SendMarkRead";

        public const string ShipmentStatusDocumentRequest = "api/DMS/UploadStatusDocuments";
        public const string SaveTruckAndTrailerRequest = "api/TrackAndTrace/SaveTruckAndTrailer";

        #endregion
    }
}
