using System;

namespace Unity.IO.Compression
{
    /// <summary>
    /// Writes deflate output into a byte array: bits are packed least significant first, as deflate
    /// orders them, and whole bytes go out as soon as they are complete, so fewer than 8 bits wait.
    /// </summary>
    internal class OutputBuffer
    {
        private readonly byte[] m_buffer;
        private int m_pos;
        private uint m_bitBuf;
        private int m_bitCount;

        /// <summary>
        /// Output goes into buffer from its start.
        /// </summary>
        public OutputBuffer(byte[] buffer)
        {
            m_buffer = buffer;
        }

        /// <summary>
        /// The number of complete bytes written so far.
        /// </summary>
        public int BytesWritten
        {
            get { return m_pos; }
        }

        /// <summary>
        /// The room left in the buffer, in bytes.
        /// </summary>
        public int FreeBytes
        {
            get { return m_buffer.Length - m_pos; }
        }

        /// <summary>
        /// The bytes that the bits still waiting will take once flushed (0 or 1).
        /// </summary>
        public int BitsInBuffer
        {
            get { return (m_bitCount + 7) / 8; }
        }

        /// <summary>
        /// Writes the low n bits of bits (n from 0 to 16), least significant first.
        /// </summary>
        public void WriteBits(int n, int bits)
        {
            m_bitBuf |= ((uint)bits & ((1u << n) - 1)) << m_bitCount;
            m_bitCount += n;
            while (m_bitCount >= 8)
            {
                m_buffer[m_pos++] = (byte)m_bitBuf;
                m_bitBuf >>= 8;
                m_bitCount -= 8;
            }
        }

        /// <summary>
        /// Pads the waiting bits with zeros up to a byte boundary and writes them.
        /// </summary>
        public void FlushBits()
        {
            if (m_bitCount > 0)
                WriteBits(8 - m_bitCount, 0);
        }

        /// <summary>
        /// Writes a 16-bit value, low byte first.
        /// </summary>
        public void WriteUInt16(ushort value)
        {
            WriteBits(16, value);
        }

        /// <summary>
        /// Writes count bytes of b from offset; on a byte boundary they are copied as they are.
        /// </summary>
        public void WriteBytes(byte[] b, int offset, int count)
        {
            if (m_bitCount == 0)
            {
                Buffer.BlockCopy(b, offset, m_buffer, m_pos, count);
                m_pos += count;
                return;
            }
            for (int i = 0; i < count; i++)
                WriteBits(8, b[offset + i]);
        }
    }
}
