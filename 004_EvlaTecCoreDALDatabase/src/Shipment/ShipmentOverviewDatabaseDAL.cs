/*
 * Reads and writes shipment overview rows scoped to a web API entity and a tour type, and groups
 * them by tour number on read. It owns a ShipmentContentDatabaseDAL so that clearing a tour type
 * also clears the matching shipment contents. Bulk creation stamps the web API entity id on every
 * overview and inserts them all in one call.
 */
using System.Collections.Generic;
using System.Linq;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.Models.Entities.Core;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.Core.DAL.Database.Core.Provider;
using EvlaTec.Core.Models.Entities;
using EvlaTec.Core.Common;

namespace EvlaTec.Core.DAL.Database.Shipment
{
    public class ShipmentOverviewDatabaseDAL : WebApiBoundedDatabaseDAL<ShipmentOverviewEntity>
    {
        private ShipmentContentDatabaseDAL ShipmentContentDatabaseDAL { get; }
        public ShipmentOverviewDatabaseDAL()
        {
            ShipmentContentDatabaseDAL = new ShipmentContentDatabaseDAL();
        }

        public IReadOnlyList<IReadOnlyList<ShipmentOverviewEntity>> ReadAll(int webApiEntityId, TourType tourType)
        {
            IReadOnlyList<IReadOnlyList<ShipmentOverviewEntity>> overviewGroup = null;
            var overview = ReadAllByWebApi(webApiEntityId, nameof(ShipmentOverviewEntity.TourType), ((int)tourType).ToString());

            if (overview != null)
            {
                // GroupBy keeps groups in order of first appearance: TourNo values 5, 7, 5 give
                // [[5, 5], [7]]. A null from ReadAllByWebApi passes through as null.
                overviewGroup = overview.GroupBy(overview => overview.TourNo).Select(group => group.ToList()).ToList();
            }

            return overviewGroup;
        }

        /// <summary>
        /// Overviews of one tour number stored under the given tour type.
        /// </summary>
        public IReadOnlyList<ShipmentOverviewEntity> ReadByTourNo(int tourNo, TourType tourType)
        {
            // Unlike ReadAll, this is not limited to one web API entity.
            return ReadAll("SELECT * FROM ShipmentOverviewEntity WHERE TourNo = ? AND TourType = ?", tourNo, (int)tourType);
        }

        /// <summary>
        /// The order id (OrderInternalNo) of a stored overview; 0 when the overview or its order id
        /// is missing.
        /// </summary>
        public int ReadOrderIdByOverviewId(int overviewId)
        {
            return Read(overviewId)?.OrderInternalNo ?? 0;
        }

        public void DeleteAll(int webApiEntityId, TourType tourType)
        {
            // Overviews and their contents are removed for the given tour type.
            DeleteAllByWebApi(webApiEntityId, nameof(ShipmentOverviewEntity.TourType), ((int)tourType).ToString());

            ShipmentContentDatabaseDAL.DeleteAll(webApiEntityId, tourType);
        }

        public void Create(IReadOnlyList<ShipmentOverviewEntity> entities, int tourNo, int webApiEntityId)
        {
            // Overwrites any AppSpedWebApiEntityId the overviews already had, so every inserted
            // row belongs to the given web API entity.
            entities.ForEach(s => s.AppSpedWebApiEntityId = webApiEntityId);
            
            // All entities go through a single InsertAll call, with no per-entity child handling.
            QueryExecutor.Execute(o
                => o.InsertAll(entities, true), nameof(Create));
        }
    }
}
