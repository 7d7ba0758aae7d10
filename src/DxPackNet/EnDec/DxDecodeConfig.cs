using System;
using System.Runtime.InteropServices;
using DxPackNet;


/// <summary>
/// Konfigurasi sesi untuk decoding frame
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal sealed class SessionConfig
{
    /// <summary>
    /// Versi struktur data
    /// </summary>
    public int Version;
    
    /// <summary>
    /// Flags
    /// </summary>
    public int Flags;

    /// <summary>
    /// Jumlah channel
    /// </summary>
    public int Channels;

    /// <summary>
    /// Offset
    /// </summary>
    public int Offset;

    /// <summary>
    /// Bitrate
    /// </summary>
    public int Bitrate;

    /// <summary>
    /// Reserved
    /// </summary>
    public int Reserved;

    /// <summary>
    /// Ukuran buffer
    /// </summary>
    public int BufferSize;

    /// <summary>
    /// Initialize
    /// </summary>
    internal SessionConfig()
    {
        this.Version = CodecApi.Native.Version;
        this.BufferSize = 512;
        this.Bitrate = 25;
        this.Reserved = 0;
        this.Offset = 0;
        this.Channels = 0;
        this.Flags = 0;
    }
}
