/*
 * Writes one uncompressed deflate block: header bits, padding to a byte boundary, a 16-bit length
 * and its complement, then raw input bytes.
 */
using System;

namespace Unity.IO.Compression
{
    internal class CopyEncoder
    {
        private const int PaddingSize = 5;
        private const int MaxUncompressedBlockSize = 65536;          // 64 K

        public CopyEncoder()
        {
        }

        public void GetBlock(DeflateInput input, OutputBuffer output, bool isFinal)
        {
            int count = 0;
            if (input != null)
            {
                // Write up to 64K - 5 bytes.
                count = Math.Min(input.Count, output.FreeBytes - PaddingSize - output.BitsInBuffer);
                // Caps the copy at 65536 - 5 = 65531 bytes, so the length fits the ushort written
                // below.
                if (count > (MaxUncompressedBlockSize - PaddingSize))
                {
                    count = MaxUncompressedBlockSize - PaddingSize;
                }
            }

            if (isFinal)
            {
                output.WriteBits(3, 1);
            }
            else
            {
                output.WriteBits(3, 0);
            }
            // Stored data must start on a byte boundary, so the leftover header bits are flushed
            // before the lengths.
            output.FlushBits();
            WriteLenNLen((ushort)count, output);

            if (input != null && count > 0)
            {
                output.WriteBytes(input.Buffer, input.StartIndex, count);
                input.ConsumeBytes(count);
            }
        }

        private void WriteLenNLen(ushort len, OutputBuffer output)
        {
            output.WriteUInt16(len);

            // For len 5 (0x0005) this writes 0xFFFA, letting a reader check the length.
            ushort notLen = (ushort)~len;
            output.WriteUInt16(notLen);
        }
    }
}
