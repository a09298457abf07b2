/*
 * Entry point that allows one running instance. A second instance returns at once, and the first
 * runs StartForm with the first command-line argument, or an empty string if there is none.
 */
using System;
using System.Windows.Forms;

namespace CalraRel
{
    static class Program
    {
        /// <summary>
        /// 程序入口：只允许运行一个实例。参数"New"打开最新内容，"Login"打开用户登录
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            using (AppExecutionManager manager = new AppExecutionManager("CalraRel"))
            {
                if (!manager.IsFirstInstance)
                {
                    return;
                }
                Application.Run(new StartForm(args.Length > 0 ? args[0] : ""));
            }
        }
    }
}
