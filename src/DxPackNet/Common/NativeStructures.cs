using System.Runtime.InteropServices;

namespace DxPackNet.Common
{
    /// <summary>
    /// Info stream AVI (AVISTREAMINFOA), belum dipakai
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal sealed class AviStreamInfoA
    {
    }

    /// <summary>
    /// Opsi kompresi AVI lewat referensi, belum dipakai
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal sealed class RefAviCompressOptions
    {
    }

    /// <summary>
    /// Opsi kompresi AVI (AVICOMPRESSOPTIONS), belum dipakai
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal sealed class AviCompressOptions
    {
    }

    /// <summary>
    /// Format untuk codec video, belum dipakai
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal sealed class VideoCodecOptions
    {
    }

    /// <summary>
    /// Header buffer untuk codec video, belum dipakai
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal sealed class VideoCodecState
    {
    }
}
