/*
 * Starts a command line as the user logged on at the console, from a process that is allowed to
 * query other sessions' user tokens. CreateProcessAsCurrentUser takes the active console session,
 * gets its user token, duplicates that into a primary token, builds the user's environment block
 * and creates the process on the interactive desktop. Each step's failure throws a Win32Exception
 * with the last error code. The finally block then releases every handle and block acquired so
 * far, whether or not a step threw.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace BRILARIA.Library.Shared
{
    /// <summary>
    /// Starts a program in the session of the user logged on at the console, from an installer or
    /// service running as LocalSystem. Windows only.
    /// </summary>
    public static class InstallHelper
    {
        /// <summary>
        /// Asks DuplicateTokenEx for whatever access the caller may have on the new token.
        /// </summary>
        private const uint MAXIMUM_ALLOWED = 0x02000000;
        /// <summary>
        /// Tells CreateProcessAsUser that the environment block holds UTF-16 strings, which is what
        /// CreateEnvironmentBlock builds.
        /// </summary>
        private const uint CREATE_UNICODE_ENVIRONMENT = 0x00000400;
        /// <summary>
        /// A console program gets its own console window instead of the caller's.
        /// </summary>
        private const uint CREATE_NEW_CONSOLE = 0x00000010;
        /// <summary>
        /// The value WTSGetActiveConsoleSessionId returns when no session is attached to the
        /// console.
        /// </summary>
        private const uint INVALID_SESSION_ID = 0xFFFFFFFF;
        /// <summary>
        /// The TOKEN_TYPE value of a primary token, the kind CreateProcessAsUser needs.
        /// </summary>
        private const int TokenPrimary = 1;

        /// <summary>
        /// Field order and Unicode strings must match the native STARTUPINFOW, because
        /// CreateProcessAsUser is bound with CharSet.Unicode.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public uint dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
            public short wShowWindow, cbReserved2;
            public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
        }

        /// <summary>
        /// Receives the new process's handles, which the caller has to close.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_INFORMATION
        {
            public IntPtr hProcess, hThread;
            public uint dwProcessId, dwThreadId;
        }

        [DllImport("kernel32.dll")]
        private static extern uint WTSGetActiveConsoleSessionId();

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQueryUserToken(uint SessionId, out IntPtr phToken);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateTokenEx(IntPtr hExistingToken, uint dwDesiredAccess, IntPtr lpTokenAttributes,
            SECURITY_IMPERSONATION_LEVEL ImpersonationLevel, int TokenType, out IntPtr phNewToken);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool CreateEnvironmentBlock(out IntPtr lpEnvironment, IntPtr hToken, bool bInherit);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool DestroyEnvironmentBlock(IntPtr lpEnvironment);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcessAsUser(IntPtr hToken, string lpApplicationName, string lpCommandLine,
            IntPtr lpProcessAttributes, IntPtr lpThreadAttributes, bool bInheritHandles, uint dwCreationFlags,
            IntPtr lpEnvironment, string lpCurrentDirectory, ref STARTUPINFO lpStartupInfo, out PROCESS_INFORMATION lpProcessInformation);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Runs the command line as the console user, on that user's desktop, in the current
        /// directory. Throws a Win32Exception when there is no such user or a step fails.
        /// </summary>
        public static void CreateProcessAsCurrentUser(string CommandLine)
        {
            IntPtr userToken = IntPtr.Zero, primaryToken = IntPtr.Zero, environment = IntPtr.Zero;
            var processInfo = new PROCESS_INFORMATION();
            try
            {
                uint session = WTSGetActiveConsoleSessionId();
                if (session == INVALID_SESSION_ID || !WTSQueryUserToken(session, out userToken))
                    throw new Win32Exception(Marshal.GetLastWin32Error(), "No user is logged on at the console.");
                // The session's token is kept open and duplicated into a separate primary token;
                // both are closed in the finally block.
                if (!DuplicateTokenEx(userToken, MAXIMUM_ALLOWED, IntPtr.Zero, SECURITY_IMPERSONATION_LEVEL.SecurityIdentification, TokenPrimary, out primaryToken))
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                if (!CreateEnvironmentBlock(out environment, primaryToken, false))
                    throw new Win32Exception(Marshal.GetLastWin32Error());

                var startInfo = new STARTUPINFO();
                // The API reads cb to know the size of the structure it was given.
                startInfo.cb = Marshal.SizeOf(typeof(STARTUPINFO));
                // The interactive window station and desktop, so that the program appears on the
                // user's screen.
                startInfo.lpDesktop = @"winsta0\default";
                // With no application name the program is the first token of the command line; no
                // handles are inherited.
                if (!CreateProcessAsUser(primaryToken, null, CommandLine, IntPtr.Zero, IntPtr.Zero, false,
                    CREATE_UNICODE_ENVIRONMENT | CREATE_NEW_CONSOLE, environment, Environment.CurrentDirectory, ref startInfo, out processInfo))
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                EventLogging.WriteLog("Started as the console user: " + CommandLine);
            }
            finally
            {
                // Closing these handles does not stop the started process; it keeps running.
                if (processInfo.hThread != IntPtr.Zero) CloseHandle(processInfo.hThread);
                if (processInfo.hProcess != IntPtr.Zero) CloseHandle(processInfo.hProcess);
                if (environment != IntPtr.Zero) DestroyEnvironmentBlock(environment);
                if (primaryToken != IntPtr.Zero) CloseHandle(primaryToken);
                if (userToken != IntPtr.Zero) CloseHandle(userToken);
            }
        }
    }
}
