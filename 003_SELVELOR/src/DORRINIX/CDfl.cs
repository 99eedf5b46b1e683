using System;
using System.IO;
using System.IO.Compression;

namespace DORRINIX
{
    /// <summary>
    /// Deflate for PDF streams. A FlateDecode stream is a zlib stream: a 2-byte header, the raw
    /// deflate data and the Adler-32 of the input, most significant byte first.
    /// </summary>
    internal class CDfl : COp
    {
        internal CDfl(PDFPdn Pdn) : base(Pdn)
        {
        }

        /// <summary>
        /// Compresses the first InLen bytes of InBuf; pOutLen gets the compressed length. HiComp
        /// asks for the best compression, otherwise the fastest. The returned array has 32 spare
        /// bytes past pOutLen, since callers encrypt it in place and AES adds up to 32.
        /// </summary>
        internal byte[] SsDeflate(byte[] InBuf, int InLen, out int pOutLen, bool HiComp)
        {
            MemoryStream ms = new MemoryStream();
            // CMF 0x78: deflate with a 32K window; FLG carries the level and makes the pair a
            // multiple of 31.
            ms.WriteByte(0x78);
            ms.WriteByte(HiComp ? (byte)0xDA : (byte)0x01);
            using (DeflateStream ds = new DeflateStream(ms, HiComp ? CompressionLevel.Optimal : CompressionLevel.Fastest, true))
            {
                ds.Write(InBuf, 0, InLen);
            }
            // DeflateStream writes no block for empty input; zlib needs the empty final block
            // (fixed codes, end of block).
            if (ms.Length == 2)
            {
                ms.WriteByte(0x03);
                ms.WriteByte(0x00);
            }
            uint adler = Adler32(InBuf, InLen);
            ms.WriteByte((byte)(adler >> 24));
            ms.WriteByte((byte)(adler >> 16));
            ms.WriteByte((byte)(adler >> 8));
            ms.WriteByte((byte)adler);

            pOutLen = (int)ms.Length;
            byte[] OutBuf = new byte[pOutLen + 32];
            Array.Copy(ms.GetBuffer(), OutBuf, pOutLen);
            return OutBuf;
        }

        /// <summary>
        /// Same for buffers held as chars, one byte per char (the low 8 bits).
        /// </summary>
        internal char[] SsDeflate(char[] InBuf, int InLen, out int pOutLen, bool HiComp)
        {
            byte[] bytes = new byte[InLen];
            for (int i = 0; i < InLen; i++) bytes[i] = (byte)InBuf[i];
            byte[] OutBytes = SsDeflate(bytes, InLen, out pOutLen, HiComp);
            char[] OutBuf = new char[OutBytes.Length];
            for (int i = 0; i < OutBytes.Length; i++) OutBuf[i] = (char)OutBytes[i];
            return OutBuf;
        }

        internal static uint Adler32(byte[] data, int len)
        {
            uint a = 1, b = 0;
            for (int i = 0; i < len; i++)
            {
                a = (a + data[i]) % 65521;
                b = (b + a) % 65521;
            }
            return (b << 16) | a;
        }
    }
}
