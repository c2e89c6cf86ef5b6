namespace GZTOOLS
{
    using System;
    using System.IO;
    using System.IO.Compression;

    public static class GzTools
    {
        const int BufSize = 1000000;

        /// <summary>
        /// Copies data from the input stream to a byte array, which is enlarged when necessary.
        /// </summary>
        public static Int32 CopyStreamToByteArray(Stream Source, ref byte[] Data)
        {
            // Rewinds seekable sources so the whole stream is read. The compress methods rely on
            // this, because their MemoryStream sits at its end after writing.
            if (Source.CanSeek) Source.Position = 0;
            // Data starts at BufSize bytes so a first read always fits. Any earlier contents are
            // overwritten and then trimmed away.
            if (Data == null) Data = new byte[BufSize];
            else Array.Resize<byte>(ref Data, BufSize);
            Int32 DataSize = 0;
            Int32 BytesRead = 0;
            byte[] Buffer = new byte[BufSize];
            while ((BytesRead = Source.Read(Buffer, 0, BufSize)) > 0)
            {
                DataSize += BytesRead;
                // Grows Data to exactly the bytes read so far. For example, reads of 1,000,000 and
                // then 500,000 bytes grow it to 1,500,000.
                if (DataSize > Data.Length) Array.Resize<byte>(ref Data, DataSize);
                // DataSize - BytesRead is the offset where this chunk begins in Data.
                Array.Copy(Buffer, 0, Data, DataSize - BytesRead, BytesRead);
            }
            // Trims to the real length. An empty source leaves a zero-length array and returns 0.
            Array.Resize<byte>(ref Data, DataSize);
            return DataSize;
        }

        /// <summary>
        /// Copies all data from the input stream to the target stream. Use this instead
        /// of Stream.CopyTo() method for compatibility with .NET 3.5.
        /// </summary>
        public static void CopyStream(Stream Source, Stream Target)
        {
            int BytesRead = 0;
            byte[] Buffer = new byte[BufSize];
            while ((BytesRead = Source.Read(Buffer, 0, BufSize)) > 0)
                Target.Write(Buffer, 0, BytesRead);
        }

        /// <summary>
        /// Returns the uncompressed variable CompressedData to the output parameter Data.
        /// Returns null if success or an exception upon failure.
        /// </summary>
        public static Exception DecompressByteArray(ref byte[] CompressedData, ref byte[] Data)
        {
            // Failures are never thrown to the caller. They are returned, and null means success.
            try
            {
                using (var CompressedStream = new MemoryStream(CompressedData))
                using (var DecompressStream = new GZipStream(CompressedStream, CompressionMode.Decompress))
                    CopyStreamToByteArray(DecompressStream, ref Data);
                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }

        /// <summary>
        /// Returns the compressed variable Data to the output parameter CompressedData.
        /// Returns null if success or an exception upon failure.
        /// </summary>
        public static Exception CompressByteArray(ref byte[] Data, ref byte[] CompressedData)
        {
            try
            {
                using (var CompressedStream = new MemoryStream())
                {
                    // leaveOpen is true so CompressedStream stays usable after the GZipStream is
                    // disposed. Disposing it first writes the gzip trailer, so copying must come
                    // after.
                    using (var CompressStream = new GZipStream(CompressedStream, CompressionMode.Compress, true))
                        CompressStream.Write(Data, 0, Data.Length);
                    CopyStreamToByteArray(CompressedStream, ref CompressedData);
                }
                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }

        /// <summary>
        /// Decompresses the variable Data and saves it into a disk file.
        /// Returns null if success or an exception upon failure.
        /// </summary>
        public static Exception DecompressByteArrayAndSave(ref byte[] Data, string FileNameWithPath)
        {
            try
            {
                using (var CompressedStream = new MemoryStream(Data))
                using (var DecompressStream = new GZipStream(CompressedStream, CompressionMode.Decompress))
                using (var Stream = new FileStream(FileNameWithPath, FileMode.Create, FileAccess.Write, FileShare.Write))
                    CopyStream(DecompressStream, Stream);
                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }

        /// <summary>
        /// Returns a variable with compressed file data.
        /// Returns null if success or an exception upon failure.
        /// </summary>
        public static Exception LoadFileAndCompressToByteArray(string FilenameWithPath, ref byte[] Data)
        {
            try
            {
                byte[] RawData;
                // A load failure is returned unchanged, and no compression is attempted.
                Exception e = LoadFileToByteArray(FilenameWithPath, out RawData);
                if (e != null) return e;

                using (MemoryStream OutputMemoryStream = new MemoryStream())
                {
                    using (var compressionStream = new GZipStream(OutputMemoryStream, CompressionMode.Compress, true))
                        compressionStream.Write(RawData, 0, RawData.Length);
                    CopyStreamToByteArray(OutputMemoryStream, ref Data);
                }
                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }

        /// <summary>
        /// Saves a variable with file data into a disk file.
        /// Returns null if success or an exception upon failure.
        /// </summary>
        public static Exception SaveByteArrayToFile(ref byte[] Data, string FilenameWithPath)
        {
            try
            {
                // FileMode.Create truncates any existing file.
                using (var Stream = new FileStream(FilenameWithPath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
                    Stream.Write(Data, 0, Data.Length);
                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }

        /// <summary>
        /// Loads a file to a variable.
        /// Returns null if success or an exception upon failure.
        /// </summary>
        public static Exception LoadFileToByteArray(string FilenameWithPath, out byte[] Data)
        {
            try
            {
                using (var Stream = new FileStream(FilenameWithPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Files too large for one byte array throw here and are returned through the
                    // catch with Data set to null.
                    Data = new byte[Stream.Length];
                    // Only a single Read is issued. A short read is reported as a
                    // FileLoadException instead of being retried.
                    int BytesRead = Stream.Read(Data, 0, Data.Length);
                    if (BytesRead != Data.Length)
                    {
                        return new FileLoadException(string.Format("Unable to Load File {0}", FilenameWithPath));
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                Data = null;
                return e;
            }
        }

        /// <summary>
        /// Compress a file.
        /// Returns null if success or an exception upon failure.
        /// </summary>
        public static Exception CompressFile(string FileToCompress, string CompressedFile)
        {
            byte[] Data = null;
            Exception e = LoadFileAndCompressToByteArray(FileToCompress, ref Data);
            // The target file is written only when loading and compressing both succeeded.
            if (e == null)
                e = SaveByteArrayToFile(ref Data, CompressedFile);
            return e;
        }

        /// <summary>
        /// DeCompress a file.
        /// Returns null if success or an exception upon failure.
        /// </summary>
        public static Exception DecompressFile(string FileToDeCompress, string DecompressedFile)
        {
            byte[] Data;
            Exception e = LoadFileToByteArray(FileToDeCompress, out Data);
            if (e == null)
                e = DecompressByteArrayAndSave(ref Data, DecompressedFile);
            return e;
        }
    }
}
