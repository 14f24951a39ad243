using System.Runtime.InteropServices;

namespace BRILARIA.Librarian
{
    /// <summary>
    /// This class serves as a container for information about files to be downloaded.
    /// </summary>
    [GuidAttribute("75B91712-F3A0-49F8-A1DE-BF9D0340A721")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("BRILARIA.Librarian.FileList")]
    [ComVisible(true)]
    public class FileList : IFileList
    {
        /// <summary>
        /// No value is checked or required here; each property may stay null.
        /// </summary>
        public string FileName { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
