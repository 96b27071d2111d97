/*
 * Byte-array helpers that reinterpret bytes as unsigned integers or fully decompress gzip or zlib
 * data into memory.
 */
using System;





using System.Collections.Generic;

using System.IO;
using System.IO.Compression;

public static class ByteExtensions
{
    public static uint[] ToUInts(this byte[] bytes)
    {
        // Integer division drops trailing bytes: 10 bytes give 2 values built from bytes 0–7.
        // BitConverter uses the machine's byte order.
        uint[] results = new uint[bytes.Length / 4];// 1 uint == 32bit == 4 byte

        for (int i = 0; i < results.Length; i++)
        {
            results[i] = BitConverter.ToUInt32(bytes, i * 4);
        }

        return results;
    }

    public static byte[] GzipDecompress(this byte[] bytesCompressed)
    {
        MemoryStream memoryStream = new MemoryStream(bytesCompressed);

        using (var resultStream = new MemoryStream())
        {
            //GZipStream一定要写（System.IO.Compression.CompressionMode.Decompress）
            using (var decompressionStream = new GZipStream(memoryStream, CompressionMode.Decompress))
            {
                // Disposing the GZipStream also closes the input stream it wraps.
                decompressionStream.CopyTo(resultStream);

                return resultStream.ToArray();
            }
        }
    }

    public static byte[] ZlibInflate(this byte[] bytesCompressed)
    {
        MemoryStream memoryStream = new MemoryStream(bytesCompressed);

        // Skips the two-byte zlib header, since DeflateStream reads raw deflate data; no Adler-32
        // check is made.
        memoryStream.ReadByte();
        memoryStream.ReadByte();

        using (var resultStream = new MemoryStream())
        {
            using (var decompressStream = new DeflateStream(memoryStream, CompressionMode.Decompress))
            {
                decompressStream.CopyTo(resultStream);

                return resultStream.ToArray();
            }
        }
    }
}
