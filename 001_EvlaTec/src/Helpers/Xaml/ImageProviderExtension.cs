/*
 * Resolves a XAML Source string to an image file source. If Source matches a key in the
 * application resources, that resource's string value is used as the file name; otherwise Source
 * itself is used, and a null Source yields null.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Helpers
{
    [ContentProperty(nameof(Source))]
    public class ImageProviderExtension : IMarkupExtension
    {
        public string Source { get; set; } 

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
                return null;

            var resource = Application.Current.Resources.FirstOrDefault(p => p.Key == Source);
            if (resource.Value != null)
            {
                // Source is overwritten with the resolved name, so later reads of Source return
                // the file name, not the key.
                Source = Application.Current.Resources[Source].ToString();
            }

            return ImageSource.FromFile(Source);
        }

        /// <summary>
        /// Lets code use the extension: it sets Source and passes a null provider, which the other
        /// overload never reads.
        /// </summary>
        public object ProvideValue(string source)
        {
            Source = source;

            IServiceProvider serviceProvider = null;
            return ProvideValue(serviceProvider);
        }
    }
}
