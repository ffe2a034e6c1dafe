/*
 * Stores workflow statuses whose AdditionalStatusTexts are further statuses of the same type,
 * linked by EvlaTecShipmentWorkflowStatusEntityId. The create, delete and update hooks apply this
 * same DAL to each nested status; the read hook loads children by the link column and then
 * recurses into each one.
 */
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.Models.Entities.Shipment;

namespace EvlaTec.Core.DAL.Database.Shipment
{
    public class ShipmentWorkflowStatusDatabaseDAL : RelationalDatabaseDAL<ShipmentWorkflowStatusEntity>
    {
        protected override void CreateChildrens(ShipmentWorkflowStatusEntity entity)
        {
            entity.AdditionalStatusTexts?.ForEach(s =>
            {
                // The parent id is stamped before Create, so the parent must already have its
                // EvlaTecId.
                s.EvlaTecShipmentWorkflowStatusEntityId = entity.EvlaTecId;
                Create(s);
            });
        }

        protected override void DeleteChildrens(ShipmentWorkflowStatusEntity entity)
        {
            entity.AdditionalStatusTexts?.ForEach(s =>
            {
                Delete(s);
            });
        }

        protected override void ReadChildrens(ShipmentWorkflowStatusEntity entity)
        {
            // nameof yields just the property name, which is the column searched.
            entity.AdditionalStatusTexts = GetChildrens<ShipmentWorkflowStatusEntity>(Dal, entity.EvlaTecId, nameof(entity.EvlaTecShipmentWorkflowStatusEntityId));
            entity.AdditionalStatusTexts?.ForEach(s =>
            {
                // Recursion stops at statuses with no children; the ?. also skips a null list.
                ReadChildrens(s);
            });
        }

        protected override void UpdateChildrens(ShipmentWorkflowStatusEntity entity)
        {
            entity.AdditionalStatusTexts?.ForEach(s =>
            {
                Update(s);
            });
        }
    }
}
