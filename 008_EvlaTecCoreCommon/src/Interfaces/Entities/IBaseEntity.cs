/*
 * Contract for entities that carry an integer EvlaTecId, which callers can read and set.
 */
namespace AppSpedCore.Interfaces.Entities
{
    public interface IBaseEntity
    {
        int EvlaTecId { get; set; }
    }
}
