// Stand-in for Xam.Plugin.Media: there is no camera here. The photo the camera returns is device
// state (a file's path, or none when the user cancels), set by the phone stand-in or a test.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full, Custom, MaxWidthHeight }

    public class StoreCameraMediaOptions
    {
        public int CompressionQuality { get; set; } = 100;
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
    }

    public class MediaFile
    {
        public MediaFile(string path) => Path = path;
        public string Path { get; }
        public Stream GetStream() => File.OpenRead(Path);
    }
}

namespace Plugin.Media
{
    public class MediaImplementation
    {
        /// <summary>The file the camera returns; null when the user cancels the shot.</summary>
        public string Foto { get; set; }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            if (Foto != null && !File.Exists(Foto))
                throw new FileNotFoundException("la fotocamera non ha prodotto la foto", Foto);
            return Task.FromResult(Foto == null ? null : new MediaFile(Foto));
        }
    }

    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }
}
