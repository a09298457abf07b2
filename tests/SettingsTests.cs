/*
 * Checks the settings layer: values written through Registry read back, keys never written read as
 * empty, and config values are looked up by key, with colours parsed from comma-separated hex
 * triples.
 */
using System.Drawing;
using DalnoVel;
using Xunit;

namespace Tests
{
    /// <summary>L5: Registry values stored and read back under Mono; config.xml read.</summary>
    public class SettingsTests
    {
        /// <summary>
        /// xUnit builds a fresh instance per test, so every test starts from a cleared store and
        /// the empty reads below hold whatever order the tests run in.
        /// </summary>
        public SettingsTests()
        {
            TestEnv.ClearRegistry();
        }

        [Fact]
        public void RegistryStoresAndReadsBack()
        {
            Assert.Equal("", Registry.ReadLoginStr());
            Assert.Equal("", Registry.ReadValue("UserName"));
            Registry.WriteLoginStr("L1");
            Registry.WriteValue("UserName", "bob");
            Registry.WriteCorpIDStr("5");
            Registry.WriteToday("Count", "3");
            Assert.Equal("L1", Registry.ReadLoginStr());
            Assert.Equal("bob", Registry.ReadValue("UserName"));
            Assert.Equal("5", Registry.ReadCorpIDStr());
            Assert.Equal("3", Registry.ReadToday("Count"));
            // A key never written reads as an empty string, not null.
            Assert.Equal("", Registry.ReadValue("Missing"));
            // For this subkey to exist, the writes must land under Software\CalraRelTests in the
            // machine hive.
            Assert.NotNull(Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\CalraRelTests"));
        }

        [Fact]
        public void ConfigIsReadBesideTheCallerAndColoursParse()
        {
            TestEnv.WriteConfig("LoadingTextColor", " 00, 76 ,FF", "Bad", "00,xx,00", "Short", "00,11");
            Assert.Equal("CalraRel", ConfigurationSettings.AppSettings["ZendenexName"]);
            Assert.Null(ConfigurationSettings.AppSettings["Nothing"]);
            // Each component is trimmed and read as hex, so " 00, 76 ,FF" gives 0, 118, 255.
            Assert.Equal(Color.FromArgb(0, 0x76, 0xFF), ConfigurationSettings.GetColor("LoadingTextColor"));
            // A non-hex component, too few components, or a missing key each yield black.
            Assert.Equal(Color.FromArgb(0, 0, 0), ConfigurationSettings.GetColor("Bad"));
            Assert.Equal(Color.FromArgb(0, 0, 0), ConfigurationSettings.GetColor("Short"));
            Assert.Equal(Color.FromArgb(0, 0, 0), ConfigurationSettings.GetColor("Nothing"));
        }
    }
}
