/*
 * An Entry with three bindable properties, an icon name, the side the icon sits on, and the
 * underline colour. This class holds no logic for them; it only stores them for the platform
 * renderer to read.
 */
using Xamarin.Forms;

namespace EvlaTec.Controls.CustomRenderer
{
    /// <summary>
    /// Entry with an icon on one side and a coloured underline; the platform renderer draws them.
    /// </summary>
    public class ImageEntry : Entry
    {
        /// <summary>
        /// The defaults are an empty icon name, the icon on the left, and a white line.
        /// </summary>
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(string), typeof(ImageEntry), string.Empty);
        public static readonly BindableProperty ImageAlignmentProperty = BindableProperty.Create(nameof(ImageAlignment), typeof(ImageAlignment), typeof(ImageEntry), ImageAlignment.Left);
        public static readonly BindableProperty LineColorProperty = BindableProperty.Create(nameof(LineColor), typeof(Color), typeof(ImageEntry), Color.White);

        public string Image
        {
            get { return (string)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public ImageAlignment ImageAlignment
        {
            get { return (ImageAlignment)GetValue(ImageAlignmentProperty); }
            set { SetValue(ImageAlignmentProperty, value); }
        }

        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }
    }
}
