// Stand-in for the Xam.Plugin.Media package: the phone's camera.
// Only what the app calls: CrossMedia.Current.Initialize(), IsCameraAvailable, IsTakePhotoSupported,
// TakePhotoAsync(StoreCameraMediaOptions) -> MediaFile (Path).
// "Taking a photo" writes a small valid blank JPEG (8x8, white) and returns its path.
//
// Settings:
//   PHONE_CAMERA (environment variable) - "none" means the phone has no camera (IsCameraAvailable
//     and IsTakePhotoSupported are false, TakePhotoAsync throws NotSupportedException); anything
//     else, or unset, means a working camera.
//   PHONE_MEDIA_DIR (environment variable) - the folder the photo is written to, under
//     options.Name. Default: <temp dir>/<options.Directory>.
//   CrossMedia.CameraAvailableOverride (static bool?, for tests) - when set, wins over PHONE_CAMERA.
//   CrossMedia.Current (static, settable) - replace the whole implementation.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public enum CameraDevice
    {
        Rear,
        Front
    }

    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full,
        Custom,
        MaxWidthHeight
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public CameraDevice DefaultCamera { get; set; } = CameraDevice.Rear;
        public bool AllowCropping { get; set; }
        public bool SaveToAlbum { get; set; }
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int CompressionQuality { get; set; } = 100;
    }

    public sealed class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public void Dispose()
        {
        }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public static class CrossMedia
    {
        private static IMedia _current;

        /// <summary>When not null, whether a camera exists, regardless of PHONE_CAMERA.</summary>
        public static bool? CameraAvailableOverride { get; set; }


        public static IMedia Current
        {
            get => _current ?? (_current = new BlankCamera());
            set => _current = value;
        }
    }

    internal sealed class BlankCamera : IMedia
    {
        // An 8x8 white greyscale baseline JPEG (made with Pillow, checked to decode).
        private static readonly byte[] BlankJpeg =
        {
            0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x10, 0x4A, 0x46, 0x49, 0x46, 0x00, 0x01, 0x01, 0x00, 0x00, 0x01,
            0x00, 0x01, 0x00, 0x00, 0xFF, 0xDB, 0x00, 0x43, 0x00, 0x10, 0x0B, 0x0C, 0x0E, 0x0C, 0x0A, 0x10,
            0x0E, 0x0D, 0x0E, 0x12, 0x11, 0x10, 0x13, 0x18, 0x28, 0x1A, 0x18, 0x16, 0x16, 0x18, 0x31, 0x23,
            0x25, 0x1D, 0x28, 0x3A, 0x33, 0x3D, 0x3C, 0x39, 0x33, 0x38, 0x37, 0x40, 0x48, 0x5C, 0x4E, 0x40,
            0x44, 0x57, 0x45, 0x37, 0x38, 0x50, 0x6D, 0x51, 0x57, 0x5F, 0x62, 0x67, 0x68, 0x67, 0x3E, 0x4D,
            0x71, 0x79, 0x70, 0x64, 0x78, 0x5C, 0x65, 0x67, 0x63, 0xFF, 0xC0, 0x00, 0x0B, 0x08, 0x00, 0x08,
            0x00, 0x08, 0x01, 0x01, 0x11, 0x00, 0xFF, 0xC4, 0x00, 0x14, 0x00, 0x01, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x07, 0xFF, 0xC4, 0x00, 0x14,
            0x10, 0x01, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0xFF, 0xDA, 0x00, 0x08, 0x01, 0x01, 0x00, 0x00, 0x3F, 0x00, 0x40, 0x7F, 0xFF, 0xD9,
        };

        public Task<bool> Initialize() => Task.FromResult(true);

        public bool IsCameraAvailable
        {
            get
            {
                if (CrossMedia.CameraAvailableOverride.HasValue) return CrossMedia.CameraAvailableOverride.Value;
                var value = (Environment.GetEnvironmentVariable("PHONE_CAMERA") ?? "").Trim();
                return !value.Equals("none", StringComparison.OrdinalIgnoreCase);
            }
        }

        public bool IsTakePhotoSupported => IsCameraAvailable;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            if (!IsCameraAvailable) throw new NotSupportedException("No camera available.");
            options = options ?? new StoreCameraMediaOptions();

            var folder = Environment.GetEnvironmentVariable("PHONE_MEDIA_DIR");
            if (string.IsNullOrWhiteSpace(folder))
                folder = Path.Combine(Path.GetTempPath(), options.Directory ?? "");
            Directory.CreateDirectory(folder);

            var name = string.IsNullOrWhiteSpace(options.Name)
                ? "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".jpg"
                : Path.GetFileName(options.Name);
            var path = Path.Combine(folder, name);
            File.WriteAllBytes(path, BlankJpeg);
            return Task.FromResult(new MediaFile(path));
        }
    }
}
