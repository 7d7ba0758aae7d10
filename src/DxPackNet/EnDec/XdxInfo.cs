using System;
using System.Runtime.InteropServices;
using DxPackNet;

/// <summary>
/// Header sesi untuk encoding frame
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal sealed class SessionHeader
{
    /// <summary>
    /// Versi dari library codec
    /// </summary>
    public int Version;

    /// <summary>
    /// Flags
    /// </summary>
    public int Flags;

    /// <summary>
    /// Ukuran buffer
    /// </summary>
    public int BufferSize;

    /// <summary>
    /// Initialize
    /// </summary>
    internal SessionHeader()
    {
        Version = CodecApi.Native.Version;
        Flags = 0;
        BufferSize = 512;
    }
}
