using SkiaSharp;
using Xamarin.Forms;

namespace EvlaTec.Controls.TouchTracking
{
    /// <summary>
    /// One stroke of the signature: its path and how it is drawn.
    /// </summary>
    public class FingerPaintPolyLine
    {
        public FingerPaintPolyLine()
        {
            Path = new SKPath();
        }

        public SKPath Path { set; get; }

        public Color StrokeColor { set; get; }

        public float StrokeWidth { set; get; }
    }
}
