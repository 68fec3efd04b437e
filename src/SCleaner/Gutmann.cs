/*
 * Overwrites an open file 35 times, each pass from its start over its whole length. Passes 1 to 4
 * and 32 to 35 write fresh random bytes, and passes 5 to 31 repeat one entry of the fixed pattern
 * table across the buffer. The writing is done by the base class's overwrite helpers, and the
 * progress percentage and file name go into the base's fields.
 */
using System;
using System.IO;

namespace SCleaner
{
    /// <summary>
    /// Gutmann's 35 passes: 4 random, 27 fixed patterns, 4 random.
    /// </summary>
    public class Gutmann : WipeFileBase
    {
        private const int numOverwrites = 35;

        private static readonly byte[][] patterns = new byte[][]
        {
            new byte[] { 0x55 }, new byte[] { 0xAA },
            new byte[] { 0x92, 0x49, 0x24 }, new byte[] { 0x49, 0x24, 0x92 }, new byte[] { 0x24, 0x92, 0x49 },
            new byte[] { 0x00 }, new byte[] { 0x11 }, new byte[] { 0x22 }, new byte[] { 0x33 },
            new byte[] { 0x44 }, new byte[] { 0x55 }, new byte[] { 0x66 }, new byte[] { 0x77 },
            new byte[] { 0x88 }, new byte[] { 0x99 }, new byte[] { 0xAA }, new byte[] { 0xBB },
            new byte[] { 0xCC }, new byte[] { 0xDD }, new byte[] { 0xEE }, new byte[] { 0xFF },
            new byte[] { 0x92, 0x49, 0x24 }, new byte[] { 0x49, 0x24, 0x92 }, new byte[] { 0x24, 0x92, 0x49 },
            new byte[] { 0x6D, 0xB6, 0xDB }, new byte[] { 0xB6, 0xDB, 0x6D }, new byte[] { 0xDB, 0x6D, 0xB6 }
        };

        public override void WipeFile(FileStream fileStream)
        {
            this.percentage = 0;
            this.filename = fileStream.Name;
            BinaryWriter writer = new BinaryWriter(fileStream);
            Random rand = new Random();

            for (int i = 1; i <= numOverwrites; i++)
            {
                // For i = 1 this gives (int)2.857… = 2, and it grows by about 2.86 with each pass.
                this.percentage = (int)(100f / numOverwrites * i);
                // The table holds 27 entries, so i = 5 takes patterns[0] and i = 31 takes
                // patterns[26]. i = 32 to 35 lie past 4 + 27 and go back to random bytes.
                if (i <= 4 || i > 4 + patterns.Length)
                    OverwriteFileRandom(writer, rand);
                else
                    OverwriteFilePattern(writer, patterns[i - 5]);
            }
            // Closing the BinaryWriter also closes the FileStream handed in, so the caller's
            // stream can't be used after WipeFile returns.
            writer.Close();
        }
    }
}
