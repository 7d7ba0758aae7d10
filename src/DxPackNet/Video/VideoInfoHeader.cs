/*
 * Sequential-layout classes that mirror the DirectShow video format blocks, so the field order
 * must stay as shown for marshaling. The second version inserts interlace, copy-protection,
 * aspect-ratio and control fields before the bitmap header.
 */
using System.Runtime.InteropServices;
using DxPackNet.Video;

/// <summary>
/// Struktur format video
/// </summary>
[StructLayout(LayoutKind.Sequential)]
[ComVisible(false)]
internal sealed class VideoInfoHeader
{
    public DxRect SourceRect;
    public DxRect TargetRect;
    public int BitRate;
    public int BitErrorRate;
    /// <summary>
    /// Measured in 100-nanosecond units, so 333333 is about 30 frames per second.
    /// </summary>
    public long AvgTimePerFrame;
    public BitmapInfoHeader BitmapInfo;
}

/// <summary>
/// Struktur format video versi 2
/// </summary>
[StructLayout(LayoutKind.Sequential)]
[ComVisible(false)]
internal sealed class VideoInfoHeader2
{
    public DxRect SourceRect;
    public DxRect TargetRect;
    public int BitRate;
    public int BitErrorRate;
    public long AvgTimePerFrame;
    public int InterlaceFlags;
    public int CopyProtectFlags;
    public int PictAspectRatioX;
    public int PictAspectRatioY;
    public int ControlFlags;
    public int Reserved;
    public BitmapInfoHeader BitmapInfo;
}
