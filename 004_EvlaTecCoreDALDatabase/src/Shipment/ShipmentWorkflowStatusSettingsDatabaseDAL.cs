/*
 * Persists workflow status settings together with four kinds of dependent rows. Status texts,
 * photo settings and dispo info rows point back to the parent through
 * EvlaTecShipmentWorkflowStatusSettingsEntityId, while the single text-settings row is pointed to
 * by the parent through ShipmentWorkflowTextSettingsId. Each dependent kind has its own DAL
 * created in the constructor. The create, delete, read and update hooks handle the kinds in the
 * same order: status texts, photos, dispo info, then text settings.
 */
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.Models.Entities.Shipment;
using System.Collections.Generic;

namespace EvlaTec.Core.DAL.Database.Shipment
{
    public class ShipmentWorkflowStatusSettingsDatabaseDAL : RelationalDatabaseDAL<ShipmentWorkflowStatusSettingsEntity>
    {
        /// <summary>
        /// Status texts use the relational status DAL rather than a plain DatabaseDAL, so their own
        /// nested statuses are handled by that class's hooks.
        /// </summary>
        private ShipmentWorkflowStatusDatabaseDAL m_ShipmentWorkflowStatusDal;
        private DatabaseDAL<ShipmentWorkflowPhotoSettingsEntity> m_ShipmentWorkflowPhotoSettingsDal;
        private DatabaseDAL<ShipmentWorkflowTextSettingsEntity> m_ShipmentWorkflowTextSettingsDal;
        private DatabaseDAL<ShipmentWorkflowDispoInfoEntity> m_ShipmentWorkflowDispoEntityDal;

        public ShipmentWorkflowStatusSettingsDatabaseDAL()
        {
            m_ShipmentWorkflowStatusDal = new ShipmentWorkflowStatusDatabaseDAL();
            m_ShipmentWorkflowPhotoSettingsDal = new DatabaseDAL<ShipmentWorkflowPhotoSettingsEntity>();
            m_ShipmentWorkflowTextSettingsDal = new DatabaseDAL<ShipmentWorkflowTextSettingsEntity>();
            m_ShipmentWorkflowDispoEntityDal = new DatabaseDAL<ShipmentWorkflowDispoInfoEntity>();
        }

        /// <summary>
        /// The three lists get this entity's id as a foreign key, so EvlaTecId must already be
        /// assigned when this runs.
        /// </summary>
        protected override void CreateChildrens(ShipmentWorkflowStatusSettingsEntity entity)
        {
            if (entity.ShipmentStatusTexts != null)
            {
                entity.ShipmentStatusTexts.ForEach(s =>
                {
                    // Every child gets the parent's id before insertion; a list left null is
                    // skipped.
                    s.EvlaTecShipmentWorkflowStatusSettingsEntityId = entity.EvlaTecId;
                    m_ShipmentWorkflowStatusDal.Create(s);
                });
            }

            if (entity.PhotoSettings != null)
            {
                entity.PhotoSettings.ForEach(s =>
                {
                    s.EvlaTecShipmentWorkflowStatusSettingsEntityId = entity.EvlaTecId;
                    m_ShipmentWorkflowPhotoSettingsDal.Create(s);
                });
            }

            if (entity.DispoInfoSettings != null)
            {
                entity.DispoInfoSettings.ForEach(s =>
                {
                    s.EvlaTecShipmentWorkflowStatusSettingsEntityId = entity.EvlaTecId;
                    m_ShipmentWorkflowDispoEntityDal.Create(s);
                });
            }

            if (entity.TextSettings != null)
            {
                // Here the key runs the other way: the text settings row is created first, and its
                // new EvlaTecId is then copied into the parent, relying on Create to fill that id.
                m_ShipmentWorkflowTextSettingsDal.Create(entity.TextSettings);
                entity.ShipmentWorkflowTextSettingsId = entity.TextSettings.EvlaTecId;
            }
        }

        protected override void DeleteChildrens(ShipmentWorkflowStatusSettingsEntity entity)
        {
            entity.ShipmentStatusTexts?.ForEach(s =>
            {
                m_ShipmentWorkflowStatusDal.Delete(s);
            });

            entity.PhotoSettings?.ForEach(s =>
            {
                m_ShipmentWorkflowPhotoSettingsDal.Delete(s);
            });

            entity.DispoInfoSettings?.ForEach(s =>
            {
                m_ShipmentWorkflowDispoEntityDal.Delete(s);
            });

            // The guard checks the stored key, not the TextSettings object; 0 means no text
            // settings were linked.
            if (entity.ShipmentWorkflowTextSettingsId != default(int))
            {
                m_ShipmentWorkflowTextSettingsDal.Delete(entity.TextSettings);
            }
        }

        protected override void ReadChildrens(ShipmentWorkflowStatusSettingsEntity entity)
        {
            // Statuses and photo settings are fetched with explicit SQL that names the table and
            // the link column, with the parent id bound to the placeholder.
            var statuses = m_ShipmentWorkflowStatusDal.ReadAll(
                "SELECT * FROM ShipmentWorkflowStatusEntity WHERE EvlaTecShipmentWorkflowStatusSettingsEntityId = ?",
                entity.EvlaTecId);
            // The cast holds because sqlite-net's Query returns a List<T>; any other IReadOnlyList
            // implementation would raise InvalidCastException.
            entity.ShipmentStatusTexts = (List<ShipmentWorkflowStatusEntity>)statuses;

            var photoSettings = m_ShipmentWorkflowPhotoSettingsDal.ReadAll(
                "SELECT * FROM ShipmentWorkflowPhotoSettingsEntity WHERE EvlaTecShipmentWorkflowStatusSettingsEntityId = ?",
                entity.EvlaTecId);
            entity.PhotoSettings = (List<ShipmentWorkflowPhotoSettingsEntity>)photoSettings;

            entity.DispoInfoSettings = GetChildrens<ShipmentWorkflowDispoInfoEntity>(m_ShipmentWorkflowDispoEntityDal, entity.EvlaTecId, nameof(ShipmentWorkflowDispoInfoEntity.EvlaTecShipmentWorkflowStatusSettingsEntityId));

            // Loaded by the parent's stored key; when no row has that id, TextSettings ends up
            // null.
            entity.TextSettings = m_ShipmentWorkflowTextSettingsDal.Read(entity.ShipmentWorkflowTextSettingsId);
        }

        /// <summary>
        /// Only existing rows are rewritten: link columns are not re-stamped, and no new children
        /// are inserted here.
        /// </summary>
        protected override void UpdateChildrens(ShipmentWorkflowStatusSettingsEntity entity)
        {
            entity.ShipmentStatusTexts?.ForEach(s =>
            {
                m_ShipmentWorkflowStatusDal.Update(s);
            });

            entity.PhotoSettings?.ForEach(s =>
            {
                m_ShipmentWorkflowPhotoSettingsDal.Update(s);
            });

            entity.DispoInfoSettings?.ForEach(s =>
            {
                m_ShipmentWorkflowDispoEntityDal.Update(s);
            });

            if (entity.TextSettings != null)
            {
                m_ShipmentWorkflowTextSettingsDal.Update(entity.TextSettings);
            }
        }
    }
}
