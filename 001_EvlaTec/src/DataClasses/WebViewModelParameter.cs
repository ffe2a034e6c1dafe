/*
 * Carries HTML and a legal-notice flag. The only constructor sets both, so the empty-string and
 * true initializers are always replaced.
 */
namespace EvlaTec.DataClasses
{
    public class WebViewModelParameter
    {
        public string Html { get; set; } = string.Empty;
        public bool IsLegalNoticeEnabled { get; set; } = true;
        public WebViewModelParameter(string html, bool isLegalNoticeEnabled)
        {
            Html = html;
            IsLegalNoticeEnabled = isLegalNoticeEnabled;
        }
    }
}
