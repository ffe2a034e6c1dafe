using EvlaTec.DataClasses;
using EvlaTec.ViewModels.Controls;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvlaTec.Converters
{
    /// <summary>
    /// True means a sent message and false a received one, matching the bubble background color
    /// keys.
    /// </summary>
    public class ChatMessageTypeToColorConverter : IValueConverter
    {

        ///<summary>
        /// Converts ChatMessage to color 
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">CultureInfo</param>
        /// <returns>return converted value</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This instance is never used; the colors come from the app resources.
            var _theme = new AppSpedTheme();
            Color color;
            if((bool)value)
            {
                color = (Color)Application.Current.Resources["ChatMessageSentBackgroundColor"];
            }
            else
            {
                color = (Color)Application.Current.Resources["ChatMessageReceivedBackgroundColor"];
            }
            return color;
        }

        ///<summary>
        /// ConvertBack not implemented
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">CultureInfo</param>
        /// <returns>return converted value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
