/*
 * Declares a COM interop view of the shell shortcut object, matched by its GUID; a caller sets
 * TargetPath and IconLocation, then calls Save to write the shortcut.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    // Fake interface for IWshShortcut

    [ComImport, TypeIdentifier, Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B"), DefaultMember("FullName")]
    public interface IWshShortcut
    {
        /// <summary>
        /// Each member is reached through its DispId, and strings cross as BSTRs.
        /// </summary>
        string IconLocation
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0x3eb)]
            get;

            [param: MarshalAs(UnmanagedType.BStr), In]
            [DispId(0x3eb)]
            set;
        }

        string TargetPath
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0x3ed)]
            get;

            [param: MarshalAs(UnmanagedType.BStr), In]
            [DispId(0x3ed)]
            set;
        }

        [DispId(0x7d1)]
        void Save();
    }
}
