/*
 * Persists shipment workflows with their status settings. The settings point back to their
 * workflow through EvlaTecShipmentWorkflowEntityId and are handled by a
 * ShipmentWorkflowStatusSettingsDatabaseDAL built in the constructor.
 */
using System.Linq;
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.Models.Entities.Core;
using EvlaTec.Core.Models.Entities.Shipment;

namespace EvlaTec.Core.DAL.Database.Shipment
{
    public class ShipmentWorkflowDatabaseDAL : RelationalDatabaseDAL<ShipmentWorkflowEntity>
    {

        readonly ShipmentWorkflowStatusSettingsDatabaseDAL m_ShipmentWorkflowStatusSettingsDal;

        public ShipmentWorkflowDatabaseDAL()
        {
            m_ShipmentWorkflowStatusSettingsDal = new ShipmentWorkflowStatusSettingsDatabaseDAL();
        }

        /// <summary>
        /// Each setting gets the workflow's EvlaTecId before it is created, so that id must already
        /// be set when this runs.
        /// </summary>
        protected override void CreateChildrens(ShipmentWorkflowEntity entity)
        {
            if (entity.StatusSettings != null)
            {
                entity.StatusSettings.ForEach(s =>
                {
                    s.EvlaTecShipmentWorkflowEntityId = entity.EvlaTecId;
                    m_ShipmentWorkflowStatusSettingsDal.Create(s);
                });
            }
        }

        protected override void DeleteChildrens(ShipmentWorkflowEntity entity)
        {
            // Deletes only the settings in the loaded StatusSettings list, one by one; stored
            // settings that are not in the list remain.
            entity.StatusSettings?.ForEach(s => m_ShipmentWorkflowStatusSettingsDal.Delete(s));
        }

        protected override void ReadChildrens(ShipmentWorkflowEntity entity)
        {
            var statusSettings = m_ShipmentWorkflowStatusSettingsDal.ReadAll(entity.EvlaTecId.ToString(), nameof(ShipmentWorkflowStatusSettingsEntity.EvlaTecShipmentWorkflowEntityId));

            // When ReadAll returns null, the existing StatusSettings value is kept.
            if (statusSettings != null)
            {
                entity.StatusSettings = statusSettings.ToList();
            }
        }

        protected override void UpdateChildrens(ShipmentWorkflowEntity entity)
        {
            entity.StatusSettings?.ForEach(s => m_ShipmentWorkflowStatusSettingsDal.Update(s));
        }
    }
}
