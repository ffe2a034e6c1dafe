/*
 * Holds an external-table XAML template for a status and workflow pair, stored in "AppSpedConfig".
 * EvlaTecWebApiSettingsEntityId ties it to its settings record, which lists these in
 * ExternalTableTemplates.
 */
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using Newtonsoft.Json;
using SQLite;

using EvlaTec.Core.Common.Enumes;


namespace EvlaTec.Core.Models.Entities.WebApi
{
    [DatabaseMapping("AppSpedConfig")]
    public class ExternalTableTemplateEntity : BaseEntity
    {
        /// <summary>
        /// The initializer runs before either constructor body, so both constructors start with
        /// TriggerType at EXTERNAL.
        /// </summary>
        public ExternalTablesTemplateTriggerType TriggerType { get; set; } = ExternalTablesTemplateTriggerType.EXTERNAL;
        public ExternalTableTemplateEntity()
        {
        }

        /// <summary>
        /// Leaves EvlaTecWebApiSettingsEntityId at 0, so the caller must link it to its settings.
        /// </summary>
        public ExternalTableTemplateEntity(string xaml, int statusId, int workflowId)
        {
            // Only the three values given are set here. TriggerType keeps its default.
            XAML = xaml;
            StatusId = statusId;
            WorkflowId = workflowId;

        }

        public string XAML { get; set; }

        public int StatusId { get; set; }
        public int WorkflowId { get; set; }

        public int EvlaTecWebApiSettingsEntityId { get; set; }
    }
}
