using System;
using System.IO;

namespace Chronos.Stubs
{
    /// <summary>
    /// Stand-in for the phone's IPlatformHelper (not a device): photos are files in the folder given
    /// to the constructor, the OS and version come from the running system and the assembly.
    /// </summary>
    public class PlatformHelper : IPlatformHelper
    {
        readonly string _folder;
        static readonly TimeZoneInfo WestEurope = TimeZoneInfo.FindSystemTimeZoneById("Europe/Paris");

        /// <summary>
        /// The language the phone is set to; French unless set.
        /// </summary>
        public Languages Language { get; set; } = Languages.fr;

        public PlatformHelper(string folder)
        {
            _folder = folder;
            Directory.CreateDirectory(folder);
        }

        public string GetOS()
        {
            return Environment.OSVersion.Platform.ToString();
        }

        public string GetVersionName()
        {
            return typeof(App).Assembly.GetName().Version.ToString();
        }

        public Languages GetCurrentLang()
        {
            return Language;
        }

        public DateTime GetWestEuropeTime(DateTime date)
        {
            return TimeZoneInfo.ConvertTime(date, WestEurope);
        }

        public DateTime GetLocalTime(DateTime date)
        {
            return TimeZoneInfo.ConvertTime(date, WestEurope, TimeZoneInfo.Local);
        }

        public SaveLocalImageResponse SaveImageToLocalStorage(byte[] data, string imageName)
        {
            var path = Path.Combine(_folder, imageName);
            File.WriteAllBytes(path, data);
            return new SaveLocalImageResponse { Success = true, LocalPath = path };
        }

        public byte[] GetImageData(string imageName)
        {
            return File.Exists(imageName) ? File.ReadAllBytes(imageName) : null;
        }

        public void RemoveFileAtPath(string imageLocalPath)
        {
            File.Delete(imageLocalPath);
        }
    }
}
