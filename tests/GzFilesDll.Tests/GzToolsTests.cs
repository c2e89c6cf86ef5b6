/*
 * xUnit tests that check GzTools against the framework's own GZipStream. Each GzTools output is
 * decompressed independently, and each GzTools input is built by the framework's compressor, so a
 * GzTools bug can't be hidden by a matching bug in its other direction. xUnit creates a fresh
 * instance per test, so each test gets its own random temp directory, which Dispose removes.
 * Success is asserted as a null return, and failure as the type of the returned exception.
 */
namespace GzFilesDll.Tests
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using GZTOOLS;
    using Xunit;

    public class GzToolsTests : IDisposable
    {
        /// <summary>
        /// Runs once per test instance, so tests never see each other's files.
        /// </summary>
        readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        readonly byte[] Text = System.Text.Encoding.UTF8.GetBytes("gzip gzip gzip, some text to compress\n");

        /// <summary>
        /// Deletes recursively, because tests leave input and output files behind.
        /// </summary>
        public void Dispose() => Directory.Delete(Dir, true);

        string PathOf(string Name) => Path.Combine(Dir, Name);

        /// <summary>
        /// Reference compressor used to build inputs for the GzTools decompressors.
        /// </summary>
        static byte[] Gzip(byte[] Data)
        {
            using (var Output = new MemoryStream())
            {
                // The inner using closes the GZipStream before ToArray, which writes the gzip
                // footer; reading earlier would give a truncated stream. ToArray still works after
                // the GZipStream has also closed Output.
                using (var Zip = new GZipStream(Output, CompressionMode.Compress))
                    Zip.Write(Data, 0, Data.Length);
                return Output.ToArray();
            }
        }

        /// <summary>
        /// Reference decompressor used to check what the GzTools compressors produce.
        /// </summary>
        static byte[] Gunzip(byte[] Data)
        {
            using (var Zip = new GZipStream(new MemoryStream(Data), CompressionMode.Decompress))
            using (var Output = new MemoryStream())
            {
                Zip.CopyTo(Output);
                return Output.ToArray();
            }
        }

        [Fact]
        public void CompressFile_WritesGzipOfTheFile()
        {
            File.WriteAllBytes(PathOf("in"), Text);
            Assert.Null(GzTools.CompressFile(PathOf("in"), PathOf("in.gz")));
            Assert.Equal(Text, Gunzip(File.ReadAllBytes(PathOf("in.gz"))));
        }

        [Fact]
        public void DecompressFile_WritesTheOriginalFile()
        {
            File.WriteAllBytes(PathOf("in.gz"), Gzip(Text));
            Assert.Null(GzTools.DecompressFile(PathOf("in.gz"), PathOf("out")));
            Assert.Equal(Text, File.ReadAllBytes(PathOf("out")));
        }

        [Fact]
        public void CompressByteArray_GivesGzipOfTheData()
        {
            // Compressed starts as null, so the test also shows that the ref parameter is filled
            // in by the call.
            byte[] Data = Text, Compressed = null;
            Assert.Null(GzTools.CompressByteArray(ref Data, ref Compressed));
            Assert.Equal(Text, Gunzip(Compressed));
        }

        [Fact]
        public void DecompressByteArray_GivesTheOriginalData()
        {
            byte[] Compressed = Gzip(Text), Data = null;
            Assert.Null(GzTools.DecompressByteArray(ref Compressed, ref Data));
            Assert.Equal(Text, Data);
        }

        [Fact]
        public void LoadFileAndCompressToByteArray_GivesGzipOfTheFile()
        {
            File.WriteAllBytes(PathOf("in"), Text);
            byte[] Compressed = null;
            Assert.Null(GzTools.LoadFileAndCompressToByteArray(PathOf("in"), ref Compressed));
            Assert.Equal(Text, Gunzip(Compressed));
        }

        [Fact]
        public void DecompressByteArrayAndSave_WritesTheOriginalFile()
        {
            byte[] Compressed = Gzip(Text);
            Assert.Null(GzTools.DecompressByteArrayAndSave(ref Compressed, PathOf("out")));
            Assert.Equal(Text, File.ReadAllBytes(PathOf("out")));
        }

        [Fact]
        public void SaveByteArrayToFile_ThenLoadFileToByteArray_GivesTheSameBytes()
        {
            byte[] Data = Text, Loaded;
            Assert.Null(GzTools.SaveByteArrayToFile(ref Data, PathOf("raw")));
            Assert.Equal(Text, File.ReadAllBytes(PathOf("raw")));
            Assert.Null(GzTools.LoadFileToByteArray(PathOf("raw"), out Loaded));
            Assert.Equal(Text, Loaded);
        }

        [Fact]
        public void CopyStream_CopiesEverything()
        {
            var Target = new MemoryStream();
            GzTools.CopyStream(new MemoryStream(Text), Target);
            Assert.Equal(Text, Target.ToArray());
        }

        [Fact]
        public void CopyStreamToByteArray_RewindsTheSourceAndFitsTheArrayToTheData()
        {
            // The source is left at its end and the target array is too small. With the 38-byte
            // text and a 3-byte array, the method must still return 38 and leave Data exactly 38
            // bytes, which shows it reads from position 0 and resizes the array.
            var Source = new MemoryStream(Text);
            Source.Position = Text.Length;
            byte[] Data = new byte[3];
            Assert.Equal(Text.Length, GzTools.CopyStreamToByteArray(Source, ref Data));
            Assert.Equal(Text, Data);
        }

        [Fact]
        public void MissingInputFile_IsReturnedAsFileNotFoundException()
        {
            byte[] Data;
            Assert.IsType<FileNotFoundException>(GzTools.LoadFileToByteArray(PathOf("none"), out Data));
            // On failure the out array is asserted to be null, not left holding partial data.
            Assert.Null(Data);
            Assert.IsType<FileNotFoundException>(GzTools.CompressFile(PathOf("none"), PathOf("none.gz")));
            Assert.IsType<FileNotFoundException>(GzTools.DecompressFile(PathOf("none.gz"), PathOf("none")));
        }

        [Fact]
        public void DataThatIsNotGzip_IsReturnedAsInvalidDataException()
        {
            // Plain text is fed in as if it were compressed; both the byte-array and the file
            // decompressor must return InvalidDataException rather than throw.
            byte[] Compressed = Text, Data = null;
            Assert.IsType<InvalidDataException>(GzTools.DecompressByteArray(ref Compressed, ref Data));
            File.WriteAllBytes(PathOf("bad.gz"), Text);
            Assert.IsType<InvalidDataException>(GzTools.DecompressFile(PathOf("bad.gz"), PathOf("out")));
        }

        [Fact]
        public void DataLargerThanTheBuffer_RoundTripsByteForByte()
        {
            // Seed 1 makes the 2,500,000 bytes identical on every run. Random bytes barely
            // compress, so the compressed array stays about as large, and the round trip must
            // reproduce every byte.
            byte[] Data = new byte[2500000], Compressed = null, Back = null;
            new Random(1).NextBytes(Data);
            Assert.Null(GzTools.CompressByteArray(ref Data, ref Compressed));
            Assert.Null(GzTools.DecompressByteArray(ref Compressed, ref Back));
            Assert.Equal(Data, Back);
        }
    }
}
