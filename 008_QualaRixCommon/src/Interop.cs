/*
 * Launches an exe from a folder. On a platform other than Windows NT it uses Process.Start and
 * reports true, or throws. On Windows it takes the token of the user at the physical console
 * session and starts the exe with that token on the interactive desktop. It then closes the token
 * and the returned process and thread handles, so nothing stays open after the call. It returns
 * whether the start succeeded.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace QualaRix.Common
{
    /// <summary>
    /// Starts a program for the user from the background service: on Windows, where the service
    /// runs as LocalSystem in session 0, in the session of the logged-on user (with that user's
    /// token); elsewhere as an ordinary child process.
    /// </summary>
    public class Interop
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct STARTUPINFO
        {
            /// <summary>
            /// Must hold the structure's size so the API can tell which layout it was given; it is
            /// set with Marshal.SizeOf where the structure is built.
            /// </summary>
            public int cb;
            public string lpReserved, lpDesktop, lpTitle;
            public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
            public short wShowWindow, cbReserved2;
            public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_INFORMATION
        {
            public IntPtr hProcess, hThread;
            public int dwProcessId, dwThreadId;
        }

        [DllImport("kernel32.dll")]
        private static extern uint WTSGetActiveConsoleSessionId();

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQueryUserToken(uint sessionId, out IntPtr token);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcessAsUser(IntPtr token, string application, string commandLine, IntPtr processAttributes,
            IntPtr threadAttributes, bool inheritHandles, uint creationFlags, IntPtr environment, string currentDirectory,
            ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation);

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr handle);

        public static bool CreateProcess(string exeName, string folder)
        {
            string exe = Path.Combine(folder, exeName);
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                Process.Start(new ProcessStartInfo(exe) { WorkingDirectory = folder, UseShellExecute = false });
                return true;
            }
            IntPtr token;
            // Fails when no user is logged on at the console or the caller lacks the needed
            // privilege; then nothing is started and false is returned.
            if (!WTSQueryUserToken(WTSGetActiveConsoleSessionId(), out token))
            {
                return false;
            }
            // "winsta0\\default" names the interactive window station and desktop, so the user can
            // see the program's windows.
            var startup = new STARTUPINFO { cb = Marshal.SizeOf(typeof(STARTUPINFO)), lpDesktop = "winsta0\\default" };
            PROCESS_INFORMATION process;
            // A null command line makes the exe path the whole command, so no arguments are
            // passed; the null environment and false inheritHandles pass none of the caller's
            // handles.
            bool started = CreateProcessAsUser(token, exe, null, IntPtr.Zero, IntPtr.Zero, false, 0, IntPtr.Zero, folder, ref startup, out process);
            // The token is closed whether or not the start worked, so its handle is never left
            // open.
            CloseHandle(token);
            if (started)
            {
                // The returned handles are only valid after a successful start, so they are closed
                // only then.
                CloseHandle(process.hThread);
                CloseHandle(process.hProcess);
            }
            return started;
        }
    }
}
