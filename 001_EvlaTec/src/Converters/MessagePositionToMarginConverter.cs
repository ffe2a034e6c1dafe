using System;
using System.Globalization;
using Xamarin.Forms;
using EvlaTec.Core.Common.Enumes;

namespace EvlaTec.Converters
{
    /// <summary>
    /// Messages of one run sit close together; the first and a single message keep a gap above,
    /// the last and a single message a gap below.
    /// </summary>
    public class MessagePositionToMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((MessagePositionType)value)
            {
                case MessagePositionType.First:
                    return new Thickness(0, 5, 0, 0);
                case MessagePositionType.Last:
                    return new Thickness(0, 0, 0, 5);
                case MessagePositionType.Single:
                    return new Thickness(0, 5, 0, 5);
                default:
                    return new Thickness(0);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
