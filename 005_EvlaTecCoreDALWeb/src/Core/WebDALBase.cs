using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.DAL.Web.Interfaces;
using EvlaTec.Core.Interfaces.Helpers;
using EvlaTec.Core.Models;
using HtmlAgilityPack;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EvlaTec.Core.DAL.Web.Core
{

    /// <summary>
    /// Reads JSON from GET endpoints through an IWebApiAccessProvider and deserializes it into one
    /// TWebEntity or a read-only list. Each read copies the provider's status into a typed result.
    /// A 401 response or a deserialization failure invokes the OnUnauthorized callback, and a
    /// failed parse is reported as Unauthorized with Success false.
    /// </summary>
    public abstract class WebDALBase<TWebEntity>
    {
        #region Constructors

        public WebDALBase()
        {

        }

        #endregion

        #region Methods

        /// <summary>
        /// Convenience overload that builds a provider for the given entity id on each call.
        /// </summary>
        public async Task<OperationResult<TWebEntity>> ReadAsync(string apiRequest, int webApiId)
        {
            var webApiAccess = new WebApiAccessProvider(webApiId);
            return await ReadAsync(apiRequest, webApiAccess);
        }

        /// <summary>
        /// Fired for 401 responses and for any body that fails to deserialize. Exceptions it throws
        /// are swallowed by __HandleOnUnauthorized.
        /// </summary>
        public Action OnUnauthorized { get; set; }

        /// <summary>
        /// Virtual and taking the provider, so another IWebApiAccessProvider can be supplied
        /// instead of a WebApiAccessProvider.
        /// </summary>
        public virtual async Task<OperationResult<TWebEntity>> ReadAsync(string apiRequest, IWebApiAccessProvider accessProvider)
        {
            var operationResult = new OperationResult<TWebEntity>();
            var result = await accessProvider.ExecuteGetRequestAsync(apiRequest);

            // The status is copied before parsing; a parse failure copies it again, then reported
            // as Unauthorized.
            result.TransferOperationResultTo(operationResult);

            try
            {
                // The callback runs before the result reaches the caller, and the result is still
                // returned afterwards.
                if(result.ResultRaport == OperationResultRaport.Unauthorized)
                {
                    __HandleOnUnauthorized();
                }

                if (result.Success)
                {
                    // A body of "null" deserializes to a null Result while Success stays true.
                    operationResult.Result = JsonConvert.DeserializeObject<TWebEntity>(result.Result);
                }
            }
            catch (Exception ex)
            {
                __HandleParsingExceptions(result, ex);
                result.TransferOperationResultTo(operationResult);
            }

            return operationResult;
        }

        public virtual async Task<OperationResult<IReadOnlyList<TWebEntity>>> ReadCollectionAsync(string apiRequest, int webApiId)
        {
            IWebApiAccessProvider webApiAccess = new WebApiAccessProvider(webApiId);
            return await ReadCollectionAsync(apiRequest, webApiAccess);
        }

        public virtual async Task<OperationResult<IReadOnlyList<TWebEntity>>> ReadCollectionAsync(string apiRequest, IWebApiAccessProvider accessProvider)
        {
            var operationResult = new OperationResult<IReadOnlyList<TWebEntity>>();
            var result = await accessProvider.ExecuteGetRequestAsync(apiRequest);

            result.TransferOperationResultTo(operationResult);

            try
            {
                if (result.ResultRaport == OperationResultRaport.Unauthorized)
                {
                    __HandleOnUnauthorized();
                }

                if (result.Success)
                {
                    // The body must be a JSON array; an object throws and goes through the parsing
                    // handler.
                    operationResult.Result = JsonConvert.DeserializeObject<IReadOnlyList<TWebEntity>>(result.Result);
                }
            }
            catch (Exception ex)
            {
                __HandleParsingExceptions(result, ex);
                result.TransferOperationResultTo(operationResult);
            }

            return operationResult;
        }

        /// <summary>
        /// True only when the parsed markup has both html/head and html/body under the document
        /// root. Errors are logged and give false.
        /// </summary>
        private bool __IsHtml(string result)
        {
            try
            {
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(result);

                if (doc.DocumentNode.SelectSingleNode("html/head") != null && doc.DocumentNode.SelectSingleNode("html/body") != null)
                    return true;

            }
            catch (Exception ex)
            {
                DependencyService.Get<IEventLogger>().Error(ex, nameof(__IsHtml));
            }

            return false;
        }

        /// <summary>
        /// Changes the provider's result in place: it logs, sets Success to false and sets
        /// ResultRaport to Unauthorized, then fires the callback. The caller copies that result
        /// again afterwards.
        /// </summary>
        private void __HandleParsingExceptions(OperationResult<string> result, Exception ex)
        {
            DependencyService.Get<IEventLogger>().Error(ex, nameof(__HandleParsingExceptions));
            result.Success = false;

            // An exact match works because ContentType holds only the media type, without charset
            // parameters.
            if ("text/html".Equals(result.ContentType))
            {
                __IsHtml(result.Result);
            }

            result.ResultRaport = OperationResultRaport.Unauthorized;
            __HandleOnUnauthorized();
        }

        /// <summary>
        /// Protected so that InsertableWebDAL can raise the same callback after a 401 on insert.
        /// </summary>
        protected void __HandleOnUnauthorized()
        {
            try
            {
                OnUnauthorized?.Invoke();
            }
            catch (Exception)
            {
                //Nu am logat deloc pentru fiind că OnUnauthorized e situația
                //unică pentru această situație ce mi se pare eronat sau greșit
            }
        }

        #endregion
    }
}
