/*
 * Grid that carries gradient settings as bindable properties: start and end colors, plus start and
 * end points given as X and Y fractions. Only SolidBackgroundColor acts inside this class, through
 * its change callback, which copies each new value into the grid's BackgroundColor. The colors and
 * percentages are otherwise stored here for whatever reads them.
 */
using Xamarin.Forms;

namespace EvlaTec.Controls.CustomRenderer
{
    public class GradientGrid : Grid
    {
        public static readonly BindableProperty StartColorProperty = BindableProperty.Create(nameof(StartColor), typeof(Color), typeof(GradientGrid), Color.Default);
        public static readonly BindableProperty EndColorProperty = BindableProperty.Create(nameof(EndColor), typeof(Color), typeof(GradientGrid), Color.Default);
        /// <summary>
        /// Setting this property overwrites BackgroundColor through the callback. The callback
        /// fires only when the value changes, so leaving it at Color.Default never touches
        /// BackgroundColor.
        /// </summary>
        public static readonly BindableProperty SolidBackgroundColorProperty = BindableProperty.Create(nameof(SolidBackgroundColor), typeof(Color), typeof(GradientGrid), Color.Default, propertyChanged: OnSolidBackgroundPropertyChanged);

        /// <summary>
        /// The point defaults are floats, so unless they are set the start sits at (0, 0) and the
        /// end at (1, 1).
        /// </summary>
        public static readonly BindableProperty StartXPercentageProperty = BindableProperty.Create(nameof(StartXPercentage), typeof(float), typeof(GradientGrid), 0.0f);
        public static readonly BindableProperty StartYPercentageProperty = BindableProperty.Create(nameof(StartYPercentage), typeof(float), typeof(GradientGrid), 0.0f);
        public static readonly BindableProperty EndXPercentageProperty = BindableProperty.Create(nameof(EndXPercentage), typeof(float), typeof(GradientGrid), 1.0f);
        public static readonly BindableProperty EndYPercentageProperty = BindableProperty.Create(nameof(EndYPercentage), typeof(float), typeof(GradientGrid), 1.0f);

        /// <summary>
        /// Static callback shared by every GradientGrid instance. The cast assumes the bindable
        /// object is a GradientGrid, and newValue is the freshly set Color.
        /// </summary>
        public static void OnSolidBackgroundPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as GradientGrid).BackgroundColor = (Color)newValue;
        }

        public Color StartColor
        {
            get { return (Color)GetValue(StartColorProperty); }
            set { SetValue(StartColorProperty, value); }
        }

        public Color EndColor
        {
            get { return (Color)GetValue(EndColorProperty); }
            set { SetValue(EndColorProperty, value); }
        }

        public Color SolidBackgroundColor
        {
            get { return (Color)GetValue(SolidBackgroundColorProperty); }
            set { SetValue(SolidBackgroundColorProperty, value); }
        }

        public float StartXPercentage
        {
            get { return (float)GetValue(StartXPercentageProperty); }
            set { SetValue(StartXPercentageProperty, value); }
        }

        public float StartYPercentage
        {
            get { return (float)GetValue(StartYPercentageProperty); }
            set { SetValue(StartYPercentageProperty, value); }
        }

        public float EndXPercentage
        {
            get { return (float)GetValue(EndXPercentageProperty); }
            set { SetValue(EndXPercentageProperty, value); }
        }

        public float EndYPercentage
        {
            get { return (float)GetValue(EndYPercentageProperty); }
            set { SetValue(EndYPercentageProperty, value); }
        }
    }
}
