/*
 * Stand-in for the LZMA SDK's SevenZip.Compression.LZMA.Encoder and Decoder, which no registry
 * serves. Only the members Utility.ZipHelper calls; the work is handed on to SharpCompress.
 */
using SharpCompress.Compressors.LZMA;
using System.IO;

namespace SevenZip.Compression.LZMA
{
    public class Encoder
    {
        public void WriteCoderProperties(Stream outStream)
        {
            using (LzmaStream lzma = new LzmaStream(new LzmaEncoderProperties(), false, new MemoryStream()))
            {
                outStream.Write(lzma.Properties, 0, lzma.Properties.Length);
            }
        }

        /// <summary>
        /// The LZMA SDK's Encoder.Code reports to a non-null progress through SetProgress; this
        /// stub ignores progress.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, object progress)
        {
            using (LzmaStream lzma = new LzmaStream(new LzmaEncoderProperties(), false, outStream))
            {
                inStream.CopyTo(lzma);
            }
        }
    }

    public class Decoder
    {
        private byte[] properties;

        public void SetDecoderProperties(byte[] properties)
        {
            this.properties = properties;
        }

        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, object progress)
        {
            using (LzmaStream lzma = new LzmaStream(properties, inStream, inSize, outSize))
            {
                lzma.CopyTo(outStream);
            }
        }
    }
}
