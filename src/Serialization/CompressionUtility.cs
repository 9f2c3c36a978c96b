/*
 * Wraps serialized bytes in GZip and reads them back. Zip writes the whole array through a
 * compressing stream into memory, and Unzip copies the decompressed stream into a new array.
 */
using System.IO;
using System.IO.Compression;

namespace JalleRia.PolySerialization
{
    /// <summary>
    /// Packs the serialized bytes with GZip and unpacks them.
    /// </summary>
    public static class CompressionUtility
    {
        public static byte[] Zip(byte[] t_Bytes)
        {
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream zip = new GZipStream(output, CompressionMode.Compress))
                {
                    zip.Write(t_Bytes, 0, t_Bytes.Length);
                }
                // Read only after the GZip stream is disposed, which writes its final block;
                // ToArray still works on the closed MemoryStream.
                return output.ToArray();
            }
        }

        public static byte[] Unzip(byte[] t_Bytes)
        {
            using (GZipStream zip = new GZipStream(new MemoryStream(t_Bytes), CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                zip.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
