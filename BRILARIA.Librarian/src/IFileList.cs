/*
 * Describes a file entry to COM as a dual interface under a fixed GUID, so early-bound and
 * IDispatch callers see the same three properties.
 */
using System;
using System.Runtime.InteropServices;

namespace BRILARIA.Librarian
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("CCD79D9D-2366-47DC-8422-E69B0FF2A5B4")]
    public interface IFileList 
    {

        [DispId(1)]
        string FileName { get; set; }

        [DispId(2)]
        string Title { get; set; }

        [DispId(3)]
        string Description { get; set; }
    }
}
