/*
 * Holds a named XAML template, stored in "AppSpedConfig". Its Type tells a status template from a
 * partial one, and WebApiSettingsEntityId links it to its settings record. New partial templates
 * come from the static factory, which fills all four fields in one step.
 */
using System;
using EvlaTec.Core.Models.Attributes;
using EvlaTec.Core.Models.Entities.Core;
using Newtonsoft.Json;
using SQLite;

namespace EvlaTec.Core.Models.Entities.WebApi
{
    [DatabaseMapping("AppSpedConfig")]
    public class NamedTemplateEntity : BaseEntity
    {
        /// <summary>
        /// UiContainer is an alias for Partial. Both equal 2, so a stored 2 cannot be told apart as
        /// one name or the other.
        /// </summary>
        public enum NamedTemplateType
        {
            Status = 1,
            Partial = 2,
            UiContainer = Partial
        }

        public string Name { get; set; }
        public string Xaml { get; set; }
        public NamedTemplateType Type { get; set; }
        public int WebApiSettingsEntityId { get; set; }

        /// <summary>
        /// Builds a template with Type set to Partial. The appSpedId argument becomes
        /// WebApiSettingsEntityId.
        /// </summary>
        public static NamedTemplateEntity GetPatialTemplateEntity(int appSpedId, string name, string xaml)
        {
            return GetTemplateEntity(appSpedId, name, xaml, NamedTemplateType.Partial);
        }

        /// <summary>
        /// Shared builder for the public factory. It sets Name, Xaml, Type and the settings link in
        /// one object initializer.
        /// </summary>
        private static NamedTemplateEntity GetTemplateEntity(int appSpedId, string name, string xaml, NamedTemplateType type)
        {
            return new NamedTemplateEntity()
            {
                WebApiSettingsEntityId = appSpedId,
                Name = name,
                Xaml = xaml,
                Type = type
            };
        }
    }
}
