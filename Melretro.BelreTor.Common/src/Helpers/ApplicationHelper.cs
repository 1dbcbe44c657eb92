/*
 * Turns an object graph into bytes with BinaryFormatter and back, optionally through gzip.
 * Deserialize must be given the same compressed flag that Serialize used, or the bytes are read in
 * the wrong format. AssemblyVersion reports this library's own assembly version.
 */
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization.Formatters.Binary;

namespace Melretro.BelreTor.Common.Helpers
{
    public static class ApplicationHelper
    {
        public static string AssemblyVersion
        {
            get { return typeof(ApplicationHelper).Assembly.GetName().Version.ToString(); }
        }

        /// <summary>
        /// Serializes the object graph to bytes, gzip-compressed when asked.
        /// </summary>
        public static byte[] Serialize(object graph, bool compress)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                if (compress)
                {
                    // leaveOpen is true so that disposing the gzip stream, which writes its last
                    // compressed block, does not close ms; ToArray runs only after this using
                    // block ends, so the bytes are complete.
                    using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress, true))
                    {
                        new BinaryFormatter().Serialize(gz, graph);
                    }
                }
                else
                {
                    new BinaryFormatter().Serialize(ms, graph);
                }
                return ms.ToArray();
            }
        }

        public static object Deserialize(byte[] data, bool compressed)
        {
            using (MemoryStream ms = new MemoryStream(data))
            using (Stream s = compressed ? new GZipStream(ms, CompressionMode.Decompress) : (Stream)ms)
            {
                return new BinaryFormatter().Deserialize(s);
            }
        }
    }
}
