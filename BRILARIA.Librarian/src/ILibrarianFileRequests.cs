/*
 * Declares, for COM callers, a batch of file requests: a builder string, the request array and a
 * method to add one.
 */
using System.Runtime.InteropServices;

namespace BRILARIA.Librarian
{
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ILibrarianFileRequests
    {
        string Builder { get; set; }
        LibrarianFileRequest[] LibrarianFileRequest { get; set; }

        void AddRequest(LibrarianFileRequest NewRequest);
    }
}
