/*
 * Wraps GZip compression with a 4-byte length prefix. Compress writes the uncompressed length in
 * the machine's byte order, then the GZip data. Decompress reads that prefix and reads exactly
 * that many bytes back, so the two work as a pair.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace core.models
{
    public class Compressor
    {
        public static byte[] Compress(byte[] buffer,
            CompressionLevel level = CompressionLevel.Optimal)
        {
            var output = new MemoryStream();
            // leaveOpen keeps output readable after the GZip stream is disposed, and disposing it
            // flushes the GZip trailer.
            using (var stream = new GZipStream(output, level, leaveOpen: true))
                stream.Write(buffer, 0, buffer.Length);

            output.Position = 0;
            var data = new byte[output.Length];
            output.Read(data, 0, data.Length);

            // Example: 1000 input bytes that compress to 120 yield 124 bytes, with the first four
            // holding 1000.
            var combined = new byte[data.Length + 4];
            Buffer.BlockCopy(data, 0, combined, 4, data.Length);
            Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, combined, 0, 4);
            return combined;
        }

        public static byte[] Decompress(byte[] gzBuffer)
        {
            if (gzBuffer == null || gzBuffer.Length < 4)
                throw new InvalidDataException("Compressed data is missing its length prefix.");

            var output = new MemoryStream();
            var originalLength = BitConverter.ToInt32(gzBuffer, 0);
            if (originalLength < 0)
                throw new InvalidDataException("Compressed data has an invalid length prefix.");
            output.Write(gzBuffer, 4, gzBuffer.Length - 4);

            var result = new MemoryStream();
            output.Position = 0;
            using (var stream = new GZipStream(output, CompressionMode.Decompress, true))
            {
                // Reads chunks of at most 4096 bytes until the prefix length is reached. A prefix
                // of 0 gives an empty chunk, skips the loop and returns an empty array.
                // Decompressed data beyond the prefix length is not read.
                var chunk = new byte[Math.Min(originalLength, 4096)];
                while (result.Length < originalLength)
                {
                    var count = stream.Read(chunk, 0,
                        (int) Math.Min(chunk.Length, originalLength - result.Length));
                    if (count == 0)
                        break;
                    result.Write(chunk, 0, count);
                }
            }

            if (result.Length < originalLength)
                throw new InvalidDataException("Compressed data is shorter than its length prefix.");
            
            return result.ToArray();
        }
    }
}
