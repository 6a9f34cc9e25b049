/*
 * Stores one object of type T as gzip-compressed XML. StorageManager owns the path, opens or
 * creates the file and turns every failure into a null or false result. GZipXmlStorage wraps the
 * stream it is given in a GZipStream and runs an XmlSerializer of T over it.
 */
namespace Revit.PrintHarness.PHUtility.XmlStorage
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Xml.Serialization;

    /// <summary>
    /// Keeps one object in a file through the given storage.
    /// </summary>
    public class StorageManager<T> where T : class
    {
        private readonly string m_path;
        private readonly GZipXmlStorage<T> m_storage;

        public StorageManager(string path, GZipXmlStorage<T> storage)
        {
            m_path = path;
            m_storage = storage;
        }

        /// <summary>
        /// Null when the file cannot be read.
        /// </summary>
        public T Load()
        {
            try
            {
                using (FileStream file = File.OpenRead(m_path))
                {
                    return m_storage.Load(file);
                }
            }
            catch (Exception)
            {
                // Any failure gives null: a missing file, data that is not gzip, or XML that does
                // not match T. The caller cannot tell an absent file from an unreadable one.
                return null;
            }
        }

        public bool Save(T obj)
        {
            try
            {
                // Creates any missing folders on the path before the file is opened.
                Directory.CreateDirectory(Path.GetDirectoryName(m_path));
                // A failure from here on still returns false but leaves whatever had been written
                // in the file.
                using (FileStream file = File.Create(m_path))
                {
                    m_storage.Save(file, obj);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// An object as gzip-compressed XML.
    /// </summary>
    public class GZipXmlStorage<T>
    {
        private readonly XmlSerializer m_serializer = new XmlSerializer(typeof(T));

        public T Load(Stream stream)
        {
            // Disposing the GZipStream also closes the stream it wraps; the caller's own using
            // then disposes it again, which has no further effect.
            using (GZipStream zip = new GZipStream(stream, CompressionMode.Decompress))
            {
                return (T)m_serializer.Deserialize(zip);
            }
        }

        public void Save(Stream stream, T obj)
        {
            // Compressed data and the gzip footer are completed only when this GZipStream is
            // disposed, so the archive is whole only after the block ends.
            using (GZipStream zip = new GZipStream(stream, CompressionMode.Compress))
            {
                m_serializer.Serialize(zip, obj);
            }
        }
    }
}
