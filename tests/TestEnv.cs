using System;
using System.IO;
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

        public static void ClearRegistry()
        {
            Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"Software\CalraRelTests", false);
        }
    }
}
