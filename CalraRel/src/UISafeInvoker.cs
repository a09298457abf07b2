/*
 * Lets worker threads post a handler back to the thread that created the invoker, through a hidden
 * Control whose handle the constructor forces into existence. BeginInvoke and Dispose lock the
 * same instance, so a post cannot interleave with disposal, and once control is null later posts
 * are silently dropped.
 */
using System;
using System.Windows.Forms;

namespace CalraRel
{
    /// <summary>
    /// 线程安全调用：在界面线程上创建，工作线程通过BeginInvoke把结果交给界面线程处理。
    /// Dispose之后的调用被忽略。
    /// </summary>
    public class UISafeInvoker : IDisposable
    {
        private Control control = new Control();

        public UISafeInvoker()
        {
            // 创建句柄，使BeginInvoke回到创建它的线程
            control.CreateControl();
            // Reading Handle is what creates the window handle on this thread; the local itself is
            // never read.
            IntPtr handle = control.Handle;
        }

        public void BeginInvoke(EventHandler handler, object sender, EventArgs e)
        {
            lock (this)
            {
                if (control != null)
                {
                    control.BeginInvoke(handler, sender, e);
                }
            }
        }

        public void Dispose()
        {
            lock (this)
            {
                if (control != null)
                {
                    control.Dispose();
                    control = null;
                }
            }
        }
    }
}
