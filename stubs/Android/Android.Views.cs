// Stands in for Mono.Android's Android.Views, Android.Widget, Android.Graphics, Android.Text, Android.Media,
// Android.Provider and Android.Manifest: plain view objects without drawing, layouts inflated from the app's
// Resources/layout XML, and toasts kept where the device can list them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public enum WindowFeatures { NoTitle = 1, ActionBar = 8 }

    [Flags]
    public enum GravityFlags { NoGravity = 0, Center = 17, Left = 3, Right = 5, Top = 48, Bottom = 80, FillHorizontal = 7, CenterVertical = 16, CenterHorizontal = 1 }

    public class Window : Java.Lang.Object
    {
        /// <summary>
        /// This stub always returns true and changes nothing, whereas Android can refuse a feature
        /// and throws once content has been added.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId) => true;
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public Context Context { get; }
        public int Id { get; set; }
        public int Width { get; protected set; }
        public int Height { get; protected set; }
        public ViewGroup Parent { get; internal set; }

        /// <summary>A finger on the view: DispatchTouchEvent hands the event to the Touch handlers.</summary>
        public event EventHandler<TouchEventArgs> Touch;
        public bool DispatchTouchEvent(MotionEvent e) { var args = new TouchEventArgs(Touch != null, e); Touch?.Invoke(this, args); return args.Handled; }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public void SetBackgroundColor(Color color) { }
        /// <summary>
        /// This stub keeps only Width and Height, whereas Android also records the position and
        /// calls OnLayout.
        /// </summary>
        public void Layout(int l, int t, int r, int b) { Width = r - l; Height = b - t; }
        public T FindViewById<T>(int id) where T : View => FindView(id) as T;
        internal virtual View FindView(int id) => Id == id ? this : null;
        public void Draw(Canvas canvas) { OnDraw(canvas); DispatchDraw(canvas); }
        protected virtual void OnDraw(Canvas canvas) { }
        protected virtual void DispatchDraw(Canvas canvas) { }
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, PointerDown = 5, PointerUp = 6 }

    /// <summary>One touch event: the pointers' ids and positions in pixels, relative to the view.</summary>
    public class MotionEvent : Java.Lang.Object
    {
        private readonly (int Id, float X, float Y)[] m_Pointers;
        public MotionEvent(MotionEventActions action, int actionIndex, params (int Id, float X, float Y)[] pointers) { ActionMasked = action; ActionIndex = actionIndex; m_Pointers = pointers; }
        public MotionEventActions ActionMasked { get; }
        public int ActionIndex { get; }
        public int GetPointerId(int pointerIndex) => m_Pointers[pointerIndex].Id;
        public float GetX(int pointerIndex) => m_Pointers[pointerIndex].X;
        public float GetY(int pointerIndex) => m_Pointers[pointerIndex].Y;
    }

    public class ViewGroup : View
    {
        private readonly List<View> m_Children = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public int ChildCount => m_Children.Count;
        public View GetChildAt(int index) => m_Children[index];
        /// <summary>
        /// This stub does not check whether the child already has a parent, whereas Android throws
        /// an IllegalStateException in that case.
        /// </summary>
        public void AddView(View child) { child.Parent = this; m_Children.Add(child); }
        public void RemoveView(View child) { m_Children.Remove(child); child.Parent = null; }
        internal override View FindView(int id) => base.FindView(id) ?? m_Children.Select(c => c.FindView(id)).FirstOrDefault(v => v != null);
        protected override void DispatchDraw(Canvas canvas) { foreach (var child in m_Children) child.Draw(canvas); }
    }

    /// <summary>Builds views from Resources/layout/&lt;name&gt;.xml next to the program, names and ids taken from the app's Resource class.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly XNamespace s_Android = "http://schemas.android.com/apk/res/android";
        private readonly Context m_Context;
        public LayoutInflater(Context context) { m_Context = context; }

        public View Inflate(int resource, ViewGroup root)
        {
            var name = ResourceName("Layout", resource) ?? throw new Android.Content.Res.Resources.NotFoundException($"Resource ID #0x{resource:x}");
            var path = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "layout", name + ".xml");
            if (!File.Exists(path))
                path = Directory.EnumerateFiles(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "layout")).FirstOrDefault(f => string.Equals(System.IO.Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                    ?? throw new Android.Content.Res.Resources.NotFoundException($"Resource ID #0x{resource:x} (layout/{name})");
            var view = Build(XDocument.Load(path).Root);
            // When root is given, this stub still returns the inflated view, whereas Android
            // returns root.
            root?.AddView(view);
            return view;
        }

        private View Build(XElement element)
        {
            View view;
            switch (element.Name.LocalName)
            {
                case "TextView": view = new Android.Widget.TextView(m_Context) { Text = (string)element.Attribute(s_Android + "text") }; break;
                case "EditText": view = new Android.Widget.EditText(m_Context) { Text = (string)element.Attribute(s_Android + "text") }; break;
                case "Button": view = new Android.Widget.Button(m_Context) { Text = (string)element.Attribute(s_Android + "text") }; break;
                case "LinearLayout": view = new Android.Widget.LinearLayout(m_Context); break;
                // An unknown tag becomes a plain View here, or a ViewGroup when it has children,
                // whereas Android creates the named class or throws an InflateException.
                default: view = element.HasElements ? new ViewGroup(m_Context) : new View(m_Context); break;
            }
            var id = (string)element.Attribute(s_Android + "id");
            if (id != null)
                view.Id = ResourceId("Id", id.Substring(id.IndexOf('/') + 1));
            if (view is ViewGroup group)
                foreach (var child in element.Elements())
                    group.AddView(Build(child));
            return view;
        }

        // The app's generated Resource class: a type named Resource with nested classes of int constants.
        private static IEnumerable<FieldInfo> ResourceFields(string kind) =>
            AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .Where(t => t.Name == "Resource" && t.DeclaringType == null).Select(t => t.GetNestedType(kind)).Where(t => t != null)
                .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static)).Where(f => f.FieldType == typeof(int));

        private static string ResourceName(string kind, int id) => ResourceFields(kind).FirstOrDefault(f => (int)f.GetValue(null) == id)?.Name;
        private static int ResourceId(string kind, string name) => ResourceFields(kind).Where(f => f.Name == name).Select(f => (int)f.GetValue(null)).FirstOrDefault();
    }
}

