using System;
using System.Runtime.InteropServices;

namespace DxPackNet.Video
{
    /// <summary>
    /// Tipe media DirectShow (AM_MEDIA_TYPE)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal sealed class MediaTypeInfo
    {
        /// <summary>
        /// Field order and sizes must match AM_MEDIA_TYPE. Being a class, it is passed to native
        /// code as a pointer.
        /// </summary>
        public Guid majortype;
        public Guid subtype;
        /// <summary>
        /// Marshaled as a 4-byte BOOL to match the native field size.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool fixedSizeSamples;
        [MarshalAs(UnmanagedType.Bool)]
        public bool temporalCompression;
        public int sampleSize;
        public Guid formattype;
        public IntPtr unkPtr;
        /// <summary>
        /// formatSize is the byte count of the block that ptrFormatType points to.
        /// </summary>
        public int formatSize;
        public IntPtr ptrFormatType;
    }

    /// <summary>
    /// Header bitmap (BITMAPINFOHEADER)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct BitmapInfoHeader
    {
        /// <summary>
        /// Size holds the header's own size, 40 bytes for these fields.
        /// </summary>
        public int Size;
        public int Width;
        /// <summary>
        /// A positive Height marks a bottom-up bitmap, and a negative one a top-down bitmap.
        /// </summary>
        public int Height;
        /// <summary>
        /// Planes and BitCount are 16-bit to match their WORD fields.
        /// </summary>
        public short Planes;
        public short BitCount;
        public int Compression;
        public int SizeImage;
        public int XPelsPerMeter;
        public int YPelsPerMeter;
        public int ClrUsed;
        public int ClrImportant;
    }

    /// <summary>
    /// Persegi (RECT)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct DxRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    /// <summary>
    /// Satu warna palet (RGBQUAD)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct PaletteEntry
    {
        /// <summary>
        /// Bytes are laid out blue, green, red, not in RGB order.
        /// </summary>
        public byte Blue;
        public byte Green;
        public byte Red;
        public byte Reserved;
    }

    /// <summary>
    /// Posisi kursor di layar (POINT)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct CursorPosition
    {
        public int X;
        public int Y;
    }

    /// <summary>
    /// Arah pin
    /// </summary>
    internal enum PinDirection
    {
        Input,
        Output
    }

    /// <summary>
    /// Konteks pembuatan objek COM (CLSCTX)
    /// </summary>
    [Flags]
    internal enum ClassContext
    {
        /// <summary>
        /// Flags combine, so InprocServer | InprocHandler gives 3.
        /// </summary>
        InprocServer = 0x1,
        InprocHandler = 0x2
    }

    /// <summary>
    /// Kode event dari graph
    /// </summary>
    internal enum FilterEvent
    {
        Complete = 0x01,
        UserAbort = 0x02,
        ErrorAbort = 0x03
    }

    /// <summary>
    /// Protokol sink jaringan (WMT_NET_PROTOCOL)
    /// </summary>
    internal enum NetworkProtocol
    {
        HTTP = 0
    }

    /// <summary>
    /// Index profile sistem Windows Media di MediaConstants.CategoryList
    /// </summary>
    internal enum MediaTypeIndex
    {
        /// <summary>
        /// Values are positions in MediaConstants.CategoryList: V80_255VideoPDA is 0 and
        /// V80_256Video is 8, the entry starting BBC75500. Both lists have 15 entries and must keep
        /// the same order. Unknown lies outside the array.
        /// </summary>
        Unknown = -1,
        V80_255VideoPDA,
        V80_150VideoPDA,
        V80_28856VideoMBR,
        V80_100768VideoMBR,
        V80_288100VideoMBR,
        V80_288Video,
        V80_56Video,
        V80_100Video,
        V80_256Video,
        V80_384Video,
        V80_768Video,
        V80_700NTSCVideo,
        V80_1400NTSCVideo,
        V80_384PALVideo,
        V80_700PALVideo
    }

    /// <summary>
    /// Kategori pin
    /// </summary>
    internal enum DxPinCategoryEnum
    {
        Capture,
        Preview
    }

    /// <summary>
    /// Tipe media utama
    /// </summary>
    internal enum DxMediaTypeEnum
    {
        /// <summary>
        /// None is 0, so a default-initialised value is None, which has no MediaTypes entry.
        /// </summary>
        None,
        Video
    }

    /// <summary>
    /// Sub tipe media
    /// </summary>
    internal enum DxMediaSubTypeEnum
    {
        RGB24
    }

    /// <summary>
    /// Tipe format media
    /// </summary>
    internal enum DxFormatTypeEnum
    {
        VideoInfo,
        VideoInfo2
    }
}
