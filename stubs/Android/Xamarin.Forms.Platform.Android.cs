// Stands in for Xamarin.Forms.Platform.Android (Forms.Init, FormsAppCompatActivity, ExportRenderer, renderer bases,
// ColorExtensions, ContextExtensions, PlatformEffect): Forms runs without a screen; main-thread work goes to Android.OS.Looper.MainLooper.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void SetFlags(params string[] flags) => Device.SetFlags(flags);

        public static void Init(Context activity, Bundle bundle)
        {
            if (IsInitialized)
                return;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            // The idiom is always Phone here. On a device, Forms picks Tablet when the screen's
            // smallest width is large enough.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
        public ExportRendererAttribute(Type handler, Type target, Type[] supportedVisuals) : base(handler, target, supportedVisuals) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient s_Http = new HttpClient();

        public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// This stub always reports Light. On a device, Forms reads the theme from the system's
        /// night-mode setting, so Dark is never reported here.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => new Handler(Looper.MainLooper).Post(action);
        public Ticker CreateTicker() => new LooperTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        public Color GetNamedColor(string name) => Color.Default;
        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await s_Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
        }
        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".isolated"));
        public void OpenUriAction(Uri uri) => global::Android.App.Application.Context.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())).SetFlags(ActivityFlags.NewTask));
        public void QuitApplication() { foreach (var activity in global::Android.App.ActivityThread.Activities) activity.Finish(); }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var handler = new Handler(Looper.MainLooper);
            void Tick() { if (callback()) handler.PostDelayed(Tick, (long)interval.TotalMilliseconds); }
            handler.PostDelayed(Tick, (long)interval.TotalMilliseconds);
        }

        // Material type scale in sp, as Android's text appearances use.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        // No native views: text is measured as one line of average-width glyphs.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? (view as Editor)?.Text;
            var fontSize = (view as Label)?.FontSize ?? (view as Button)?.FontSize ?? (view as Entry)?.FontSize ?? 14;
            // For a Label "Hello" at font size 14, this gives a width of 5 × 14 × 0.5 = 35, or
            // less if the width constraint is smaller. The height is 14 × 1.2 = 16.8, and with no
            // text the height is 0.
            var size = new Size(Math.Min(widthConstraint, (text?.Length ?? 0) * fontSize * 0.5), text == null ? 0 : fontSize * 1.2);
            return new SizeRequest(size);
        }

        private sealed class LooperTicker : Ticker
        {
            private Timer m_Timer;
            /// <summary>
            /// This stub posts signals to the main looper from a thread-pool timer every 16 ms.
            /// Forms instead drives them from Android's animation frame callbacks.
            /// </summary>
            protected override void EnableTimer() => m_Timer = new Timer(_ => new Handler(Looper.MainLooper).Post(() => SendSignals()), null, 0, 16);
            protected override void DisableTimer() { m_Timer?.Dispose(); m_Timer = null; }
        }

        private sealed class FolderStorage : IIsolatedStorageFile
        {
            private readonly string m_Root;
            public FolderStorage(string root) { m_Root = root; Directory.CreateDirectory(root); }
            private string Full(string path) => Path.Combine(m_Root, path);
            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
        }
    }

    // A 1080 x 1920 phone at density 3 (360 x 640 dp), portrait.
    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        public AndroidDeviceInfo() { CurrentOrientation = DeviceOrientation.Portrait; }
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    internal sealed class AndroidSystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// This stub returns an empty dictionary. Forms fills it with the Device.Styles entries
        /// (body, title, caption and similar styles), so lookups of those keys find nothing here.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) =>
            new global::Android.Graphics.Color(Channel(self.R), Channel(self.G), Channel(self.B), Channel(self.A));

        private static byte Channel(double value) => (byte)Math.Round(Math.Clamp(value, 0, 1) * 255);
    }

    /// <summary>
    /// Hosts a Forms Application. FormsApplication is the loaded app; the activity lifecycle sends it
    /// OnStart (first start), OnSleep (pause) and OnResume (resume after a pause). Back goes to the Forms navigation first.
    /// Once resumed, the page on screen (top modal or main page, down to the current page of its containers) is
    /// platform-enabled and gets Appearing, and the one it replaces Disappearing; VisiblePage is that page.
    /// </summary>
    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        private bool m_StartSent;
        private bool m_Asleep;
        private bool m_Shown;

        public Page VisiblePage { get; private set; }

        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        public Xamarin.Forms.Application FormsApplication { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState) => base.OnCreate(savedInstanceState);

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            FormsApplication = application ?? throw new ArgumentNullException(nameof(application));
            Xamarin.Forms.Application.SetCurrentApplication(application);
            application.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(Xamarin.Forms.Application.MainPage)) PostRefresh(); };
            application.ModalPushed += (sender, e) => PostRefresh();
            application.ModalPopped += (sender, e) => PostRefresh();
            application.DescendantAdded += (sender, e) => PostRefresh();
            application.DescendantRemoved += (sender, e) => PostRefresh();
            application.PageAppearing += (sender, page) => EffectHost.AttachTo(page);
        }

        private void PostRefresh() => new Handler(Looper.MainLooper).Post(RefreshVisiblePage);

        private void RefreshVisiblePage()
        {
            if (!m_Shown || FormsApplication?.MainPage == null)
                return;
            var page = FormsApplication.MainPage.Navigation.ModalStack.LastOrDefault() ?? FormsApplication.MainPage;
            while (true)
            {
                ((IVisualElementController)page).IsPlatformEnabled = true;
                var inner = page is IPageContainer<Page> container ? container.CurrentPage : (page as FlyoutPage)?.Detail;
                if (inner == null)
                    break;
                page = inner;
            }
            if (page == VisiblePage)
                return;
            var previous = VisiblePage;
            VisiblePage = page;
            previous?.SendDisappearing();
            page.SendAppearing();
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!m_StartSent && FormsApplication != null)
            {
                m_StartSent = true;
                FormsApplication.SendStart();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (FormsApplication != null && !m_Asleep)
            {
                m_Asleep = true;
                FormsApplication.SendSleep();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (m_Asleep)
            {
                m_Asleep = false;
                FormsApplication.SendResume();
            }
            m_Shown = true;
            RefreshVisiblePage();
        }

        public override void OnBackPressed()
        {
            var mainPage = FormsApplication?.MainPage;
            var modal = mainPage?.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed())
                    mainPage.Navigation.PopModalAsync();
                return;
            }
            if (mainPage?.SendBackButtonPressed() == true)
                return;
            base.OnBackPressed();
        }
    }

    public static class ContextExtensions
    {
        // The phone's density (AndroidDeviceInfo.ScalingFactor): 3 pixels a dp.
        public static double FromPixels(this Context self, double pixels) => pixels / Device.Info.ScalingFactor;
    }

    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, global::Android.Views.View> { }

    /// <summary>
    /// The native view of a shown element, as a renderer would be: it attaches the element's effects (a platform effect's
    /// Container is this view). Every visual element of a page that appears gets one.
    /// </summary>
    public sealed class EffectHost : global::Android.Views.ViewGroup, IEffectControlProvider
    {
        private EffectHost(Context context) : base(context) { }

        public static void AttachTo(Page page)
        {
            foreach (var element in new Element[] { page }.Concat(page.Descendants()).OfType<VisualElement>().Where(e => e.EffectControlProvider == null))
                element.EffectControlProvider = new EffectHost(global::Android.App.Application.Context);
        }

        public void RegisterEffect(Effect effect) => (effect as PlatformEffect)?.SetContainer(this);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>Native counterpart of a Forms element; SetElement attaches it and forwards the element's property changes.</summary>
    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }

        public virtual TElement Element { get; private set; }

        public void SetElement(TElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null)
                element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
                RemoveView(Control);
            Control = control;
            AddView(control);
        }
    }

    public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText>
    {
        public PickerRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            if (Control == null)
                SetNativeControl(new global::Android.Widget.EditText(Context));
            UpdateText();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Picker.SelectedIndexProperty.PropertyName || e.PropertyName == Picker.TitleProperty.PropertyName)
                UpdateText();
        }

        /// <summary>
        /// With no valid selection, this stub writes Title into the text, while Forms' renderer
        /// shows Title as the hint. Forms also updates the text when Items changes, which this stub
        /// ignores.
        /// </summary>
        private void UpdateText() => Control.Text = Element.SelectedIndex >= 0 && Element.SelectedIndex < Element.Items.Count ? Element.Items[Element.SelectedIndex] : Element.Title;
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class ButtonRenderer : ViewRenderer<Button, AndroidX.AppCompat.Widget.AppCompatButton>
    {
        public ButtonRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            if (Control == null)
                SetNativeControl(new AndroidX.AppCompat.Widget.AppCompatButton(Context));
            // This stub applies only Text. Forms' button renderer also carries over font, colors,
            // padding and other button properties.
            Control.Text = Element.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Button.TextProperty.PropertyName)
                Control.Text = Element.Text;
        }
    }
}
