using System;
using System.Text;

namespace VelbeRex.Revit.Addin
{
    /// <summary>
    /// Reads a model's saved format value from its BasicFileInfo stream without opening it in
    /// Revit.
    /// </summary>
    public class RevitFileInfo
    {
        private const string StreamName = "BasicFileInfo";

        /// <summary>
        /// Reads the RevitFile if a file has been saved once by revit
        /// </summary>
        /// <param name="pathToRevitFile">The absolute path to the revit file that should be read</param>
        /// <returns>The format value stored in the file's basic file info, or an empty string if it cannot be read</returns>
        public static string GetRevitFileVersion(string pathToRevitFile)
        {
            try
            {
                if (!StructuredStorageUtils.IsFileStucturedStorage(pathToRevitFile))
                {
                    throw new NotSupportedException("File is not a structured storage file");
                }
                var basicFileInfo = GetRawBasicFileInfo(pathToRevitFile);
                // The stream is decoded as little-endian UTF-16 and split into entries on NUL and
                // CRLF.
                var basicFileInfoStrings = Encoding.Unicode.GetString(basicFileInfo).Split(
                    new[] { "\0", "\r\n" },
                    StringSplitOptions.RemoveEmptyEntries);
                foreach(var curInfoString in basicFileInfoStrings)
                {
                    if (curInfoString.StartsWith("Format"))
                    {
                        // Only an entry with exactly one colon counts: "Format: 2021" gives
                        // "2021", while a value containing another colon is skipped.
                        var parts = curInfoString.Split(':');
                        if (parts.Length == 2)
                            return parts[1].Trim();
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a missing or non-storage file, ends in the empty result
                // below.
                var s = ex.Message;
            }
            return "";
        }

        private static byte[] GetRawBasicFileInfo(string revitFileName)
        {
            if (!StructuredStorageUtils.IsFileStucturedStorage(revitFileName))
            {
                throw new NotSupportedException("File is not a structured storage file");
            }
            using (var rootStorage = new StructuredStorageRoot(revitFileName))
            {
                if (!rootStorage.BaseRoot.StreamExists(StreamName))
                {
                    throw new NotSupportedException(string.Format("File doesn't contain {0} stream", StreamName));
                }
                using (var stream = rootStorage.BaseRoot.GetStreamInfo(StreamName).GetStream(System.IO.FileMode.Open,
                                                                             System.IO.FileAccess.Read))
                {
                    var buffer = new byte[stream.Length];
                    stream.Read(buffer, 0, buffer.Length);
                    return buffer;
                }
            }
        }
    }
}
