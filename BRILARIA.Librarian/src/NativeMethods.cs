using System.Runtime.InteropServices;
using BRILARIA.Library.Shared;

namespace BRILARIA.Librarian
{
    /// <summary>
    /// Calls into native libraries.
    /// </summary>
    static class NativeMethods
    {
        /// <summary>
        /// WinINet's InternetGetConnectedState: true when the machine has an internet connection;
        /// the flags tell which kind.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool InternetState(ref ConnectionStates Description, int ReservedValue);

        /// <summary>
        /// The user's eCAT enable level, the entitlement that decides which components may be
        /// installed.
        /// </summary>
        [DllImport("ecatlevel.dll", EntryPoint = "GetEcatEnableLevel")]
        public static extern long GetEcatEnableLevel();
    }
}
