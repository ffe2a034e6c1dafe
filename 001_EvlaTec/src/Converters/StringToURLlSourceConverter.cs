/*
 * Builds a WebView source from text. Text that parses as an absolute URI becomes a URL source; any
 * other text becomes an HTML source with that text as its markup.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvlaTec.Converters
{
    /// <summary>
    /// An absolute address opens that page; any other text is shown as HTML.
    /// </summary>
    public class StringToURLlSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-string values become empty text, which gives an empty HTML page.
            string text = value as string ?? string.Empty;

            if (Uri.TryCreate(text, UriKind.Absolute, out _))
            {
                return new UrlWebViewSource { Url = text };
            }

            return new HtmlWebViewSource { Html = text };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
