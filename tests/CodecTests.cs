using System;
using DxPackNet.EnDec;
using Xunit;

namespace DxPackNet.Tests
{
    public class CodecTests
    {
        /// <summary>
        /// Frame buatan: beberapa baris dengan gradasi yang sama
        /// </summary>
        private static byte[] MakeFrame()
        {
            // Eight rows of 96 bytes, each counting 0 to 95, so the 768-byte frame repeats and can
            // compress.
            byte[] frame = new byte[8 * 96];
            for (int i = 0; i < frame.Length; i++)
            {
                frame[i] = (byte)(i % 96);
            }
            return frame;
        }

        private static byte[] Encode(byte[] frame)
        {
            SessionHeader header = new SessionHeader();
            header.BufferSize = frame.Length;
            // The output starts at input size, and Array.Resize trims it to the returned length. A
            // negative return would make Resize throw.
            byte[] packed = new byte[frame.Length];
            using (EncoderSession encoder = CodecApi.CreateEncoder(new XEncodeConfig()))
            {
                Array.Resize(ref packed, CodecApi.EncodeFrame(encoder.Handle, header, frame, frame.Length, packed));
            }
            return packed;
        }

        [Fact]
        public void EncodeFrameCompressesUntilTheSessionIsDisposed()
        {
            byte[] frame = MakeFrame();
            SessionHeader header = new SessionHeader();
            header.BufferSize = frame.Length;
            EncoderSession encoder = CodecApi.CreateEncoder(new XEncodeConfig());
            // The compressed size must fall between 1 and 767 bytes for the 768-byte frame.
            Assert.InRange(CodecApi.EncodeFrame(encoder.Handle, header, frame, frame.Length, new byte[frame.Length]), 1, frame.Length - 1);

            encoder.Dispose();
            // After Dispose the same handle must give a negative result.
            Assert.True(CodecApi.EncodeFrame(encoder.Handle, header, frame, frame.Length, new byte[frame.Length]) < 0);
        }

        [Fact]
        public void DecodeFrameGivesBackTheEncodedFrame()
        {
            byte[] frame = MakeFrame();
            byte[] packed = Encode(frame);
            SessionConfig config = new SessionConfig();
            config.BufferSize = frame.Length;
            byte[] unpacked = new byte[frame.Length];
            using (DecoderSession decoder = CodecApi.CreateDecoder(new XDecodeConfig()))
            {
                Assert.Equal(frame.Length, CodecApi.DecodeFrame(decoder.Handle, config, packed, packed.Length, unpacked));
            }
            Assert.Equal(frame, unpacked);
        }

        [Fact]
        public void CreateEncoderRefusesAConfigOfAnotherVersion()
        {
            XEncodeConfig config = new XEncodeConfig();
            // Any Version other than Native.Version is refused. The open fails with -2 and leaves
            // _hContext at zero.
            config.Version = CodecApi.Native.Version + 1;
            ApplicationException error = Assert.Throws<ApplicationException>(() => CodecApi.CreateEncoder(config));
            Assert.Equal("Failed to open encoder, Error = -2", error.Message);
            Assert.Equal(IntPtr.Zero, config._hContext);
        }
    }
}
