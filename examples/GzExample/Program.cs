/*
 * Command-line sample that round-trips one file through GzTools. GzTools reports failure by
 * returning an Exception instead of throwing, so each step is checked against null. Decompression
 * runs only if compression succeeded.
 */
namespace GzExample
{
    using System;
    using System.IO;
    using GZTOOLS;

    static class Program
    {
        /// <summary>
        /// Compresses FILE to FILE.gz, decompresses that to FILE.gz.out and prints the sizes.
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: GzExample FILE");
                return 2;
            }
            string FileName = args[0];
            Exception e = GzTools.CompressFile(FileName, FileName + ".gz");
            if (e == null)
                e = GzTools.DecompressFile(FileName + ".gz", FileName + ".gz.out");
            // An exception from either step ends the run with exit code 1, and a wrong argument
            // count gives 2, so callers can tell the two apart.
            if (e != null)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            foreach (string Name in new[] { FileName, FileName + ".gz", FileName + ".gz.out" })
                Console.WriteLine("{0}: {1} bytes", Name, new FileInfo(Name).Length);
            return 0;
        }
    }
}
