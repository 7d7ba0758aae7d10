using System;
using System.Linq;
using DxPackNet.EnDec;

namespace DxPackNet.Example
{
    /// <summary>
    /// Contoh: daftar device video, lalu encode dan decode satu frame lewat CodecApi
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Kategori device input video DirectShow
        /// </summary>
        private static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");

        private static void Main()
        {
            DxList<VideoDevice> devices = VideoDevice.EnumerateDevices(VideoInputDevice);
            if (devices == null || devices.Count == 0)
            {
                Console.WriteLine("Video devices: none");
            }
            else
            {
                foreach (VideoDevice device in devices)
                {
                    Console.WriteLine("Video device: " + device.DeviceName);
                    device.Dispose();
                }
            }

            // Frame RGB24 buatan, 64 x 16 piksel
            byte[] frame = new byte[64 * 16 * 3];
            for (int i = 0; i < frame.Length; i++)
            {
                frame[i] = (byte)(i % 192);
            }

            SessionHeader header = new SessionHeader();
            header.BufferSize = frame.Length;
            SessionConfig config = new SessionConfig();
            config.BufferSize = frame.Length;
            byte[] encoded = new byte[frame.Length];
            byte[] decoded = new byte[frame.Length];

            using (EncoderSession encoder = CodecApi.CreateEncoder(new XEncodeConfig()))
            using (DecoderSession decoder = CodecApi.CreateDecoder(new XDecodeConfig()))
            {
                int encodedLength = CodecApi.EncodeFrame(encoder.Handle, header, frame, frame.Length, encoded);
                int decodedLength = CodecApi.DecodeFrame(decoder.Handle, config, encoded, encodedLength, decoded);
                Console.WriteLine("Frame: " + frame.Length + " bytes, encoded: " + encodedLength + " bytes");
                Console.WriteLine("Decoded: " + decodedLength + " bytes, whole: " + (decodedLength == frame.Length && decoded.SequenceEqual(frame)));
            }
        }
    }
}
