/*
 * Describes one configured web API endpoint, along with its settings, token, cached tour and user
 * name. The address is persisted as the string RawURL and parsed into a Uri each time URL is read.
 * Equality and hashing go by that parsed URL.
 */
using System;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using Newtonsoft.Json;
using SQLite;

namespace EvlaTec.Core.Models.Entities.WebApi
{
    [DatabaseMapping("AppSpedConfig")]
    public class WebApiEntity : BaseEntity
    {
        /// <summary>
        /// URL is left out of both SQLite and JSON. RawURL is what gets stored and serialized,
        /// under the JSON name "URL".
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public Uri URL
        {
            get
            {
                // TryCreate accepts only absolute URIs. A relative string like "api/v1", or a null
                // RawURL, makes URL return null.
                Uri.TryCreate(RawURL, UriKind.Absolute, out Uri result);
                return result;
            }
            // Setting null writes null into RawURL.
            set => RawURL = value?.ToString();
        }

        [NotNull]
        [JsonProperty(PropertyName = "URL")]
        public string RawURL { get; set; }

        [Ignore]
        public WebApiSettingsEntity AppSpedWebApiSettingsEntity { get; set; }

        [Ignore]
        public WebApiTokenEntity EvlaTecWebApiTokenEntity { get; set; }

        public WebApiConfigurationType ConfigurationType { get; set; }
        public int? CachedTourId { get; set; }
        public int? CachedTourNo { get; set; }
        public string UserName { get; set; }

        public override bool Equals(object obj)
        {
            var result = false;
            // Base equality must hold first, and the runtime types must match exactly, so a
            // derived instance never equals a WebApiEntity.
            if (base.Equals(obj) && obj.GetType() == GetType())
            {
                var entity = (WebApiEntity)obj;
                // Two entities with an unparsable URL are equal only when they are the same
                // instance.
                result = entity.URL != null && this.URL != null ? entity.URL.Equals(this.URL) : ReferenceEquals(entity, this);
            }
            return result;
        }

        public override int GetHashCode()
        {
            // When the URL does not parse, the base hash is used. Equal entities share a parsed
            // URL, so they get the same hash.
            if (this.URL == null)
                return base.GetHashCode();
            return this.URL.GetHashCode();
        }
    }
}
