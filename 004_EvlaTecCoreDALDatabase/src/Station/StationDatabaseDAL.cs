/*
 * Persists tour stops and the rows that hang off each stop: one location coordinate, plus lists of
 * shipment overviews, appointments and transport sections. The overridden Create, Read and Delete
 * child hooks hand each child type to its own DAL and link every child to its stop through
 * EvlaTecStationId. ReadAll groups one web API's stops of a tour type into one container per tour.
 * DeleteAll removes the stops first and then the shipment contents of the same tour type. Child
 * updates are not supported and throw.
 */
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.DAL.Database.Chat;
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.DAL.Database.Events;
using EvlaTec.Core.DAL.Database.Geolocation;
using EvlaTec.Core.DAL.Database.Shipment;
using EvlaTec.Core.Models.Entities;
using EvlaTec.Core.Models.Entities.Core;
using EvlaTec.Core.Models.Entities.Events;
using EvlaTec.Core.Models.Entities.Geolocation;
using EvlaTec.Core.Models.Entities.Shipment;
using EvlaTec.Core.Models.Entities.Station;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvlaTec.Core.DAL.Database.Station
{
    public class StationDatabaseDAL : WebApiBoundedRelationalDatabaseDAL<StationEntity>
    {
        /// <summary>
        /// One child DAL per child type, created once in the constructor and reused for every stop;
        /// the shipment-content DAL is used only by DeleteAll.
        /// </summary>
        private DatabaseDAL<TransportSectionEntity> _transportSectionDatabaseDAL;
        private DatabaseDAL<AppointmentEntity> _appoitnmentsDatabaseDAL;
        private DatabaseDAL<LocationCoordinatesEntity> _locationCoordinateDatabaseDAL;
        private ShipmentContentDatabaseDAL _shipmentContentDatabaseDAL;
        private ShipmentOverviewDatabaseDAL _shipmentOverviewDatabaseDAL;

        public StationDatabaseDAL()
        {
            _transportSectionDatabaseDAL = new DatabaseDAL<TransportSectionEntity>();
            _appoitnmentsDatabaseDAL = new DatabaseDAL<AppointmentEntity>();
            _locationCoordinateDatabaseDAL = new DatabaseDAL<LocationCoordinatesEntity>();
            _shipmentOverviewDatabaseDAL = new ShipmentOverviewDatabaseDAL();
            _shipmentContentDatabaseDAL = new ShipmentContentDatabaseDAL();
        }

        /// <summary>
        /// Loads every stop of the web API whose TourType column equals the enum's integer value,
        /// then groups the stops by TourNo into one container per tour. Example: stops with TourNo
        /// 5, 7, 5 give two containers, in order of first appearance: TourNo 5 holding two stops
        /// and TourNo 7 holding one. A null result from the base read yields an empty list, never
        /// null.
        /// </summary>
        public IReadOnlyList<StationsContainerEntity> ReadAll(int webApiEntityId, TourType tourType)
        {
            List<StationsContainerEntity> result = new List<StationsContainerEntity>();                      

            // The enum is cast to int and then to string because ReadAllByWebApi takes the filter
            // value as a string.
            var allStations = ReadAllByWebApi(webApiEntityId, nameof(StationEntity.TourType), ((int)tourType).ToString(), true);

            if (allStations != null)
            {
                var correspondingTourStationList = allStations
                 .GroupBy(station => station.TourNo)
                 .Select(group => group.ToList())
                 .ToList(); //all stations that correspond to the same tour

                foreach (var correspondingStationList in correspondingTourStationList)
                {
                    var firstStation = correspondingStationList.FirstOrDefault();

                    if (firstStation != null)
                    {
                        // TourNo and TourId come from the first stop of the group only, so stops
                        // that share a TourNo land in one container even if their TourId values
                        // differ.
                        StationsContainerEntity stationContainer = new StationsContainerEntity
                        {
                            TourNo = firstStation.TourNo,
                            TourId = firstStation.TourId,
                            Stations = correspondingStationList
                        };
                        result.Add(stationContainer);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Stops of one tour number stored under the given tour type, with their child rows.
        /// </summary>
        public IReadOnlyList<StationEntity> ReadByTourNo(int? tourNo, TourType tourType)
        {
            // The two values bind to the ? placeholders in order, and the enum binds as its
            // integer value. A null tourNo binds as NULL, and TourNo = NULL matches no stop.
            return ReadAll("SELECT * FROM StationEntity WHERE TourNo = ? AND TourType = ?", tourNo, (int)tourType);
        }

        /// <summary>
        /// Deletes the stops of one tour type together with their children, then the shipment
        /// contents of the same tour type.
        /// </summary>
        public void DeleteAll(int webApiEntityId, TourType tourType)
        {
            DeleteAllByWebApi(webApiEntityId, nameof(StationEntity.TourType), ((int)tourType).ToString(), true);
            _shipmentContentDatabaseDAL.DeleteAll(webApiEntityId, tourType);
        }

        /// <summary>
        /// Inserts each child of a stop. Every child is stamped with the stop's EvlaTecId before
        /// its own Create, so the stop must already have its id. A null coordinate or a null list
        /// is skipped.
        /// </summary>
        protected override void CreateChildrens(StationEntity parent)
        {
            if (parent.Coordinate != null)
            {
                _locationCoordinateDatabaseDAL.Create(parent.Coordinate);
                // The coordinate id is read back only after Create, so the stop points at whatever
                // id the coordinate holds once stored. This method does not write the stop again,
                // so the new CoordinateId exists only in memory here.
                parent.CoordinateId = parent.Coordinate.EvlaTecId;
            }

            if(parent.Shipments != null)
            {
                parent.Shipments.ForEach(shipment =>
                {
                    shipment.EvlaTecStationId = parent.EvlaTecId;
                    _shipmentOverviewDatabaseDAL.Create(shipment);
                });
            }

            if (parent.Appointments != null)
            {
                parent.Appointments.ForEach(appointment =>
                {
                    appointment.EvlaTecStationId = parent.EvlaTecId;
                    _appoitnmentsDatabaseDAL.Create(appointment);
                });
            }

            if (parent.TransportSectionIds != null)
            {
                parent.TransportSectionIds.ForEach(transportSection =>
                {
                    transportSection.EvlaTecStationId = parent.EvlaTecId;
                    _transportSectionDatabaseDAL.Create(transportSection);
                });
            }
        }

        /// <summary>
        /// The coordinate is deleted by its EvlaTecId when CoordinateId is non-zero. The other
        /// children are deleted by stop id through the base helper, but only when the matching list
        /// on the passed stop is non-null. A stop passed without its children loaded therefore
        /// keeps its child rows.
        /// </summary>
        protected override void DeleteChildrens(StationEntity parent)
        {
            if (parent.CoordinateId != default(int))
            {
                _locationCoordinateDatabaseDAL.Delete(parent.CoordinateId.ToString(), nameof(BaseEntity.EvlaTecId));
            }

            if(parent.Shipments != null)
            {
                DeleteChildrens(_shipmentOverviewDatabaseDAL, parent.EvlaTecId, nameof(ShipmentOverviewEntity.EvlaTecStationId));
            }

            if (parent.Appointments != null)
            {
                DeleteChildrens(_appoitnmentsDatabaseDAL, parent.EvlaTecId, nameof(AppointmentEntity.EvlaTecStationId));
            }

            if (parent.TransportSectionIds != null)
            {
                DeleteChildrens(_transportSectionDatabaseDAL, parent.EvlaTecId, nameof(TransportSectionEntity.EvlaTecStationId));
            }
        }

        /// <summary>
        /// The coordinate is loaded only when CoordinateId is non-zero, so a stop with no linked
        /// coordinate keeps whatever Coordinate it already had. The three lists are always
        /// reassigned from rows whose EvlaTecStationId equals the stop's id.
        /// </summary>
        protected override void ReadChildrens(StationEntity parent)
        {
            if (parent.CoordinateId != default(int))
            {
                parent.Coordinate = _locationCoordinateDatabaseDAL.Read(parent.CoordinateId);
            }

            parent.Shipments = GetChildrens(_shipmentOverviewDatabaseDAL, parent.EvlaTecId, nameof(ShipmentOverviewEntity.EvlaTecStationId));
            parent.Appointments = GetChildrens(_appoitnmentsDatabaseDAL, parent.EvlaTecId, nameof(AppointmentEntity.EvlaTecStationId));
            parent.TransportSectionIds = GetChildrens(_transportSectionDatabaseDAL, parent.EvlaTecId, nameof(TransportSectionEntity.EvlaTecStationId));
        }

        protected override void UpdateChildrens(StationEntity entity)
        {
            // Any update that reaches child handling for a stop throws NotSupportedException, so
            // this class never modifies child rows in place.
            throw new NotSupportedException();
        }
    }
}
