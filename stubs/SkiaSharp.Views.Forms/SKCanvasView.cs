// Stand-in for the SkiaSharp.Views.Forms package: SKCanvasView painting into a raster SKSurface, and ToSKColor.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        // Canvas size used while the view has not been laid out yet.
        const int DefaultSize = 200;

        SKSurface _surface;
        SKImageInfo _info;

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        // One device-independent unit is one pixel here.
        public SKSize CanvasSize => new SKSize(Width > 0 ? (float)Width : DefaultSize, Height > 0 ? (float)Height : DefaultSize);

        // Paints at once: the handler draws on the surface's canvas.
        public void InvalidateSurface()
        {
            var info = new SKImageInfo((int)Math.Ceiling(CanvasSize.Width), (int)Math.Ceiling(CanvasSize.Height));
            if (_surface == null || info.Width != _info.Width || info.Height != _info.Height)
            {
                _surface?.Dispose();
                _surface = SKSurface.Create(info);
                _info = info;
            }
            PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(_surface, _info));
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }

    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color) =>
            new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }
}
