/*
 * Writes one named text entry into an in-memory zip and reads a named text entry back, logging
 * failures instead of throwing.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using SelvaTro.Models;

namespace SelvaTro.Classes
{
    class MyZip
    {
        /// <summary>
        /// Returns the zip bytes, or null when writing the entry failed. The archive leaves the
        /// stream open and is disposed before ToArray, because the zip's central directory is
        /// written on dispose.
        /// </summary>
        public static byte[] Create(string _name, string _contain)
        {
            byte[] compressedBytes = null;
            bool created = false;
            MemoryStream outStream = new MemoryStream();
            using (var archive = new ZipArchive(outStream, ZipArchiveMode.Create, true))
            {
                try
                {
                    using(var writer = new StreamWriter(archive.CreateEntry(_name).Open()))
                    {
                        writer.Write(_contain);
                    }
                    created = true;
                }
                catch(Exception ex)
                {
                    LogFiles.SaveLogFile("failed create slice zip: " + ex.Message, (int)LogfileType.Error);
                    compressedBytes = null;
                }
            }
            if (created)
            {
                compressedBytes = outStream.ToArray();
            }
            return compressedBytes;
        }
        /// <summary>
        /// Returns the entry's full text, or an empty string when reading fails. A missing entry
        /// also gives an empty string, since GetEntry returns null and the Open call then throws.
        /// </summary>
        public static string Open(ZipArchive zip, string _name)
        {
            string _ret = "";
            try
            {
                using(var rdr = new StreamReader(zip.GetEntry(_name).Open()))
                {
                    _ret = rdr.ReadToEnd();
                }
            }
            catch(Exception ex)
            {
                LogFiles.SaveLogFile("failed extract slice zip: " + ex.Message, (int)LogfileType.Error);
                _ret = "";
            }
            return _ret;
        }
    }
}
