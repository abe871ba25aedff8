// Stand-in for Xam.Plugin.Media: picking a photo asks the user for an image file's path
// (an empty answer cancels, as closing the gallery does).
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using StandIn;

namespace Plugin.Media.Abstractions
{
    public class PickMediaOptions
    {
        public bool SaveMetaData { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);
    }
}

namespace Plugin.Media
{
    public class Media
    {
        public Task<bool> Initialize() => Task.FromResult(true);

        public async Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            string path = await Host.Ask("Pick a photo", "the image file's path (empty: cancel)", new string[0]);
            return string.IsNullOrWhiteSpace(path) ? null : new MediaFile(path.Trim());
        }
    }

    public static class CrossMedia
    {
        public static Media Current { get; } = new Media();
    }
}
