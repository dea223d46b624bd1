using System;

namespace Unity.IO.Compression
{
    /// <summary>
    /// The input of a deflate encoder: Count bytes of Buffer from StartIndex still to be encoded.
    /// </summary>
    internal class DeflateInput
    {
        public byte[] Buffer { get; set; }
        public int StartIndex { get; set; }
        public int Count { get; set; }

        /// <summary>
        /// Marks the first n bytes as encoded.
        /// </summary>
        public void ConsumeBytes(int n)
        {
            if (n < 0 || n > Count)
                throw new ArgumentOutOfRangeException("n", n, "Cannot consume more bytes than remain.");
            StartIndex += n;
            Count -= n;
        }
    }
}
