// Stand-in for the Xamarin.FFImageLoading(.Forms) packages: CachedImage (shows its Source, no cache) and the renderer Init 002 calls.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image { }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        // Registers the platform renderer on a device; here Image itself draws nothing to register.
        public static void Init(bool? enableFastRenderer) { }
    }
}

// Namespaces named by usings in 001; nothing from them is called.
namespace FFImageLoading { internal static class ImageService { } }
namespace FFImageLoading.Cache { internal enum CacheType { } }
