/*
 * Extends BaseEntity with AppSpedWebApiEntityId, an int kept alongside the local EvlaTecId key.
 */
using AppSpedCore.Interfaces.Entities;

namespace EvlaTec.Core.Models.Entities.Core
{
    public class WebApiBoundedBaseEntity : BaseEntity, IWebApiBoundedBaseEntity
    {
        public int AppSpedWebApiEntityId { get; set; }
    }
}
