using EvlaTec.Core.Models.Entities.WebApi;
using System;

namespace EvlaTec.Interfaces.Helpers
{
    /// <summary>
    /// Unlike the other managers, it is not an IServiceAccessorInjectionTarget, so its dependencies
    /// arrive through Initialize.
    /// </summary>
    public interface ITemplateManager
    {
        void Initialize(WebApiEntity webApiBLL, INavigationManager navigationManager);

        void SetPageTemplates();

        /// <summary>
        /// Pode lancar HresultResult
        /// </summary>
        /// <param name="statusId">Id do status da encomenda</param>
        void SetExternalTablesTemplate(int statusId, int workflowId);

        void ClearTemplates();

        /// <summary>
        /// Verifica se o template existe passando como parâmetro o tipo de página que será utilizado
        /// </summary>
        /// <param name="type">Tipo da página que será utilizado</param>
        /// <returns>Se existir template</returns>
        bool IsTemplateAvailable(Type type);

        /// <summary>
        /// Takes the same statusId and workflowId pair as SetExternalTablesTemplate.
        /// </summary>
        ExternalTableTemplateEntity GetExternalTablesTemplate(int statusId, int workflowId);

        /// <param name="name">Nome do parcial (Name)</param>
        /// <param name="xaml">Template</param>
        bool TryGetPartialTemplateXaml(string name, out string xaml);

        event EventHandler NamedTemplatesOnChange;
    }
}
