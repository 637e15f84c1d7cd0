// Stand-in for the dongle driver, which can't be had here: the attached dongles are the lines of
// the text file that the environment variable TORNETEC_DONGLES names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace torneTec.SessionManagerGUI.Dongles
{
    /// <summary>
    /// Lists the dongles of the file, one a line as &lt;SerialHigh&gt;;&lt;SerialLow&gt;;&lt;LicenseID&gt;.
    /// No variable or no file means no dongle attached; a line it can't read throws.
    /// </summary>
    public static class DongleContentProvider
    {
        public static IEnumerable<IDongle> Dongles
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("TORNETEC_DONGLES");

                if (!File.Exists(path))
                {
                    return Enumerable.Empty<IDongle>();
                }

                return File.ReadAllLines(path).Select(line => new Dongle(line)).ToList();
            }
        }

        private class Dongle : IDongle
        {
            public Dongle(string line)
            {
                var fields = line.Split(';');

                if (fields.Length != 3)
                {
                    throw new FormatException(string.Format("Not a dongle: '{0}'.", line));
                }

                SerialHigh = int.Parse(fields[0]);
                SerialLow = int.Parse(fields[1]);
                LicenseIdentificationNumber = int.Parse(fields[2]);
            }

            public int SerialHigh { get; }

            public int SerialLow { get; }

            public int LicenseIdentificationNumber { get; }
        }
    }
}
