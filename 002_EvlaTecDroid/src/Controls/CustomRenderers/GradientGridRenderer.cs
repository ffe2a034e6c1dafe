/*
 * Draws a linear colour gradient behind the children of a GradientGrid. When an element is
 * attached, OnElementChanged copies the grid's two colours and its start and end fractions into
 * fields. DispatchDraw reads those fields on every draw and paints the gradient first, so the base
 * class then draws the children on top of it.
 */
using Android.Content;
using Android.Graphics;
using EvlaTec.Controls.CustomRenderer;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

[assembly: ExportRenderer(typeof(GradientGrid), typeof(EvlaTec.Droid.Controls.CustomRenderers.GradientGridRenderer))]
namespace EvlaTec.Droid.Controls.CustomRenderers
{
    class GradientGridRenderer : VisualElementRenderer<GradientGrid>
    {
        private float _startXPercentage;
        private float _startYPercentage;
        private float _endXPercentage;
        private float _endYPercentage;
        private Color _startColor = Color.Default;
        private Color _endColor = Color.Default;

        public GradientGridRenderer(Context context) : base(context)
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<GradientGrid> e)
        {
            base.OnElementChanged(e);

            // The renderer is being detached and no new element arrives, so there is nothing to
            // copy.
            if (e.OldElement != null && Element == null)
            {
                return;
            }

            var grid = e.NewElement;
            _startColor = grid.StartColor;
            _endColor = grid.EndColor;
            _startXPercentage = grid.StartXPercentage;
            _startYPercentage = grid.StartYPercentage;
            _endXPercentage = grid.EndXPercentage;
            _endYPercentage = grid.EndYPercentage;
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            // Unless both colours were set, nothing is painted and only the base drawing runs.
            if (_startColor != Color.Default && _endColor != Color.Default)
            {
                // The fractions scale the view size into pixel points. On a 200×100 view, start
                // (0, 0) and end (1, 1) run the gradient from (0, 0) to (200, 100), a diagonal.
                // Clamp repeats the end colours past those points.
                var gr = new LinearGradient(Width * _startXPercentage, Height * _startYPercentage, Width * _endXPercentage, Height * _endYPercentage, _startColor.ToAndroid(), _endColor.ToAndroid(), Shader.TileMode.Clamp);
                var paint = new Paint()
                {
                    Dither = true
                };
                paint.SetShader(gr);
                canvas.DrawPaint(paint);
            }

            // This comes after the gradient so the children are drawn over it.
            base.DispatchDraw(canvas);

        }
    }
}
