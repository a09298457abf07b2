using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Writes config.xml beside the assemblies from the program's own config.xml, with the given
    /// keys changed or added, and clears the registry key the tests use.
    /// </summary>
    static class TestEnv
    {
        public static string Dir = Path.GetDirectoryName(new Uri(typeof(TestEnv).Assembly.CodeBase).LocalPath);

        static ZendenexServer.Server service;

        /// <summary>The service stand-in on a free loopback port, started once for the run.</summary>
        public static ZendenexServer.Server Service
        {
            get
            {
                if (service == null)
                    service = ZendenexServer.Server.Start(FreePort());
                return service;
            }
        }

        public static int FreePort()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        /// <summary>config.xml pointing at the stand-in, a clean registry key and cache, and a login if a user is given.</summary>
        public static DalnoVel.API Connect(string user = null, string password = null)
        {
            WriteConfig("apiHeadURL", Service.BaseUrl);
            ClearRegistry();
            // The program keeps the channel list (with the stand-in's address in it) for a day.
            File.Delete(Path.Combine(Dir, "cache", "zidlist.xml"));
            if (user != null)
                DalnoVel.Registry.WriteLoginStr(new DalnoVel.API().ReturnLoginInfo("U=" + user + "&P=" + password + "&").LoginStr);
            return new DalnoVel.API();
        }

        public static void WriteConfig(params string[] keyValues)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(Dir, "program.config.xml"));
            XmlNode settings = doc.GetElementsByTagName("appSettings")[0];
            for (int i = 0; i < keyValues.Length; i += 2)
            {
                XmlElement add = (XmlElement)settings.SelectSingleNode("add[@key='" + keyValues[i] + "']");
                if (add == null)
                {
                    add = doc.CreateElement("add");
                    add.SetAttribute("key", keyValues[i]);
                    settings.AppendChild(add);
                }
                add.SetAttribute("value", keyValues[i + 1]);
            }
            doc.Save(Path.Combine(Dir, "config.xml"));
        }

        [DllImport("libc")] static extern int dup(int fd);
        [DllImport("libc")] static extern int dup2(int fd, int to);
        [DllImport("libc")] static extern int open(string path, int flags);
        [DllImport("libc")] static extern int close(int fd);

        /// <summary>What native code writes on standard error while the action runs.</summary>
        public static string NativeStderr(Action action)
        {
            string file = Path.GetTempFileName();
            int saved = dup(2), fd = open(file, 1);
            dup2(fd, 2);
            close(fd);
            try { action(); }
            finally
            {
                dup2(saved, 2);
                close(saved);
            }
            return File.ReadAllText(file);
        }

        public static void ClearRegistry()
        {
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"Software\CalraRelTests", false);
        }
    }
}
