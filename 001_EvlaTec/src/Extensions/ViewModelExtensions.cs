/*
 * Converts web API entities to view models and back, singly or as lists. The list versions build
 * one result per input item in input order.
 */
using System.Collections.Generic;
using EvlaTec.Core.Models.Entities.WebApi;
using EvlaTec.ViewModels.Controls;

namespace EvlaTec.Extensions
{
    public static class ViewModelExtensions
    {
        public static WebApiViewModel ConvertToViewModel(this WebApiEntity api)
        {
            return new WebApiViewModel(api);
        }

        public static WebApiEntity ConvertToEntity(this WebApiViewModel apiViewModel)
        {
            // Only these five properties are copied onto the new entity; anything else the view
            // model holds does not reach it.
            return new WebApiEntity()
            {
                EvlaTecId = apiViewModel.EvlaTecId,
                URL = apiViewModel.URL,
                ConfigurationType = apiViewModel.ConfigurationType,
                AppSpedWebApiSettingsEntity = apiViewModel.AppSpedWebApiSettingsEntity,
                EvlaTecWebApiTokenEntity = apiViewModel.EvlaTecWebApiTokenEntity
            };
        }

        public static List<WebApiViewModel> ConvertToViewModels(this List<WebApiEntity> apis)
        {
            var viewModels = new List<WebApiViewModel>();
            // A null list throws here when enumerated, and an empty list gives an empty result.
            // Each call returns a new list.
            foreach(var api in apis)
            {
                viewModels.Add(new WebApiViewModel(api));
            }
            return viewModels;
        }
        public static List<WebApiEntity> ConvertToEntities(this List<WebApiViewModel> apiViewModels)
        {
            var viewModels = new List<WebApiEntity>();
            foreach (var apiViewModel in apiViewModels)
            {
                viewModels.Add(apiViewModel.ConvertToEntity());
            }
            return viewModels;
        }
    }
}
