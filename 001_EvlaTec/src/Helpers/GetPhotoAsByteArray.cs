using System.IO;
using System.Threading.Tasks;

using Plugin.Media;
using Plugin.Media.Abstractions;

namespace EvlaTec.Helpers
{
    /// <summary>
    /// The photo helper handed out as ServiceAccessor.PhotoHelper: takes or picks a photo and
    /// turns it into the bytes and names a status upload carries.
    /// </summary>
    public class GetPhotoAsByteArray
    {
        /// <summary>
        /// Returns null when the user cancels.
        /// </summary>
        public async Task<MediaFile> TakePhotoAsync()
        {
            await CrossMedia.Current.Initialize();

            return await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());
        }

        public async Task<MediaFile> OpenPhotoAsync()
        {
            await CrossMedia.Current.Initialize();

            return await CrossMedia.Current.PickPhotoAsync();
        }

        public byte[] ConvertToByteArray(MediaFile photo)
        {
            using (var stream = photo.GetStream())
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        public string GetPhotoName(string path)
        {
            return Path.GetFileName(path);
        }

        /// <summary>
        /// The extension without its dot, e.g. "jpg" for "photo.jpg".
        /// </summary>
        public string GetPhotoExtensionByName(string name)
        {
            return Path.GetExtension(name).TrimStart('.');
        }
    }
}