// Namespace named by a using in 002; nothing from it is called.
namespace Android.Views.InputMethods
{
    internal class InputMethodManager { }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public class NotFoundException : Android.Util.AndroidRuntimeException
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class TextView : Android.Views.View
    {
        public enum BufferType { Normal, Spannable, Editable }
        public TextView(Context context) : base(context) { }
        public string Text { get; set; }
        public Android.Views.GravityFlags Gravity { get; set; }
        public Android.Text.InputTypes InputType { get; set; }
        public void SetText(string text, BufferType type) { Text = text; }
        public void SetTypeface(Typeface tf, TypefaceStyle style) { }
    }

    public class EditText : TextView { public EditText(Context context) : base(context) { } }
    public class Button : TextView { public Button(Context context) : base(context) { } }
    public class LinearLayout : Android.Views.ViewGroup { public LinearLayout(Context context) : base(context) { } }

    /// <summary>Shown toasts are kept in Shown (newest last) for the device to print.</summary>
    public class Toast : Java.Lang.Object
    {
        private static readonly List<Toast> s_Shown = new List<Toast>();
        public Toast(Context context) { }
        public static IReadOnlyList<Toast> Shown { get { lock (s_Shown) return s_Shown.ToArray(); } }

        public Android.Views.View View { get; set; }
        public ToastLength Duration { get; set; }
        /// <summary>The texts of the toast's text views, in layout order.</summary>
        public IEnumerable<string> Texts => TextsOf(View);

        public void SetGravity(Android.Views.GravityFlags gravity, int xOffset, int yOffset) { }
        /// <summary>
        /// This stub only records the toast and displays nothing, whereas Android queues the toast
        /// to appear on screen.
        /// </summary>
        public void Show() { lock (s_Shown) s_Shown.Add(this); }

        private static IEnumerable<string> TextsOf(Android.Views.View view) =>
            view is TextView text ? new[] { text.Text } : view is Android.Views.ViewGroup group ? Enumerable.Range(0, group.ChildCount).SelectMany(i => TextsOf(group.GetChildAt(i))) : Enumerable.Empty<string>();
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(byte r, byte g, byte b, byte a) { R = r; G = g; B = b; A = a; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }
        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public class Typeface : Java.Lang.Object
    {
        /// <summary>
        /// This stub makes a new instance on each call, whereas Android returns a shared default
        /// typeface for each style.
        /// </summary>
        public static Typeface DefaultFromStyle(TypefaceStyle style) => new Typeface();
    }

    public class Shader : Java.Lang.Object
    {
        public enum TileMode { Clamp, Repeat, Mirror }
    }

    public class LinearGradient : Shader
    {
        public LinearGradient(float x0, float y0, float x1, float y1, Color color0, Color color1, TileMode tile) { }
    }

    public class Paint : Java.Lang.Object
    {
        public bool Dither { get; set; }
        public Shader SetShader(Shader shader) => shader;
    }

    public class Canvas : Java.Lang.Object
    {
        public void DrawPaint(Paint paint) { }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes { Null = 0, ClassText = 1, ClassNumber = 2, ClassPhone = 3, TextFlagNoSuggestions = 0x80000 }
}

namespace Android.Media
{
    public class AudioAttributes : Java.Lang.Object { }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }

    public static class MediaStore { }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ActivityRecognition = "android.permission.ACTIVITY_RECOGNITION";
        }
    }
}
