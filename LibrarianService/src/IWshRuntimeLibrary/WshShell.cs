using System;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    // Fake interfaces for Windows Script Host's shell object (WScript.Shell)

    [ComImport, TypeIdentifier, Guid("41904400-BE18-11D3-A28B-00104BD35090")]
    public interface IWshShell3
    {
        // SpecialFolders, Environment, Run and Popup come first in the shell's vtable
        void _VtblGap1_4();

        [DispId(0x3e8)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateShortcut([In, MarshalAs(UnmanagedType.BStr)] string PathLink);
    }

    [ComImport, Guid("41904400-BE18-11D3-A28B-00104BD35090"), CoClass(typeof(WshShellClass))]
    public interface WshShell : IWshShell3
    {
    }

    [ComImport, Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8"), ClassInterface(ClassInterfaceType.None)]
    public class WshShellClass
    {
    }
}
