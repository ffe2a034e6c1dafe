/*
 * Holds the settings one web API supplies: location-update thresholds and flags, sync interval,
 * compression level, app versions, legal notice link and display templates. It is stored in
 * "AppSpedConfig". The template dictionaries and lists are [Ignore]d and travel only on the
 * object. MinimumSupportedAppSpedVersion picks one of the two stored version strings based on the
 * Xamarin.Forms runtime platform. Equals and GetHashCode both use only the same eight location
 * fields, so objects that are equal always hash alike.
 */
using System.Collections.Generic;
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Common.JsonConverters;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;

namespace EvlaTec.Core.Models.Entities.WebApi
{
    [DatabaseMapping("AppSpedConfig")]
    public class WebApiSettingsEntity : WebApiBoundedBaseEntity
    {
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int MinimumDistance { get; set; }
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int MinimumTime { get; set; }
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int DeferralDistanceMeters { get; set; }
        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int DeferralTime { get; set; }
        /// <summary>
        /// The compression level defaults to 2 when no value is assigned.
        /// </summary>
        public int ApiCompressionLevel { get; set; } = 2;
        public bool AllowBackgroundUpdates { get; set; }
        public bool PauseLocationUpdatesAutomatically { get; set; }
        public bool ListenForSignificantChanges { get; set; }
        public bool DeferLocationUpdates { get; set; }

        /// <summary>
        /// These are XAML strings held directly in columns. The collections below are not stored in
        /// this table.
        /// </summary>
        public string ShipmentDetailsTemplate { get; set; }
        public string StatusTemplate { get; set; }

        [Ignore]
        public Dictionary<string, string> StatusExTemplates { get; set; }

        [Ignore]
        public Dictionary<string, string> PartialTemplates { get; set; }

        [Ignore]
        public List<ExternalTableTemplateEntity> ExternalTableTemplates { get; set; }

        [Ignore]
        public List<NamedTemplateEntity> NamedTemplates { get; set; }

        [JsonConverter(typeof(DefaultTypeJsonConverter))]
        public int TourAcknowledgeStatusId { get; set; }

        public int ApiSynchronisationIntervall { get; set; }

        public string LegalNoticeURL { get; set; }

        public StationDisplayMode ApiStopMode { get; set; }

        public string ApiAppSpedVersionAndroid { get; set; }

        public string ApiAppSpedVersionIOS { get; set; }

        /// <summary>
        /// This has no setter. The value is recomputed on every read from the platform-specific
        /// fields.
        /// </summary>
        public string MinimumSupportedAppSpedVersion
        {
            get
            {
                string value = string.Empty;
                // On a platform that is neither "Android" nor "iOS", the result is string.Empty.
                // On a matching platform it is the stored field, which may itself be null.
                if (Xamarin.Forms.Device.RuntimePlatform == "Android")
                {
                    value = ApiAppSpedVersionAndroid;
                }
                else if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
                {
                    value = ApiAppSpedVersionIOS;
                }

                return value;
            }
        }

        public override int GetHashCode()
        {
            // The eight fields are combined with XOR, so equal values cancel. For example,
            // MinimumDistance 10 and MinimumTime 10 contribute 10 ^ 10 = 0. Such collisions are
            // allowed because Equals makes the final decision.
            return this.MinimumDistance
                ^ this.MinimumTime
                ^ this.DeferralTime
                ^ this.DeferralDistanceMeters
                ^ this.AllowBackgroundUpdates.ToInt()
                ^ this.PauseLocationUpdatesAutomatically.ToInt()
                ^ this.ListenForSignificantChanges.ToInt()
                ^ this.DeferLocationUpdates.ToInt();
        }

        public override bool Equals(object obj)
        {
            WebApiSettingsEntity other = obj as WebApiSettingsEntity;
            if (other == null)
            {
                return false;
            }

            // Templates, versions, intervals, ApiStopMode and the base fields are not compared.
            // Two settings that differ only in those count as equal.
            return this.MinimumDistance == other.MinimumDistance
                && this.MinimumTime == other.MinimumTime
                && this.AllowBackgroundUpdates == other.AllowBackgroundUpdates
                && this.PauseLocationUpdatesAutomatically == other.PauseLocationUpdatesAutomatically
                && this.ListenForSignificantChanges == other.ListenForSignificantChanges
                && this.DeferLocationUpdates == other.DeferLocationUpdates
                && this.DeferralDistanceMeters == other.DeferralDistanceMeters
                && this.DeferralTime == other.DeferralTime;
        }
    }
}
