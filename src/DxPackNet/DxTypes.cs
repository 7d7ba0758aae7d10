using System.Collections.Generic;
using System.Drawing;
using DxPackNet.Common;

namespace DxPackNet
{
    /// <summary>
    /// List objek DxPackNet
    /// </summary>
    internal sealed class DxList<T> : List<T>
    {
    }

    /// <summary>
    /// Device video
    /// </summary>
    internal interface IDxDevice
    {
        string DeviceName { get; }
    }

    /// <summary>
    /// Capture layar desktop
    /// </summary>
    internal interface IDxDesktopCapture
    {
        int DisplayWidth { get; }

        int DisplayHeight { get; }

        int GetBitmapBuffer(byte[] Buf);

        Bitmap GetBitmap();

        Bitmap BitmapFromBuffer(byte[] Buf);
    }

    /// <summary>
    /// Library codec native, mengikat fungsi-fungsi CodecApi
    /// </summary>
    internal sealed class NativeLibrary
    {
        /// <summary>
        /// Versi struktur data library codec
        /// </summary>
        public readonly int Version = 0x0100;

        /// <summary>
        /// Memuat library codec dan mengisi delegate CodecApi
        /// </summary>
        public NativeLibrary()
        {
            // Every export is required. The first missing one throws EntryPointNotFoundException,
            // and so does dxOpen when dxcodec cannot be loaded at all. Delegates assigned before
            // that point stay set on CodecApi, and later ones are left unchanged.
            NativeLibraryLoader loader = new NativeLibraryLoader("dxcodec.dll");
            CodecApi.Open = loader.GetFunction<CodecApi.OpenDelegate>("dxOpen", true);
            CodecApi.Encode = loader.GetFunction<CodecApi.EncodeDelegate>("dxEncode", true);
            CodecApi.Decode = loader.GetFunction<CodecApi.DecodeDelegate>("dxDecode", true);
            CodecApi.EncodeFrame = loader.GetFunction<CodecApi.EncodeFrameDelegate>("dxEncodeFrame", true);
            CodecApi.DecodeFrame = loader.GetFunction<CodecApi.DecodeFrameDelegate>("dxDecodeFrame", true);
            CodecApi.Close = loader.GetFunction<CodecApi.CloseDelegate>("dxClose", true);
            CodecApi.Reset = loader.GetFunction<CodecApi.ResetDelegate>("dxReset", true);
        }
    }
}
