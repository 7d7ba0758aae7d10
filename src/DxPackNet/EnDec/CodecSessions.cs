using System;
using System.Runtime.InteropServices;

namespace DxPackNet.EnDec
{
    /// <summary>
    /// Konfigurasi untuk membuka encoder
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal sealed class XEncodeConfig
    {
        /// <summary>
        /// Versi struktur data
        /// </summary>
        public int Version;

        /// <summary>
        /// Handle encoder, diisi saat encoder dibuka
        /// </summary>
        public IntPtr _hContext;

        /// <summary>
        /// Initialize
        /// </summary>
        internal XEncodeConfig()
        {
            Version = CodecApi.Native.Version;
        }
    }

    /// <summary>
    /// Konfigurasi untuk membuka decoder
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal sealed class XDecodeConfig
    {
        /// <summary>
        /// Versi struktur data
        /// </summary>
        public int Version;

        /// <summary>
        /// Handle decoder, diisi saat decoder dibuka
        /// </summary>
        public IntPtr _hDecode;

        /// <summary>
        /// Initialize
        /// </summary>
        internal XDecodeConfig()
        {
            Version = CodecApi.Native.Version;
        }
    }

    /// <summary>
    /// Sesi encoder
    /// </summary>
    internal sealed class EncoderSession : NativeResource
    {
        public XEncodeConfig Config;
    }

    /// <summary>
    /// Sesi decoder
    /// </summary>
    internal sealed class DecoderSession : NativeResource
    {
        public XDecodeConfig Config;
    }
}
