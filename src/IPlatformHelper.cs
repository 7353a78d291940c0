/*
 * Declares device services: the OS and version names, the current language, conversion of dates
 * between time zones, and saving, reading and deleting image files in local storage.
 */
using System;

namespace Chronos
{
    public interface IPlatformHelper
    {
        string GetOS();
        string GetVersionName();
        Languages GetCurrentLang();
        DateTime GetWestEuropeTime(DateTime date);
        DateTime GetLocalTime(DateTime date);

        SaveLocalImageResponse SaveImageToLocalStorage(byte[] data, string imageName);

        byte[] GetImageData(string imageName);

        void RemoveFileAtPath(string imageLocalPath);
        

    }
}
