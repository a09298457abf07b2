/*
 * Starts external programs through the native CreateProcess in coredll.dll, using P/Invoke. Each
 * launcher passes null pointers for the security attributes, environment and current directory,
 * then closes the process and thread handles the call filled in. This way the caller keeps no
 * handles and does not wait for the child.
 */
using System;
using System.Runtime.InteropServices;

namespace DalnoVel
{
    public class WMCore
    {
        #region 系统官方资料代码
        [System.Runtime.InteropServices.DllImport("coredll.Dll", EntryPoint = "CreateProcess", SetLastError = true)]
        private static extern int CreateProcess(
        string strImageName,
        string strCmdLine,
        IntPtr pProcessAttributes,
        IntPtr pThreadAttributes,
        int bInheritsHandle,
        int dwCreationFlags,
        IntPtr pEnvironment,
        IntPtr pCurrentDir,
        IntPtr bArray,
        ProcessInfo oProc);

        /// <summary>
        /// Sequential layout lets the native call fill the four ints in order: process handle,
        /// thread handle, process ID, thread ID.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class ProcessInfo
        {
            public int hProcess;
            public int hThread;
            public int ProcessID;
            public int ThreadID;
        }
        [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "CloseHandle")]
        private static extern int CloseHandle(IntPtr hObject);
        private const int SW_MINIMIZED = 6;
        [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "ShowWindow")]
        private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);
        #endregion
        /// <summary>
        /// Starts the browser with Url as its command line. The return value is ignored, so launch
        /// failures are not reported; the process handles are closed.
        /// </summary>
        public static void OpenPIE(string Url)
        {
            ProcessInfo oProcessInfo = new ProcessInfo();
            // The URL is the whole command line, and the browser executable is named without a
            // path.
            CreateProcess("iexplore.exe", Url, IntPtr.Zero, IntPtr.Zero, 0, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, oProcessInfo);
            CloseHandle((IntPtr)oProcessInfo.hProcess);
            CloseHandle((IntPtr)oProcessInfo.hThread);

        }
        /// <summary>
        /// Starts the program at Path with Param as its command line. The return value is ignored
        /// and the handles are closed at once.
        /// </summary>
        public static void Open(string Path, string Param)
        {
            ProcessInfo oProcessInfo = new ProcessInfo();
            CreateProcess(Path, Param, IntPtr.Zero, IntPtr.Zero, 0, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, oProcessInfo);
            CloseHandle((IntPtr)oProcessInfo.hProcess);
            CloseHandle((IntPtr)oProcessInfo.hThread);
        }
        public WMCore()
        {
        }
    }
}
