/*
 * Captures finger-drawn strokes on a SkiaSharp canvas and exposes the drawing as a Base64 PNG
 * through the bindable Signature property. A TouchEffect on the canvas container feeds press,
 * move, release and cancel events. These build one path per touch id in _inProgressPolyLines. A
 * release moves that path to _completedPolyLines and writes Signature from the latest surface
 * snapshot. Each paint clears the canvas, draws any externally loaded bitmap, then completed and
 * in-progress strokes, and keeps a snapshot in _signatureImage. Initialize must run before touch
 * or paint, since it creates the shared brush that Dispose releases.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using EvlaTec.Controls.TouchTracking;
using System.Linq;
using EvlaTec.Core.Common;
using EvlaTec.Core.Common.Enumes;
using Xamarin.Forms.Xaml;

namespace EvlaTec.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignaturePad : ContentView, IDisposable
    {
        #region Properties
        /// <summary>
        /// Keyed by touch id so several fingers can draw separate strokes at the same time.
        /// </summary>
        private Dictionary<long, FingerPaintPolyLine> _inProgressPolyLines = new Dictionary<long, FingerPaintPolyLine>();
        private List<FingerPaintPolyLine> _completedPolyLines = new List<FingerPaintPolyLine>();

        /// <summary>
        /// One paint is shared by every stroke; its color and width are reset from each stroke
        /// before that stroke is drawn.
        /// </summary>
        private SKPaint _brushPaint;
        /// <summary>
        /// Snapshot of the most recent painted surface, replaced on each paint and encoded into
        /// Signature on release.
        /// </summary>
        private SKImage _signatureImage;
        /// <summary>
        /// Decoded form of a Signature set from outside, drawn at the origin beneath all strokes
        /// until replaced or disposed.
        /// </summary>
        private SKBitmap _loadedSignature;

        /// <summary>
        /// Raised by __OnSignatureChanged for outside writes and consumed, then cleared, by the
        /// next paint.
        /// </summary>
        private bool _isDataLoadedExternally = false;
        /// <summary>
        /// True only while the release handler writes Signature, so that write is not treated as an
        /// external load that would clear the strokes.
        /// </summary>
        private bool _isSignaturePropertySuppressed = false;
        #endregion

        #region Binding Properties
        /// <summary>
        /// Defaults to an empty string; every change goes through __OnSignatureChanged.
        /// </summary>
        public static readonly BindableProperty SignatureProperty =
            BindableProperty.Create(
                nameof(Signature),
                typeof(string),
                typeof(SignaturePad),
                string.Empty,
                BindingMode.TwoWay,
                propertyChanged: __OnSignatureChanged);

        public static readonly BindableProperty BrushColorProperty =
            BindableProperty.Create(
                nameof(BrushColor),
                typeof(Color),
                typeof(SignaturePad),
                Color.Black,
                BindingMode.TwoWay);
        #endregion

        #region Public Props
        /// <summary>
        /// Dispose returns early while this is false, so it is safe to order Dispose after
        /// Initialize only.
        /// </summary>
        public bool IsInitialized { get; private set; } = false;

        /// <summary>
        /// Drawing Line is encoded in Base64 (PNG)
        /// </summary>
        public string Signature
        {
            get => (string)GetValue(SignatureProperty);
            set => SetValue(SignatureProperty, value);
        }

        /// <summary>
        /// Drawing Line Color
        /// </summary>
        public Color BrushColor
        {
            get => (Color)GetValue(BrushColorProperty);
            set => SetValue(BrushColorProperty, value);
        }
        #endregion

        #region Constructors
        public SignaturePad()
        {
            InitializeComponent();
            BackgroundColor = Color.White;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Initialize Control
        /// This should be called to prevent User Events missing at init.
        /// </summary>
        public void Initialize()
        {
            AddTouchEffects();
            _inProgressPolyLines = new Dictionary<long, FingerPaintPolyLine>();
            _completedPolyLines = new List<FingerPaintPolyLine>();
            // Round caps and joins give smooth ends and corners; color and width are filled in per
            // stroke at paint time.
            _brushPaint = new SKPaint()
            {
                Style = SKPaintStyle.Stroke,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round
            };
            IsInitialized = true;
        }

        /// <summary>
        /// Dispose Control.
        /// This should be called on Destruction stage to Release all Native Resources
        /// </summary>
        public void Dispose()
        {
            // Without this guard, Dispose before Initialize would call Dispose on a null brush.
            if (!IsInitialized)
                return;

            RemoveTouchEffects();
            _inProgressPolyLines.Clear();
            _completedPolyLines.Clear();
            _brushPaint.Dispose();
            _signatureImage?.Dispose();
            _loadedSignature?.Dispose();
            // Cleared so a later paint does not draw a bitmap that has already been disposed.
            _loadedSignature = null;
            IsInitialized = false;
        }

        public void AddTouchEffects()
        {
            TouchEffect touchEffect = new TouchEffect
            {
                Capture = true
            };
            touchEffect.TouchAction += __OnTouchEffectAction;
            GrdCanvasContainer.Effects.Add(touchEffect);
        }

        public void RemoveTouchEffects()
        {
            // Handlers are detached before the effects are cleared, so removed effects no longer
            // call into this control.
            foreach (var item in GrdCanvasContainer.Effects)
            {
                if (item is TouchEffect touchEffect)
                    touchEffect.TouchAction -= __OnTouchEffectAction;
            }

            GrdCanvasContainer.Effects.Clear();
        }
        #endregion

        #region TouchEffects
        /// <summary>
        /// Touch types other than these four are ignored.
        /// </summary>
        void __OnTouchEffectAction(object sender, TouchActionEventArgs args)
        {
            switch (args.Type)
            {
                case TouchActionType.Pressed:
                    __OnToucheEffectActionPressed(args);
                    break;
                case TouchActionType.Moved:
                    __OnToucheEffectActionMoved(args);
                    break;
                case TouchActionType.Released:
                    __OnToucheEffectActionReleased(args);
                    break;
                case TouchActionType.Cancelled:
                    __OnToucheEffectActionCancelled(args);
                    break;
            }
        }

        void __OnToucheEffectActionPressed(TouchActionEventArgs args)
        {
            // A repeated press for an id that is already drawing is ignored; Dictionary.Add would
            // throw on the duplicate key.
            if (_inProgressPolyLines.ContainsKey(args.Id))
                return;

            // Converts 4 view units to canvas pixels by the width ratio, e.g. a 400-unit-wide view
            // with an 800-pixel canvas gives 8 pixels.
            var size = __ConvertToPixel(4); //Can be parameterized
            FingerPaintPolyLine polyLine = new FingerPaintPolyLine()
            {
                StrokeColor = BrushColor,
                StrokeWidth = size
            };
            // Touch locations arrive in view units, while paths are drawn in canvas pixels, so
            // each point is converted.
            polyLine.Path.MoveTo(__ConvertToPixel(args.Location));
            _inProgressPolyLines.Add(args.Id, polyLine);
            CanvasView.InvalidateSurface();
        }

        void __OnToucheEffectActionMoved(TouchActionEventArgs args)
        {
            // Moves for an id with no active stroke, such as one already cancelled, are dropped.
            if (!_inProgressPolyLines.ContainsKey(args.Id))
                return;
            _inProgressPolyLines[args.Id].Path.LineTo(__ConvertToPixel(args.Location));
            CanvasView.InvalidateSurface();
        }

        void __OnToucheEffectActionReleased(TouchActionEventArgs args)
        {
            if (!_inProgressPolyLines.ContainsKey(args.Id))
                return;

            // The stroke is added to the completed list before being removed, so it stays drawn in
            // both the current and the next paint.
            _completedPolyLines.Add(_inProgressPolyLines[args.Id]);
            _inProgressPolyLines.Remove(args.Id);
            CanvasView.InvalidateSurface();

            using (SKBitmap bufferBitmap = new SKBitmap(new SKImageInfo(_signatureImage.Width, _signatureImage.Height)))
            using (SKCanvas bufferCanvas = new SKCanvas(bufferBitmap))
            {
                bufferCanvas.DrawImage(_signatureImage, new SKPoint(0, 0));
                bufferCanvas.Save();
            }

            // The flag brackets the write so the property-changed callback leaves
            // _isDataLoadedExternally untouched.
            _isSignaturePropertySuppressed = true;
            Signature = __ConvertToBase64(_signatureImage);
            _isSignaturePropertySuppressed = false;
        }

        void __OnToucheEffectActionCancelled(TouchActionEventArgs args)
        {
            if (!_inProgressPolyLines.ContainsKey(args.Id))
                return;

            // A cancelled stroke is discarded outright rather than kept as completed.
            _inProgressPolyLines.Remove(args.Id);
            CanvasView.InvalidateSurface();
        }
        #endregion

        #region Handlers
        void __OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKCanvas canvas = args.Surface.Canvas;
            // Every paint redraws from stored state, so nothing from an earlier frame survives on
            // the surface.
            canvas.Clear(BackgroundColor.ToSKColor());
            // The previous snapshot is released here, and a new one is taken at the end of this
            // method.
            _signatureImage?.Dispose();

            // A Signature set from outside replaces the finished strokes: its decoded PNG (none
            // for an empty value) is kept and drawn under the strokes on every later paint.
            if (_isDataLoadedExternally)
            {
                // Convert Image if we have a new Value
                _loadedSignature?.Dispose();
                // An empty value decodes to no bitmap, and the strokes are cleared because the
                // loaded image stands in for them.
                _loadedSignature = !Signature.IsNullOrEmpty() ? __ConvertToSKBitmap(Signature) : null;
                _completedPolyLines.Clear();
                _isDataLoadedExternally = false;
            }

            if (_loadedSignature != null)
                canvas.DrawBitmap(_loadedSignature, 0, 0);

            foreach (var item in _completedPolyLines)
            {
                // Each stroke keeps the color and width it was given at press time, even if
                // BrushColor has changed since then.
                _brushPaint.Color = item.StrokeColor.ToSKColor();
                _brushPaint.StrokeWidth = item.StrokeWidth;
                canvas.DrawPath(item.Path, _brushPaint);
            }
            // In-progress strokes are drawn last, so they appear above the completed ones.
            foreach (var item in _inProgressPolyLines.Values)
            {
                _brushPaint.Color = item.StrokeColor.ToSKColor();
                _brushPaint.StrokeWidth = item.StrokeWidth;
                canvas.DrawPath(item.Path, _brushPaint);
            }

            // The snapshot captures exactly what was drawn in this pass, including the loaded
            // bitmap.
            _signatureImage = args.Surface.Snapshot();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Scales each axis separately from view units to canvas pixels, e.g. (100, 50) in a
        /// 300x150 view with a 600x300 canvas becomes (200, 100).
        /// </summary>
        SKPoint __ConvertToPixel(Point point)
        {
            var (x, y) = point;
            return new SKPoint((float)(CanvasView.CanvasSize.Width * x / CanvasView.Width),
                               (float)(CanvasView.CanvasSize.Height * y / CanvasView.Height));
        }

        /// <summary>
        /// Only the width ratio is used, so a stroke width scales with horizontal density.
        /// </summary>
        float __ConvertToPixel(float fl) => (float)(CanvasView.CanvasSize.Width * fl / CanvasView.Width);

        /// <summary>
        /// Returns an empty string while no paint has produced a snapshot yet.
        /// </summary>
        string __ConvertToBase64(SKImage signatureImage)
        {
            if (signatureImage is null)
                return string.Empty;

            using (SKData encodedSignature = signatureImage.Encode(SKEncodedImageFormat.Png, 100))
                return Convert.ToBase64String(encodedSignature.ToArray());
        }

        /// <summary>
        /// Convert.FromBase64String throws a FormatException when the text is not valid Base64.
        /// </summary>
        SKBitmap __ConvertToSKBitmap(string base64String) =>
            SKBitmap.Decode(Convert.FromBase64String(base64String));

        /// <summary>
        /// This callback only sets a flag and requests no repaint; decoding happens during the next
        /// paint.
        /// </summary>
        static void __OnSignatureChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var pad = (SignaturePad)bindable;
            if (!pad._isSignaturePropertySuppressed)
                pad._isDataLoadedExternally = true;
        }
        #endregion
    }
}
