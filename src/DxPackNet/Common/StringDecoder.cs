using System.Collections.Generic;

namespace DxPackNet.Common
{
    /// <summary>
    /// Tabel string yang dipakai lewat id: nama library, nama fungsi ekspor dan pesan error
    /// </summary>
    internal static class StringDecoder
    {
        /// <summary>
        /// Ids are arbitrary keys, not indexes, and their order means nothing. A duplicate id makes
        /// the type initializer throw on first use. Names ending in "A" are ANSI exports. Messages
        /// ending in "Error = " or in a space are prefixes that get a code or more text appended.
        /// </summary>
        private static readonly Dictionary<int, string> Strings = new Dictionary<int, string>
        {
            { 2137374854, "avifil32.dll" },
            { 2137374901, "AVIFileInit" },
            { 2137374883, "AVIFileExit" },
            { 2137374929, "AVIFileOpenA" },
            { 2137374924, "AVIFileCreateStreamA" },
            { 2137374947, "AVIStreamSetFormat" },
            { 2137375000, "AVIStreamReadFormat" },
            { 2137375038, "AVIStreamWrite" },
            { 2137375019, "AVIStreamRelease" },
            { 2137375042, "AVIFileRelease" },
            { 2137375103, "AVIFileGetStream" },
            { 2137375126, "CreateEditableStream" },
            { 2137375117, "AVISaveVA" },
            { 2137375164, "AVISaveOptions" },
            { 2137375145, "AVIMakeCompressedStream" },
            { 2137375179, "gdi32.dll" },
            { 2137375227, "CreateDCA" },
            { 2137375211, "CreateCompatibleDC" },
            { 2137376256, "CreateCompatibleBitmap" },
            { 2137376293, "SetDIBits" },
            { 2137376341, "CreateDIBSection" },
            { 2137376332, "DeleteObject" },
            { 2137376379, "SelectObject" },
            { 2137376406, "BitBlt" },
            { 2137376411, "DeleteDC" },
            { 2137376394, "user32.dll" },
            { 2137376443, "GetSystemMetrics" },
            { 2137376466, "GetWindowDC" },
            { 2137376454, "ReleaseDC" },
            { 2137376502, "GetCursorInfo" },
            { 2137376660, "wmvcore.dll" },
            { 2137376642, "WMCreateWriterNetworkSink" },
            { 2137376482, "winmm.dll" },
            { 2137376530, "waveInOpen" },
            { 2137376515, "waveInPrepareHeader" },
            { 2137376569, "waveInAddBuffer" },
            { 2137376595, "waveInStop" },
            { 2137376577, "waveInClose" },
            { 2137376638, "mmioStringToFOURCCA" },
            { 2137376674, "Failed to get the desktop window DC" },
            { 2137376729, "Failed to create a compatible DC" },
            { 2137376767, "Failed to create the DIB section" },
            { 2137377360, "AsfWriter " },
            { 2137377356, "Failed to get the current profile, Error = " },
            { 2137377390, "Failed to configure the profile, Error = " },
            { 2137377408, "Failed to get the file name, Error = " },
            { 2137377440, "Failed to set the file name, Error = " }
        };

        /// <summary>
        /// Mengembalikan string dari id
        /// </summary>
        public static string GetString(int id)
        {
            // An unknown id throws KeyNotFoundException instead of returning null.
            return Strings[id];
        }
    }
}
