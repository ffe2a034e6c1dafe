using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvlaTec.Converters
{
    /// <summary>
    /// Shows a Uri as text; text that is not an absolute address gives null back.
    /// </summary>
    public class UriToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as Uri)?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Uri.TryCreate(value as string, UriKind.Absolute, out Uri uri) ? uri : null;
        }
    }
}
