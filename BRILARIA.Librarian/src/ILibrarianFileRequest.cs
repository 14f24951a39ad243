/*
 * Declares, for COM callers through a dual interface, one file request: its source and
 * destination, the equipment it fits, its file type and whether login is needed.
 */
using System.Runtime.InteropServices;

namespace BRILARIA.Librarian
{
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ILibrarianFileRequest
    {
        string Source { get; set; }
        string Destination { get; set; }
        string Model { get; set; }
        string Brand { get; set; }
        string Voltage { get; set; }
        string Frequency { get; set; }
        string Size { get; set; }
        string ControllerType { get; set; }
        string FileType { get; set; }
        bool RequiresLogin { get; set; }
        string ShellExecute { get; set; }
        string PreviousVersion { get; set; }
    }
}
