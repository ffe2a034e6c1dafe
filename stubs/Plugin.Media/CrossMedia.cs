// Stand-in for the Xam.Plugin.Media package: camera and gallery return the file the phone chose with SetNextPhoto.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation
    {
        string _nextPhoto;

        internal MediaImplementation() { }

        public Task<bool> Initialize() => Task.FromResult(true);

        // The photo the user takes or picks next; without one the camera or gallery is cancelled.
        public void SetNextPhoto(string path) => _nextPhoto = path;

        // The camera saves the shot under the app's Pictures folder.
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default)
        {
            // The options are ignored, so the file name and folder are fixed, unlike the package,
            // which takes them from the options.
            string source = Interlocked.Exchange(ref _nextPhoto, null);
            if (source == null)
                return Task.FromResult<MediaFile>(null);
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Pictures");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, $"IMG_{DateTime.Now:yyyyMMdd_HHmmss}{Path.GetExtension(source)}");
            File.Copy(source, path, true);
            return Task.FromResult(new MediaFile(path, () => File.OpenRead(path)));
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default)
        {
            string source = Interlocked.Exchange(ref _nextPhoto, null);
            return Task.FromResult(source == null ? null : new MediaFile(source, () => File.OpenRead(source), source));
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions { }

    public class PickMediaOptions { }

    public class MediaFile : IDisposable
    {
        readonly Func<Stream> _streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter, string albumPath = null)
        {
            Path = path;
            AlbumPath = albumPath;
            _streamGetter = streamGetter;
        }

        public string Path { get; }
        public string AlbumPath { get; }

        public Stream GetStream() => _streamGetter();

        /// <summary>
        /// Does nothing, so GetStream still works after disposal.
        /// </summary>
        public void Dispose() { }
    }
}
