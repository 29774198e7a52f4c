/*
 * Compresses a string with LZMA into an uppercase hex string and reverses it. Encoder writes the
 * coder properties, an 8-byte length and the compressed bytes, then hex-encodes the whole stream;
 * Decoder hex-decodes, reads the same header back and decompresses. Text passes through UTF-8 in
 * both directions.
 */
using System;
using System.IO;
using System.Text;

namespace Utility
{
    public class ZipHelper
    {
        /// <summary>
        /// The same encoder and decoder objects are reused by every call to Encoder and Decoder.
        /// </summary>
        private static SevenZip.Compression.LZMA.Encoder _encoder = new SevenZip.Compression.LZMA.Encoder();

        private static SevenZip.Compression.LZMA.Decoder _decoder = new SevenZip.Compression.LZMA.Decoder();

        /// <summary>
        /// 压缩 
        /// </summary>
        public static string Encoder(string str)
        {
            byte[] bt = Encoding.UTF8.GetBytes(str);
            using (MemoryStream ms = new MemoryStream(bt))
            {
                using (MemoryStream encodedStream = new MemoryStream())
                {
                    // Output layout is the properties block, then the uncompressed byte count as 8
                    // bytes, then the compressed data; Decoder reads exactly these fields in this
                    // order.
                    _encoder.WriteCoderProperties(encodedStream);
                    // The length counts UTF-8 bytes, not characters: "abc" gives 3.
                    encodedStream.Write(BitConverter.GetBytes(ms.Length), 0, 8);
                    _encoder.Code(ms, encodedStream, ms.Length, -1, null);
                    str = byteToHexStr(encodedStream.ToArray());
                }
            }
            return str;
        }
        /// <summary>
        /// 解压缩
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Decoder(string str)
        {
            byte[] properties = new byte[5];
            byte[] bt = hexStrToByteArray(str);
            MemoryStream encodedStream = new MemoryStream(bt);
            MemoryStream decompressedStream = new MemoryStream();
            // The first 5 bytes must be the properties block that Encoder writes first.
            if (encodedStream.Read(properties, 0, 5) != 5) throw (new Exception("input .lzma is too short"));
            _decoder.SetDecoderProperties(properties);

            long outSize = 0;
            // Rebuilds the 8-byte length least significant byte first: bytes 03 00 00 00 00 00 00
            // 00 give 3.
            for (int i = 0; i < 8; i++)
            {
                int v = encodedStream.ReadByte();
                if (v < 0) throw (new Exception("Can't Read 1"));
                outSize |= ((long)(byte)v) << (8 * i);
            }
            // Everything left after the 13 header bytes is taken as compressed data.
            long compressedSize = encodedStream.Length - encodedStream.Position;

            _decoder.Code(encodedStream, decompressedStream, compressedSize, outSize, null);
            str = Encoding.UTF8.GetString(decompressedStream.ToArray());
            decompressedStream.Close();
            return str;
        }

        /// <summary>
        /// Two uppercase hex digits per byte, so 0x0A becomes "0A"; a null array gives an empty
        /// string.
        /// </summary>
        private static string byteToHexStr(byte[] bytes)
        {
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    returnStr += bytes[i].ToString("X2");
                }
            }
            return returnStr;
        }

        private static byte[] hexStrToByteArray(string hexString)
        {
            // Spaces are removed first, so "0A 1B" reads as "0A1B"; an odd length then fails with
            // ArgumentException, and a non-hex pair makes Convert.ToByte throw FormatException.
            hexString = hexString.Replace(" ", "");
            if ((hexString.Length % 2) != 0) throw new ArgumentException("十六进制字符串长度不对");
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2).Trim(), 16);
            return returnBytes;
        }
    }
}
