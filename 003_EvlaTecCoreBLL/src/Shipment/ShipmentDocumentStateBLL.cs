/*
 * Records a state entry for each photo document of a shipment status, linking the document id,
 * order number and workflow status. Entries are stored through a database DAL bound to the current
 * web API. They can be read by document id, read all for the current web API, or wiped at once;
 * ShipmentBLL wipes them when the cached tour changes. Failures are logged and reported as null.
 */
using EvlaTec.Core.BLL.Core;
using EvlaTec.Core.BLL.Core.Extensions;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Common.Extensions;
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.DAL.Database.Interfaces;
using EvlaTec.Core.Models.Entities.Shipment;
using AppSpedCore.Interfaces.Entities.Shipment;
using System;
using System.Collections.Generic;

namespace EvlaTec.Core.BLL.Shipment
{
	public class ShipmentDocumentStateBLL : StandardContentBLL<ShipmentDocumentStateEntity>
	{
		public ShipmentDocumentStateBLL() : base(new WebApiBoundedDatabaseDAL<ShipmentDocumentStateEntity>(), null)
		{
			WebApiBLL = Xamarin.Forms.DependencyService.Get<WebApiBLL>();
		}

		private WebApiBLL WebApiBLL { get; }

		/// <summary>
		/// Casts the DAL handed to the base constructor; the as-cast gives null if DatabaseDAL is
		/// of another type.
		/// </summary>
		private IWebApiBoundedDatabaseDAL<ShipmentDocumentStateEntity> ShipmentDocumentStateDAL
		{
			get
			{
				return DatabaseDAL as WebApiBoundedDatabaseDAL<ShipmentDocumentStateEntity>;
			}
		}

		/// <summary>
		/// BindToWebApi runs before the base Create stores the entity. On any exception the method
		/// returns null instead of a half-built entity.
		/// </summary>
		public IShipmentDocumentStateEntity Create(int documentId, int orderInternalNo, ShipmentWorkflowStatusType statusType)
		{
			ShipmentDocumentStateEntity entity = null;

			try
			{
				entity = new ShipmentDocumentStateEntity();
				entity.DocumentId = documentId;
				entity.StatusType = statusType;
				entity.OrderInternalNo = orderInternalNo;
				entity.BindToWebApi();

				Create(entity);
			}
			catch (Exception ex)
			{
				EventLogger.Error(ex, nameof(ShipmentDocumentStateBLL));
				entity = null;
			}

			return entity;
		}

		/// <summary>
		/// A null PhotoDocuments does nothing. Each document's DMSDocTypeId becomes the DocumentId,
		/// and a failed create is logged inside Create while the loop goes on.
		/// </summary>
		public void CreateMultiple(ShipmentStatusEntity status)
		{
			if (status.PhotoDocuments != null)
			{
				foreach (var document in status.PhotoDocuments)
				{
					Create(document.DMSDocTypeId, status.OrderInternalNo, status.StatusType);
				}
			}
		}

		public IShipmentDocumentStateEntity GetDocumentState(int documentStateId)
		{
			IShipmentDocumentStateEntity documentState = null;

			try
			{
				// The parameter is matched as a string against the DocumentId column.
				documentState = ShipmentDocumentStateDAL.Read(documentStateId.ToString(), "DocumentId");
			}
			catch (Exception ex)
			{
				EventLogger.Error(ex, nameof(ShipmentDocumentStateBLL));
			}

			return documentState;
		}

		public IReadOnlyCollection<IShipmentDocumentStateEntity> GetAllDocumentStates()
		{
			IReadOnlyCollection<IShipmentDocumentStateEntity> states = null;

			try
			{
				// Needs CurrentWebApi to be set, and returns null if the read throws.
				states = ShipmentDocumentStateDAL.ReadAllByWebApi(WebApiBLL.CurrentWebApi.EvlaTecId);
			}
			catch (Exception ex)
			{
				EventLogger.Error(ex, nameof(ShipmentDocumentStateBLL));
			}

			return states;
		}

		public void DeleteAll()
		{
			try
			{
				// Takes no web API filter.
				ShipmentDocumentStateDAL.DeleteAll();
			}
			catch (Exception ex)
			{
				EventLogger.Error(ex, nameof(ShipmentDocumentStateBLL));
			}
		}
	}
}
