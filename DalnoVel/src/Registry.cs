/*
 * Stores and reads string settings under HKEY_LOCAL_MACHINE. Login, CorpID and general values use
 * a key path built from the Regkey application setting, and the Today values use a fixed separate
 * path. Each method opens the key, reads or writes one value and closes it. Reads return "" when
 * the key or value is missing or any exception occurs. Writes create the key if it is absent and
 * do nothing visible on failure, so callers cannot tell a missing value from a failed operation.
 */
using System;

namespace DalnoVel
{
    public class Registry
    {
        /// <summary>
        /// Returns "" when the key or the LoginStr value is missing: GetValue then yields its
        /// default "", and the key is closed.
        /// </summary>
        public static string ReadLoginStr()
        {
            string retStr = "";
            try
            {
                Microsoft.Win32.RegistryKey RegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(SubKey);
                if (RegKey == null)
                    retStr = "";
                else
                {
                    retStr = RegKey.GetValue("LoginStr", "").ToString();
                    RegKey.Close();
                }
            }
            catch (Exception)
            {
            }

            // Exceptions are caught and discarded, so a failure to open or read the key also
            // yields "".
            return retStr;
        }

        public static void WriteLoginStr(string loginStr)
        {
            try
            {
                // CreateSubKey opens the key or creates it, along with any missing parents. The
                // first write therefore also creates the key that the read methods open.
                Microsoft.Win32.RegistryKey RegKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(SubKey);
                if (RegKey != null)
                {
                    RegKey.SetValue("LoginStr", loginStr);
                    RegKey.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes any named string value under the same key that ReadValue reads. A value written
        /// here with KeyName "ZoomLevel" is the one HtmlShow checks.
        /// </summary>
        public static void WriteValue(string KeyName, string Value)
        {
            try
            {
                Microsoft.Win32.RegistryKey RegKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(SubKey);
                if (RegKey != null)
                {
                    RegKey.SetValue(KeyName, Value);
                    RegKey.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns "" for a missing key or value, because GetValue falls back to its "" default. A
        /// stored value that is not a string comes back through ToString.
        /// </summary>
        public static string ReadValue(string KeyName)
        {
            string retStr = "";

            try
            {
                Microsoft.Win32.RegistryKey RegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(SubKey);
                if (RegKey == null)
                    retStr = "";
                else
                {
                    retStr = RegKey.GetValue(KeyName, "").ToString();
                    RegKey.Close();
                }
            }
            catch (Exception)
            {
            }

            return retStr;
        }

        /// <summary>
        /// Works like WriteValue, but under the fixed SubKeyToday path, which does not depend on
        /// the Regkey setting.
        /// </summary>
        public static void WriteToday(string KeyName, string Value)
        {
            try
            {
                Microsoft.Win32.RegistryKey RegKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(SubKeyToday);
                if (RegKey != null)
                {
                    RegKey.SetValue(KeyName, Value);
                    RegKey.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Works like ReadValue, but reads from SubKeyToday, returning "" when that key or value is
        /// missing or an error occurs.
        /// </summary>
        public static string ReadToday(string KeyName)
        {
            string retStr = "";

            try
            {
                Microsoft.Win32.RegistryKey RegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(SubKeyToday);
                if (RegKey == null)
                    retStr = "";
                else
                {
                    retStr = RegKey.GetValue(KeyName, "").ToString();
                    RegKey.Close();
                }
            }
            catch (Exception)
            {
            }

            return retStr;
        }

        /// <summary>
        /// Reads the CorpID value from the same key that holds LoginStr, returning "" if it is
        /// missing or any error occurs.
        /// </summary>
        public static string ReadCorpIDStr()
        {
            string retStr = "";
            try
            {
                Microsoft.Win32.RegistryKey RegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(SubKey);
                if (RegKey == null)
                    retStr = "";
                else
                {
                    retStr = RegKey.GetValue("CorpID", "").ToString();
                    RegKey.Close();
                }
            }
            catch (Exception)
            {
            }

            return retStr;
        }

        public static void WriteCorpIDStr(string corpID)
        {
            try
            {
                Microsoft.Win32.RegistryKey RegKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(SubKey);
                if (RegKey != null)
                {
                    RegKey.SetValue("CorpID", corpID);
                    RegKey.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Static fields are initialized before any static method runs, so SubKey is ready even
        /// though it is declared last. If the Regkey setting is missing, the indexer gives null and
        /// the path becomes "Software\" with nothing after it.
        /// </summary>
        private static string SubKey = "Software\\" + System.Configuration.ConfigurationSettings.AppSettings["Regkey"];
        private static string SubKeyToday = "Software\\Microsoft\\Today\\Items\\Zendenex";
    }

}
