// Stand-in for the maker's native key-file library, which can't be had here: a key file is plain
// text, one key a line.
using System;
using System.Collections.Generic;
using System.IO;

namespace torneTec.Common._torneTecManagedWrapper
{
    /// <summary>
    /// Holds the keys of every key file loaded, each key once and in the order first seen.
    /// </summary>
    public class KeyFileWrapper
    {
        private readonly List<string> keys = new List<string>();

        /// <summary>
        /// Adds the keys of the file that are not held yet; 0 on success, 1 when the file can't
        /// be read, and then nothing is added.
        /// </summary>
        public int MWLoadKeyFile(string path)
        {
            string[] lines;

            try
            {
                lines = File.ReadAllLines(path);
            }
            catch (Exception)
            {
                return 1;
            }

            foreach (var line in lines)
            {
                if (line.Length != 0 && !this.keys.Contains(line))
                {
                    this.keys.Add(line);
                }
            }

            return 0;
        }

        /// <summary>
        /// Writes every key held, one a line.
        /// </summary>
        public void MWSaveKeyFileEx(string path)
        {
            File.WriteAllLines(path, this.keys);
        }
    }
}
