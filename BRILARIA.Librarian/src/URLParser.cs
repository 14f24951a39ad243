/*
 * Normalizes download addresses: Parse collapses repeated slashes in Source and OutPath and fills
 * a %TwoDigitHashCode% placeholder in Source from the file name. For an .exe file, it also renames
 * a trailing .exe in Source to .aspx. The DownloadFile passed in is modified and then returned.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using BRILARIA.Library.Shared;

namespace BRILARIA.Librarian
{
    internal class URLParser
    {
        internal static DownloadFile Parse(DownloadFile DownloadToParse)
        {
            DownloadToParse.Source = SanitizeSlashes(DownloadToParse.Source);

            // Without a file name, the placeholder is left in Source unchanged.
            if (DownloadToParse.Source.Contains("%TwoDigitHashCode%") && !string.IsNullOrEmpty(DownloadToParse.FileName))
            {
                DownloadToParse.Source = DownloadToParse.Source.Replace("%TwoDigitHashCode%", HashCode(Path.GetFileNameWithoutExtension(DownloadToParse.FileName)));

                if (Path.GetExtension(DownloadToParse.FileName) == ".exe")
                {
                    // Only the extension at the end of the address is replaced.
                    DownloadToParse.Source = Regex.Replace(DownloadToParse.Source, @"\.exe$", ".aspx");
                }
            }

            DownloadToParse.OutPath = SanitizeSlashes(DownloadToParse.OutPath);

            return DownloadToParse;
        }

        /// <summary>
        /// Returns "0" plus the first hex digit of the MD5 of the upper-cased name, so the result
        /// runs from "00" to "0F", and names that differ only in case give the same value. For
        /// example, a digest starting with byte 0xa3 gives "0A".
        /// </summary>
        private static string HashCode(string Filename)
        {
            StringBuilder TwoDigitHash = new StringBuilder();

            MD5 md5 = MD5.Create();
            var result = md5.ComputeHash(Encoding.UTF8.GetBytes(Filename.ToUpper()));
            md5.Dispose();
            result.ToList().ForEach(x =>
            {
                TwoDigitHash.Append(x.ToString("x2"));
            });

            return "0" + TwoDigitHash.ToString().Substring(0, 1).ToUpper();
        }

        internal static string SanitizeSlashes(string Input)
        {
            string Output = Input;
            while (Output.Contains("//"))
            {
                Output = Output.Replace("//", "/");
            }
            if (Output.Contains("http:/") && !Output.Contains("http://"))
            {
                Output = Output.Replace("http:/", "http://");
            }
            else if (Output.Contains("https:/") || Output.Contains("https://"))
            {
                Output = Output.Replace("https:/", "https://");
            }
            // a network share keeps its leading double backslash
            string share = Output.StartsWith("\\\\") ? "\\" : "";
            while (Output.Contains("\\\\")) Output = Output.Replace("\\\\", "\\");
            Output = share + Output;

            return Output;
        }
    }
}
