using System.Collections.Generic;
using System.Globalization;
using EvlaTec.Localizations;

namespace EvlaTec.Interfaces.Helpers
{
    public interface ILocalizationManager : IServiceAccessorInjectionTarget
    {
        /// <summary>
        /// Provê uma instancia do DynamicResourceLoader para prover as traduções existentes
        /// (Envolvendo idioma, sobrenomes, etc.). Utilizar dentro dos recursos do Xamarin Forms
        /// (página, próprio App.xaml).
        /// Diferente do Resources.Translate, todas chaves dentro do sistema deveram estar mapeadas
        /// por este recurso. Todos os valores são pre processados já no evento OnLocaleChanged do
        /// Xamarin Forms Application.
        /// </summary>
        DynamicResourceLoader DynamicResourceLoader { get; }

        List<CultureInfo> GetSupportedCultures();

        /// <summary>
        /// A CultureInfo covers both the language of the texts and the formatting of numbers and
        /// dates.
        /// </summary>
        void SetCulture(CultureInfo ci);
        CultureInfo GetCulture();
        CultureInfo GetDefaultCulture();
        CultureInfo GetSavedCulture();
    }
}
