/*
 * Holds an access token with its expiry, stored in "AppSpedConfig". Two tokens are equal when both
 * the string and the expiry match. The hash combines the same two values.
 */
using System;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using SQLite;

namespace EvlaTec.Core.Models.Entities.WebApi
{
    [DatabaseMapping("AppSpedConfig")]
    public class WebApiTokenEntity : WebApiBoundedBaseEntity
    {
        public string Token { get; set; }
        public DateTimeOffset ExpirationDate { get; set; }

        public WebApiTokenEntity()
        {
        }

        public WebApiTokenEntity(string token, DateTimeOffset expirationDate)
        {
            this.Token = token;
            this.ExpirationDate = expirationDate;
        }

        public override bool Equals(object obj)
        {
            WebApiTokenEntity other = obj as WebApiTokenEntity;
            if (other == null)
            {
                return false;
            }

            // DateTimeOffset equality compares instants. The same moment written with different
            // offsets counts as equal.
            return this.Token == other.Token
                && this.ExpirationDate == other.ExpirationDate;
        }

        public override int GetHashCode()
        {
            // With a null Token, the lifted XOR yields null, and the base hash is used instead.
            int? result = this.Token?.GetHashCode() ^ this.ExpirationDate.GetHashCode();
            if (result == null)
                return base.GetHashCode();
            return result.Value;
        }
    }
}
