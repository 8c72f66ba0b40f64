// Stands in for the outside CSFileIO library: BinaryFormatter (de)serialisation of the program's
// [Serializable] beans to files, and raw byte-file helpers.
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace CSFileIO
{
    public static class FileIOUtility
    {
        public static void WriteToBinaryFile<T>(string filePath, T objectToWrite, bool append = false)
        {
            using (Stream stream = File.Open(filePath, append ? FileMode.Append : FileMode.Create))
                new BinaryFormatter().Serialize(stream, objectToWrite);
        }

        public static T ReadFromBinaryFile<T>(string filePath)
        {
            using (Stream stream = File.Open(filePath, FileMode.Open, FileAccess.Read))
                return (T)new BinaryFormatter().Deserialize(stream);
        }
    }

    public static class IOBinaryOperation
    {
        public static void writeBinaryToFile(string fileName, byte[] data)
        {
            File.WriteAllBytes(fileName, data);
        }

        public static long fileLength(string fileName)
        {
            return new FileInfo(fileName).Length;
        }

        // Reads the first len bytes of the file.
        public static byte[] readBinaryFile(string fileName, int len)
        {
            byte[] buf = new byte[len];
            using (FileStream fs = File.OpenRead(fileName))
            {
                int read = 0, n;
                while (read < len && (n = fs.Read(buf, read, len - read)) > 0)
                    read += n;
            }
            return buf;
        }
    }
}
