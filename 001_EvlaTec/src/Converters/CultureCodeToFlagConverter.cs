using EvlaTec.ViewModels.Controls;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace EvlaTec.Converters
{
    /// <summary>
    /// Turns a culture code into a flag image name that follows each platform's resource naming
    /// rules.
    /// </summary>
    public class CultureCodeToFlagConverter : IValueConverter
    {

        ///<summary>
        /// Converts culturecode to flag image name
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">CultureInfo</param>
        /// <returns>return converted value</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {          
            string imageName = string.Empty;
            // Null or a value that is not a string gives an empty image name.
            if(value!=null && value is string)
            {
                var imageId = value.ToString();
                // Android resource names cannot contain hyphens, so "de-DE" becomes
                // "ic_de_DE_flag" there and "ic_de.DE_flag" on other platforms.
                if(Device.RuntimePlatform.Equals("Android"))
                {
                    imageId = imageId.Replace("-", "_");
                }
                else
                {
                    imageId = imageId.Replace("-", ".");
                }
                imageName = "ic_" + imageId + "_flag";
            }
            return imageName;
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
