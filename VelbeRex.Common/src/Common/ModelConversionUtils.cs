using System;
using System.IO;
using System.Net;

namespace VelbeRex.Common
{
    /// <summary>
    /// Helpers for reading a conversion log and fetching the converted file.
    /// </summary>
    public static class ModelConversionUtils
    {
        /// <summary>
        ///  Get OBJ convertion status from convertion log file.
        /// </summary>
        /// <param name="filename">Log filename</param>
        /// <returns>Convert status code</returns>
        public static int GetConvertStatus(string filename)
        {
            int lStatus = LogConstantes.CONVERTLOG_ERROR_UNKNOWN;
            string[] lLines = File.ReadAllLines(filename);
            if (lLines.Length > 0)
            {
                try
                {
                    // Skips 9 characters, the length of "STATUS : ", to match the first line
                    // SaveToFile writes. Any other prefix makes the parse fail.
                    lStatus = Int32.Parse(lLines[0].Substring(9));
                }
                catch (Exception ex)
                {
                    throw new Exception("Can not get OBJ convertion status code from log file : " + filename + "\n" + ex.Message + "\n" + ex.StackTrace);
                }
                finally
                {
                    // This finally block runs even after a parse failure, when lStatus is still 7.
                    // It then throws the full log, which replaces the parse exception.
                    if (lStatus != LogConstantes.CONVERTLOG_SUCCESS)
                    {
                        string msg = "Error during OBJ convertion : \n";
                        foreach (string l in lLines)
                            msg += l + "\n";
                        throw new Exception(msg);
                    }
                }
            }
            // Only an empty file returns without throwing, and it returns
            // CONVERTLOG_ERROR_UNKNOWN.
            return lStatus;
        }

        /// <summary>
        /// Downloads a 3D file (Wavefront .obj) to the server using a URL. Default file format is
        /// .zip. File formats usually contains the obj file and the associated material file (.mtl).
        /// </summary>
        /// <param name="workDirectory">Local working directory</param>
        /// <param name="workPathFile">Local file path</param>
        /// <param name="fileUrl">File URL</param>
        public static void Download3DFile(string workDirectory, string workPathFile, string fileUrl)
        {
            if (!Directory.Exists(workDirectory))
                Directory.CreateDirectory(workDirectory);

            // Overwrites workPathFile if it exists. Network or HTTP errors propagate to the
            // caller.
            using (WebClient Client = new WebClient())
            {
                Client.DownloadFile(fileUrl, workPathFile);
            }
        }
    }
}
