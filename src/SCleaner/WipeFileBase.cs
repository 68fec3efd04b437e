using System;
using System.IO;

namespace SCleaner
{
    /// <summary>
    /// Base of the methods that overwrite a file before it is deleted.
    /// </summary>
    public abstract class WipeFileBase
    {
        protected int percentage = 0;
        protected string filename = string.Empty;

        public abstract void WipeFile(FileStream fileStream);

        public void WipeFile(string filename)
        {
            // FileShare.ReadWrite lets other handles to the file keep reading and writing while it
            // is overwritten.
            WipeFile(File.Open(filename, FileMode.Open, FileAccess.Write, FileShare.ReadWrite));
        }

        protected void OverwriteFileRandom(BinaryWriter writer, Random rand)
        {
            OverwriteFile(writer, new byte[4095], rand);
        }

        protected void OverwriteFilePattern(BinaryWriter writer, byte[] pattern)
        {
            byte[] buffer = new byte[4095];
            for (int i = 0; i < buffer.Length; i++)
                buffer[i] = pattern[i % pattern.Length];
            OverwriteFile(writer, buffer, null);
        }

        /// <summary>
        /// Overwrites the whole file from its start, with new random bytes for each buffer when rand is given.
        /// </summary>
        private void OverwriteFile(BinaryWriter writer, byte[] buffer, Random rand)
        {
            // Length is read once, so the file is overwritten in place and never grows. A
            // 10000-byte file takes writes of 4095, 4095 and 1810 bytes, and an empty file gets no
            // writes.
            long length = writer.BaseStream.Length;
            writer.BaseStream.Position = 0;
            for (long done = 0; done < length; done += buffer.Length)
            {
                // Random passes refill the buffer before every write, so each block gets fresh
                // bytes.
                if (rand != null)
                    rand.NextBytes(buffer);
                writer.Write(buffer, 0, (int)Math.Min(buffer.Length, length - done));
            }
            writer.Flush();
        }
    }
}
