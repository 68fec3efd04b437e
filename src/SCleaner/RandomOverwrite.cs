/*
 * Wipes a file by overwriting it with random data a configurable number of times, defaulting to
 * three. Each pass updates the base class progress percentage before writing, so for four passes
 * it reads 25, 50, 75 and 100.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace SCleaner
{
    public class RandomOverwrite : WipeFileBase
    {
        private int numOverwrites = 3;

        public RandomOverwrite()
        {
        }

        public RandomOverwrite(int numOverwrites)
        {
            this.numOverwrites = numOverwrites;
        }

        public int NumOverwrites
        {
            get
            {
                return numOverwrites;
            }

            set
            {
                numOverwrites = value;
            }
        }

        public override void WipeFile(FileStream fileStream)
        {
            this.percentage = 0;
            this.filename = fileStream.Name;
            BinaryWriter writer = new BinaryWriter(fileStream);
            // One generator is shared across all passes rather than reseeded per pass.
            Random rand = new Random();

            for (int i = 1; i <= this.numOverwrites; i++)
            {
                this.percentage = (int)(100f / this.numOverwrites * i);
                OverwriteFileRandom(writer, rand);
            }
            // Closing the writer also closes the FileStream passed in.
            writer.Close();
        }
    }
}
