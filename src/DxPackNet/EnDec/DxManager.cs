using System;
using System.Runtime.InteropServices;
using DxPackNet;
using DxPackNet.EnDec;

/// <summary>
/// Kelas API codec
/// </summary>
internal sealed class CodecApi
{
    public static OpenDelegate Open;
    public static DecodeFrameDelegate DecodeFrame;
    public static EncodeFrameDelegate EncodeFrame;
    public static EncodeDelegate Encode;
    public static DecodeDelegate Decode;
    public static CloseDelegate Close;
    public static ResetDelegate Reset;

    /// <summary>
    /// Library native
    /// </summary>
    public static readonly NativeLibrary Native = new NativeLibrary();

    /// <summary>
    /// Membuat encoder dan mengembalikan context encoding
    /// </summary>
    /// <param name="Config">Konfigurasi encoder</param>
    /// <returns>Context encoder</returns>
    public static EncoderSession CreateEncoder(XEncodeConfig Config)
    {
        int err;
        EncoderSession contextMpegEncoder;
        
        err = Encode.Invoke(Config);
        if (err != 0)
        {
            throw new ApplicationException("Failed to open encoder, Error = " + err);
        }

        contextMpegEncoder = new EncoderSession();
        contextMpegEncoder.Config = Config;
        contextMpegEncoder.Handle = Config._hContext;
        
        return contextMpegEncoder;
    }

    /// <summary>
    /// Membuat decoder dan mengembalikan context decoding
    /// </summary>
    /// <param name="decInfo">Decoder informasi</param>
    /// <returns>Context decoder</returns>
    public static DecoderSession CreateDecoder(XDecodeConfig decInfo)
    {
        int err;
        DecoderSession contextMpegDecoder;

        err = Decode.Invoke(decInfo);
        if (err != 0)
        {
            throw new ApplicationException("Failed to open encoder, Error = " + err);
        }

        contextMpegDecoder = new DecoderSession();
        contextMpegDecoder.Config = decInfo;
        contextMpegDecoder.Handle = decInfo._hDecode;

        return contextMpegDecoder;
    }

    /// <summary>
    /// Delegate function untuk membuka decoder
    /// </summary>
    /// <param name="Config">Decoder</param>
    /// <returns>Mengembalikan 0 jika berhasil atau nilai lain bila terjadi Error</returns>
    public delegate int DecodeDelegate(XDecodeConfig Config);

    /// <summary>
    /// Delegate function untuk membuka encoder
    /// </summary>
    /// <param name="Config">Encoder</param>
    /// <returns>Mengembalikan 0 jika berhasil atau nilai lain bila terjadi Error</returns>
    public delegate int EncodeDelegate(XEncodeConfig Config);

    /// <summary>
    /// Delegate function untuk encoding frame
    /// </summary>
    /// <param name="hnd">IntPtr Handle</param>
    /// <param name="encInfo">Encoder informasi</param>
    /// <param name="buffer">Data buffer</param>
    /// <param name="length">Panjang buffer</param>
    /// <param name="frameBuffer">Frame buffer</param>
    public delegate int EncodeFrameDelegate(IntPtr hnd, SessionHeader encInfo, byte[] buffer, int length, byte[] frameBuffer);

    /// <summary>
    /// Delegate function untuk menutup context
    /// </summary>
    public delegate void CloseDelegate(IntPtr hnd);

    /// <summary>
    /// Delegate function untuk decoding frame
    /// </summary>
    /// <param name="hnd">IntPtr Handle</param>
    /// <param name="decInfo">Decoder informasi</param>
    /// <param name="buffer">Data buffer</param>
    /// <param name="length">Panjang buffer</param>
    /// <param name="frameBuffer">Frame buffer</param>
    public delegate int DecodeFrameDelegate(IntPtr hnd, SessionConfig decInfo, byte[] buffer, int length, byte[] frameBuffer);

    /// <summary>
    /// Delegate function untuk reset
    /// </summary>
    public delegate void ResetDelegate();

    /// <summary>
    /// Delegate function untuk membuka library
    /// </summary>
    public delegate int OpenDelegate(EncodeOptions options);
}
