/*
 * Marks entities as belonging to a web API configuration by setting their AppSpedWebApiEntityId.
 * When no id is given, the id of the currently selected web API is used.
 */
using System.Collections.Generic;
using EvlaTec.Core.Common;
using AppSpedCore.Interfaces.Entities;
using Xamarin.Forms;

namespace EvlaTec.Core.BLL.Core.Extensions
{
    public static class WebApiBindingExtensions
    {
        public static void BindToWebApi(this IWebApiBoundedBaseEntity entity, int? webApiEntityId = null)
        {
            if (!webApiEntityId.HasValue)
            {
                var webApiBll = DependencyService.Get<WebApiBLL>();
                webApiEntityId = webApiBll.CurrentWebApi.EvlaTecId;
            }

            entity.AppSpedWebApiEntityId = webApiEntityId.Value;
        }

        /// <summary>
        /// The same optional id is passed to each entity, so a null id makes each entity look up
        /// the current web API on its own.
        /// </summary>
        public static void BindToWebApi(this IEnumerable<IWebApiBoundedBaseEntity> entities, int? webApiEntityId = null)
        {
            entities.ForEach(s => s.BindToWebApi(webApiEntityId));
        }
    }
}
