/*
 * Persists shipment statuses with their documents. An optional signature document is referenced
 * from the status through SignatureStatusDocumentEntityId, and photo documents point back to the
 * status through EvlaTecShipmentStatusEntityId. Both kinds are stored as
 * ShipmentStatusDocumentEntity and share one helper DAL. The overrides create, read, update and
 * delete them alongside the status.
 */
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.DAL.Database.Core.Provider;
using EvlaTec.Core.Models.Entities.Core;
using EvlaTec.Core.Models.Entities.Shipment;

namespace EvlaTec.Core.DAL.Database.Shipment
{
    public class ShipmentStatusDatabaseDAL : WebApiBoundedRelationalDatabaseDAL<ShipmentStatusEntity>
    {
        readonly DatabaseDAL<ShipmentStatusDocumentEntity> m_ShipmentStatusDocumentDal;

        public ShipmentStatusDatabaseDAL()
        {
            m_ShipmentStatusDocumentDal = new DatabaseDAL<ShipmentStatusDocumentEntity>();
        }

        /// <summary>
        /// The signature is created and its EvlaTecId is copied onto the status. Photos receive the
        /// status's EvlaTecId first, so that id must already be set here.
        /// </summary>
        protected override void CreateChildrens(ShipmentStatusEntity entity)
        {
            if (entity.SignatureStatusDocumentEntity != null)
            {
                m_ShipmentStatusDocumentDal.Create(entity.SignatureStatusDocumentEntity);
                entity.SignatureStatusDocumentEntityId = entity.SignatureStatusDocumentEntity.EvlaTecId;
            }

            if (entity.PhotoDocuments != null)
            {
                entity.PhotoDocuments.ForEach(s =>
                {
                    s.EvlaTecShipmentStatusEntityId = entity.EvlaTecId;
                    m_ShipmentStatusDocumentDal.Create(s);
                });
            }
        }

        /// <summary>
        /// Photos are removed by back-reference whether or not PhotoDocuments is loaded; the
        /// signature is then removed by its own id when that id is not 0.
        /// </summary>
        protected override void DeleteChildrens(ShipmentStatusEntity entity)
        {
            DeleteChildrens(m_ShipmentStatusDocumentDal, entity.EvlaTecId, nameof(ShipmentStatusDocumentEntity.EvlaTecShipmentStatusEntityId));

            if (entity.SignatureStatusDocumentEntityId != 0)
            {
                m_ShipmentStatusDocumentDal.Delete(entity.SignatureStatusDocumentEntityId.ToString(), nameof(ShipmentStatusDocumentEntity.EvlaTecId));
            }
        }

        /// <summary>
        /// PhotoDocuments is always replaced with the rows linked back to this status; the
        /// signature loads only for a non-zero id.
        /// </summary>
        protected override void ReadChildrens(ShipmentStatusEntity entity)
        {
            entity.PhotoDocuments = GetChildrens(m_ShipmentStatusDocumentDal, entity.EvlaTecId, nameof(ShipmentStatusDocumentEntity.EvlaTecShipmentStatusEntityId));

            if (entity.SignatureStatusDocumentEntityId != 0)
            {
                entity.SignatureStatusDocumentEntity = m_ShipmentStatusDocumentDal.Read(entity.SignatureStatusDocumentEntityId);
            }
        }

        protected override void UpdateChildrens(ShipmentStatusEntity entity)
        {
            entity.PhotoDocuments?.ForEach(s => m_ShipmentStatusDocumentDal.Update(s));

            if (entity.SignatureStatusDocumentEntity != null)
            {
                m_ShipmentStatusDocumentDal.Update(entity.SignatureStatusDocumentEntity);
            }
        }
    }
}
