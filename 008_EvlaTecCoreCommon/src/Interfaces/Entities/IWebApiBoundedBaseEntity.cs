/*
 * Base entity contract that adds a settable integer AppSpedWebApiEntityId.
 */
namespace AppSpedCore.Interfaces.Entities
{
    public interface IWebApiBoundedBaseEntity : IBaseEntity
    {
        int AppSpedWebApiEntityId { get; set; }
    }
}
