using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace ZENVERO.Utils.Helper
{
    /// <see cref="https://stackoverflow.com/questions/16591301/cant-overwrite-existing-zip-file-after-using-ziparchive"/>
    public static class ZipHelper
    {
        /// <summary>
        ///     Zip file(s) specificated by <paramref name="zipPath"/> and <paramref name="filesToZip"/> arguments.
        /// </summary>
        /// <param name="zipPath"> The path to the new zip file. </param>
        /// <param name="filesToZip"> The list of files(full path) to zip. </param>
        public static void ZipFolder(string zipPath, List<string> filesToZip)
        {
            // Any existing archive is deleted first, so the output never holds entries from an
            // earlier run.
            if (File.Exists(zipPath))
            {
                File.Delete(zipPath); // remove original version if exist
            }
            // The archive is built fully in memory and written to disk in one step. For large
            // inputs this costs memory about equal to the zip size plus the largest file.
            using (var memoryStream = new MemoryStream())
            {
                // leaveOpen is true so the memory stream survives disposal of the archive;
                // disposing the archive writes the central directory that the copy below needs.
                using (var archive = new ZipArchive(memoryStream, ZipArchiveMode.Create, true, Encoding.UTF8))
                {
                    // create zip file with files.
                    foreach (var fileName in filesToZip)
                    {
                        // FileShare.ReadWrite lets the method read files that another process
                        // still has open for writing.
                        using (var file = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            // copy buffer from file to zip file
                            var fileBufferLength = Convert.ToInt32(file.Length);
                            var buffer = new byte[fileBufferLength];
                            file.Read(buffer, 0, fileBufferLength);
                            // Each entry is named after the file name only, without its folder.
                            // Two inputs with the same name in different folders produce duplicate
                            // entries.
                            using (var zipFileStream = archive.CreateEntry(Path.GetFileName(fileName), CompressionLevel.Optimal).Open())
                            {
                                using (var writer = new BinaryWriter(zipFileStream))
                                {
                                    writer.Write(buffer);
                                }
                            }
                        }
                    }
                }
                // write the zip file from the memory stream
                using (var fileStream = new FileStream(zipPath, FileMode.Create))
                {
                    // Rewinds to the start, because writing left the position at the end and
                    // CopyTo would otherwise copy nothing.
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    memoryStream.CopyTo(fileStream);
                }
            }
        }
    }
}
