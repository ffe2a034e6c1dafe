/*
 * Stores a Firebase token in the config database; the parameterless constructor lets SQLite and
 * JSON deserializers create instances.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using SQLite;
using Xamarin.Forms;

namespace EvlaTec.Core.Models.Entities.Firebase
{
    [DatabaseMapping(EntitiesConstants.AppSpedConfigDatabase)]
    public class FirebaseTokenEntity : WebApiBoundedBaseEntity
    {
        public FirebaseTokenEntity(string token)
        {
            Token = token;
        }

        public FirebaseTokenEntity()
        {
        }

        /// <summary>
        /// Computed from Xamarin.Forms on each read and never stored; any platform other than
        /// Android reports iOS.
        /// </summary>
        [Ignore]
        public DeviceOS OS => Device.RuntimePlatform == Device.Android ? DeviceOS.Android : DeviceOS.iOS;
        [NotNull]
        public string Token { get; set; }
    }
}
