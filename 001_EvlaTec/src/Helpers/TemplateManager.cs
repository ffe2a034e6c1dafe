/*
 * Keeps server-supplied XAML for pages, external table views and named partial containers, and
 * applies it to pages held by the navigation manager. Initialize decodes each Base64 template once
 * into caches keyed by page type, by status and workflow id, or by name; SetPageTemplates and
 * SetExternalTablesTemplate then rebuild the matching pages from the cached XAML. ClearTemplates
 * resets the state so a later Initialize loads a new settings set, and NamedTemplatesOnChange
 * tells listeners that partial templates were reloaded.
 */
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using EvlaTec.Core.Models.Entities.WebApi;
using EvlaTec.Interfaces.Helpers;
using EvlaTec.Localizations;
using EvlaTec.ViewModels.Controls;
using EvlaTec.ViewModels.Pages;
using EvlaTec.Views;
using EvlaTec.Views.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Helpers
{
    public class TemplateManager : ITemplateManager
    {
        public event EventHandler NamedTemplatesOnChange;

        /// <summary>
        /// Decoded page XAML by page type; SetTemplate only touches a page whose type has an entry
        /// here.
        /// </summary>
        private Dictionary<Type, string> _cachedTemplates = new Dictionary<Type, string>();
        private INavigationManager _navigationManager;
        private Core.Interfaces.Helpers.IEventLogger _eventLogger;
        private Dictionary<string, string> m_TemplateCache = new Dictionary<string, string>();
        private bool _isInitialized;
        private List<ExternalTableTemplateEntity> _externalTablesTemplates = new List<ExternalTableTemplateEntity>();
        private Dictionary<string, string> m_PartialTemplates = new Dictionary<string, string>();

        public TemplateManager()
        {
            this._eventLogger = DependencyService.Get<Core.Interfaces.Helpers.IEventLogger>();
        }

        /// <summary>
        /// Runs only once until ClearTemplates resets the flag; the flag is set first, so later
        /// calls do nothing even if loading one of the templates throws.
        /// </summary>
        public void Initialize(WebApiEntity webApiEntity, INavigationManager navigationManager)
        {
            if (!this._isInitialized)
            {
                this._isInitialized = true;
                this._navigationManager = navigationManager;
                var apiSettings = webApiEntity.AppSpedWebApiSettingsEntity;

                this.LoadPartialTemplates(apiSettings);
                this.LoadExternalTablesTemplates(apiSettings);
                this.LoadTemplate(apiSettings.ShipmentDetailsTemplate, typeof(DetailsPageView));
                this.LoadTemplate(apiSettings.StatusTemplate, typeof(StatusPageView));
            }
        }

        /// <summary>
        /// Needs Initialize to have run, since the navigation manager and the cached XAML come from
        /// it; a page whose type has no cached template keeps its current content.
        /// </summary>
        public void SetPageTemplates()
        {
            this.SetTemplate<DetailsPageView>(NavigationAction.ShipmentDetailsPage);
            this.SetTemplate<StatusPageView>(NavigationAction.ShipmentStatusPage);
        }

        public void ClearTemplates()
        {
            // The page and external table templates and the flag are reset; Initialize clears and
            // reloads partial templates itself.
            _cachedTemplates.Clear();
            this._externalTablesTemplates.Clear();
            this._isInitialized = false;
        }

        /// <summary>
        /// True once LoadTemplate has stored XAML for the type, until ClearTemplates or a failed
        /// SetTemplate removes it.
        /// </summary>
        public bool IsTemplateAvailable(Type type)
        {
            return _cachedTemplates.ContainsKey(type);
        }

        public ExternalTableTemplateEntity GetExternalTablesTemplate(int statusId, int workflowId)
        {
            return this._externalTablesTemplates.FirstOrDefault(p => p.StatusId == statusId && p.WorkflowId == workflowId);
        }

        public bool TryGetPartialTemplateXaml(string name, out string xaml)
        {
            return this.m_PartialTemplates.TryGetValue(name, out xaml);
        }

        /// <summary>
        /// Does nothing when no template matches the status and workflow pair; otherwise the
        /// required fields of the existing view model are emptied before the page is rebuilt from
        /// the new XAML.
        /// </summary>
        public void SetExternalTablesTemplate(int statusId, int workflowId)
        {
            var externalTableTemplateEntity = this.GetExternalTablesTemplate(statusId, workflowId);
            if (externalTableTemplateEntity != null)
            {
                var externalTablesViewModel = this._navigationManager.GetPageViewModel(NavigationAction.ExternalTables);
                if (externalTablesViewModel != null && externalTablesViewModel is ExternalTablesViewModel)
                {
                    ((ExternalTablesViewModel)externalTablesViewModel).RequiredFields.Clear();
                }

                this.LoadTemplate(externalTableTemplateEntity.XAML, typeof(ExternalTablesPage));
                this.SetTemplate<ExternalTablesPage>(NavigationAction.ExternalTables);
            }
        }

        private void LoadExternalTablesTemplates(WebApiSettingsEntity settingsEntity)
        {
            foreach (var externalTablesTemplate in settingsEntity.ExternalTableTemplates)
            {
                var newEntity = new ExternalTableTemplateEntity(externalTablesTemplate.XAML, externalTablesTemplate.StatusId, externalTablesTemplate.WorkflowId);

                newEntity.XAML = newEntity.XAML;

                this._externalTablesTemplates.Add(newEntity);
            }
        }

        /// <summary>
        /// A null or empty template leaves any earlier entry for the type in place; a template that
        /// fails to decode is stored as an empty string.
        /// </summary>
        private void LoadTemplate(string template, Type type)
        {
            if (!template.IsNullOrEmpty())
            {
                _cachedTemplates[type] = this.GetXamlTemplate(template);
            }
        }

        private void SetTemplate<T>(NavigationAction action) where T : PageViewBase, new()
        {
            if (_cachedTemplates.ContainsKey(typeof(T)))
            {
                try
                {
                    var page = (T)this._navigationManager.GetPage(action);
                    // Removing the name scope lets the page be loaded again without names from an
                    // earlier load still registered in it.
                    page.SetValue(NameScope.NameScopeProperty, null);
                    page.LoadFromXaml<T>(this._cachedTemplates[typeof(T)]);
                }
                catch (Exception exception)
                {
                    // On a parse failure a new page of the same type, bound to the page's view
                    // model, takes the page's place, and the error is logged. The template is
                    // dropped, so a later start does not replace the page again.
                    var fallbackPage = new T { BindingContext = this._navigationManager.GetPageViewModel(action), Theme = this._navigationManager.GetPage(action)?.Theme };
                    this._navigationManager.DeleteAction(action);
                    this._navigationManager.AddAction(action, fallbackPage);
                    this._cachedTemplates.Remove(typeof(T));
                    this._eventLogger.Error(new Exception($"XAML parsing failed; Ex: {exception.Message}"), nameof(SetTemplate));
                }
            }
        }

        /// <summary>
        /// Only UiContainer templates are kept, and TryAdd keeps the first one for a repeated name.
        /// The event is raised even when no template was added.
        /// </summary>
        private void LoadPartialTemplates(WebApiSettingsEntity apiSettings)
        {
            m_PartialTemplates.Clear();

            foreach (var namedTemplate in apiSettings.NamedTemplates)
            {
                if (namedTemplate.Type == Core.Models.Entities.WebApi.NamedTemplateEntity.NamedTemplateType.UiContainer)
                    this.m_PartialTemplates.TryAdd(namedTemplate.Name, this.GetXamlTemplate(namedTemplate.Xaml));
            }

            NamedTemplatesOnChange?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Decodes Base64 into UTF-8 text. GetString keeps a leading byte order mark as a U+FEFF
        /// character, so the text is compared with the decoded preamble and the mark is removed.
        /// Invalid or null input is caught, logged and turned into an empty string.
        /// </summary>
        private string GetXamlTemplate(string base64Xaml)
        {
            try
            {
                Encoding encoding = Encoding.UTF8;
                byte[] binaryXaml = Convert.FromBase64String(base64Xaml);

                byte[] preamble = encoding.GetPreamble();
                string bom = encoding.GetString(preamble, 0, preamble.Length);

                string decodedXaml = encoding.GetString(binaryXaml, 0, binaryXaml.Length);

                if (decodedXaml.StartsWith(bom, StringComparison.Ordinal))
                {
                    decodedXaml = decodedXaml.Remove(0, bom.Length);
                }

                return decodedXaml;
            }
            catch (Exception exception)
            {
                this._eventLogger.Error(new Exception($"XAML parsing failed; Ex: {exception.Message}"), nameof(GetXamlTemplate));
                return String.Empty;
            }
        }
    }
}
