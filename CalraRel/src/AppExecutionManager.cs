/*
 * Detects whether a named event already exists, to tell a first run of the application from later
 * ones. The constructor creates or opens a manual-reset, initially unsignaled event named appName
 * + "Event" through coredll. It then treats a last Win32 error of zero as a newly created event.
 * IsFirstInstance only reports that stored result, and Dispose closes the handle, so keep the
 * object alive while the app runs.
 */
using System;
using System.Runtime.InteropServices;

namespace CalraRel
{
    // 应用程序第一次/多次运行类
    class AppExecutionManager : IDisposable
    {
        // API: 创建/打开事件并返回事件句柄
        [DllImport("Coredll.dll", EntryPoint = "CreateEvent", SetLastError = true)]
        static extern IntPtr CreateEvent(
            IntPtr allWaysZero, //= 0, 
            bool ManualReset,   //= true, 
            bool InitialState,  //= false, 
            string AppName
            );

        // API: 关闭句柄
        [DllImport("Coredll.dll", EntryPoint = "CloseHandle", SetLastError = true)]
        static extern IntPtr CloseHandle(IntPtr handle);

        // 事件句柄
        private IntPtr _eventHandle = IntPtr.Zero;

        // 判断是否是第一次运行该程序
        private bool _isFirstInstance;

        // 构造函数
        public AppExecutionManager(string appName)
        {
            // 创建/打开事件，并返回事件句柄
            _eventHandle = CreateEvent(IntPtr.Zero, true, false, appName + "Event");
            // 根据最后一次Windows自定义错误码 判断程序是否已经执行过
            _isFirstInstance = (Marshal.GetLastWin32Error() == 0);
        }

        // 获取事件的Get性质方法
        public bool IsFirstInstance
        {
            get
            {
                return _isFirstInstance;
            }
        }

        // 关闭句柄并释放内存
        public void Dispose()
        {
            // A zero handle means CreateEvent returned no event, so there is nothing to close.
            if (_eventHandle != IntPtr.Zero)
            {
                CloseHandle(_eventHandle);
            }
        }
    }
}
