/*
 * Adds edit-tracking flags to a web API entity; the second constructor takes over the id, URL,
 * configuration type, settings and token of an existing entity.
 */
using EvlaTec.Core.Models.Entities.WebApi;

namespace EvlaTec.ViewModels.Controls
{
    public class WebApiViewModel : WebApiEntity
    {
        public WebApiViewModel(){}

        public WebApiViewModel(WebApiEntity api)
        {
            EvlaTecId = api.EvlaTecId;
            URL = api.URL;
            ConfigurationType = api.ConfigurationType;
            AppSpedWebApiSettingsEntity = api.AppSpedWebApiSettingsEntity;
            EvlaTecWebApiTokenEntity = api.EvlaTecWebApiTokenEntity;
        }

        public virtual bool IsEdited { get; set; }

        public virtual bool IsNew { get; set; }
    }
}
