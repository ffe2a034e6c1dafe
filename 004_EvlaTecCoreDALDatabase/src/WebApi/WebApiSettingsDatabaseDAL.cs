/*
 * Persists web API settings together with two child template lists. Each template links back to
 * its settings row through its own foreign-key column. Create stamps the settings id onto each
 * template, read and delete find templates by that column, and update passes the templates through
 * unchanged.
 */
using EvlaTec.Core.DAL.Database.Core;
using EvlaTec.Core.Models.Entities.WebApi;

namespace EvlaTec.Core.DAL.Database.WebApi
{
    public class WebApiSettingsDatabaseDAL : RelationalDatabaseDAL<WebApiSettingsEntity>
    {
        /// <summary>
        /// Child DALs for the two template lists. Each list has a differently named foreign-key
        /// column pointing back to the settings row.
        /// </summary>
        private DatabaseDAL<ExternalTableTemplateEntity> _externalTableTemplateDatabaseDAL;
        private DatabaseDAL<NamedTemplateEntity> _namedTemplateDatabaseDAL;

        public WebApiSettingsDatabaseDAL() : base()
        {
            _externalTableTemplateDatabaseDAL = new DatabaseDAL<ExternalTableTemplateEntity>();
            _namedTemplateDatabaseDAL = new DatabaseDAL<NamedTemplateEntity>();
        }

        /// <summary>
        /// Stamps the settings id on each template before inserting it. External table templates
        /// use EvlaTecWebApiSettingsEntityId, while named templates use WebApiSettingsEntityId.
        /// </summary>
        protected override void CreateChildrens(WebApiSettingsEntity entity)
        {
            if(entity.ExternalTableTemplates != null)
            {
                entity.ExternalTableTemplates.ForEach(s =>
                {
                    s.EvlaTecWebApiSettingsEntityId = entity.EvlaTecId;
                    _externalTableTemplateDatabaseDAL.Create(s);
                });
            }

            if (entity.NamedTemplates != null)
            {
                foreach (NamedTemplateEntity namedTemplate in
                    entity.NamedTemplates)
                {
                    namedTemplate.WebApiSettingsEntityId = entity.EvlaTecId;
                    _namedTemplateDatabaseDAL.Create(namedTemplate);
                }
            }
        }

        /// <summary>
        /// Unlike the create and update hooks, this ignores the in-memory lists and removes all
        /// templates by foreign key, so rows are deleted even when the lists were never loaded.
        /// </summary>
        protected override void DeleteChildrens(WebApiSettingsEntity entity)
        {
            DeleteChildrens(_externalTableTemplateDatabaseDAL, entity.EvlaTecId, nameof(ExternalTableTemplateEntity.EvlaTecWebApiSettingsEntityId));
            DeleteChildrens(_namedTemplateDatabaseDAL, entity.EvlaTecId, nameof(NamedTemplateEntity.WebApiSettingsEntityId));
        }

        /// <summary>
        /// Both lists are always reassigned from the stored rows whose foreign key matches the
        /// settings id.
        /// </summary>
        protected override void ReadChildrens(WebApiSettingsEntity entity)
        {
            entity.ExternalTableTemplates = GetChildrens(_externalTableTemplateDatabaseDAL, entity.EvlaTecId, nameof(ExternalTableTemplateEntity.EvlaTecWebApiSettingsEntityId));
            entity.NamedTemplates = GetChildrens(_namedTemplateDatabaseDAL, entity.EvlaTecId, nameof(NamedTemplateEntity.WebApiSettingsEntityId));
        }

        /// <summary>
        /// Each template goes to Update as it stands. No foreign key is copied, and there is no id
        /// check to create new items as in the web API entity's update hook.
        /// </summary>
        protected override void UpdateChildrens(WebApiSettingsEntity entity)
        {
            if (entity.ExternalTableTemplates != null)
            {
                entity.ExternalTableTemplates.ForEach(s =>
                {
                    _externalTableTemplateDatabaseDAL.Update(s);
                });
            }

            if (entity.NamedTemplates != null)
            {
                entity.NamedTemplates.ForEach(s =>
                {
                    _namedTemplateDatabaseDAL.Update(s);
                });
            }
        }
    }
}
