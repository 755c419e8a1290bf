using System.IO;

namespace CommLibrary
{
    public static class IOBinaryOperation
    {
        /// <summary>
        /// the length of the file, 0 when it does not exist
        /// </summary>
        public static long FileLength(string path)
        {
            if (!File.Exists(path))
            {
                return 0;
            }
            return new FileInfo(path).Length;
        }

        public static byte[] ReadBinaryFile(string path, int length)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                return reader.ReadBytes(length);
            }
        }

        /// <summary>
        /// whole segments of SEGMENT_SIZE, a part segment counting as one
        /// </summary>
        public static int CalcDataSegments_fromFileLen(int length)
        {
            return (length + FinalConst.SEGMENT_SIZE - 1) / FinalConst.SEGMENT_SIZE;
        }
    }
}
