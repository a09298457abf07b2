/*
 * Checks that WMCore.OpenPIE and WMCore.Open each write one CreateProcess line, in call order, to
 * native standard error as captured by TestEnv.NativeStderr.
 */
using DalnoVel;
using Xunit;

namespace Tests
{
    /// <summary>L7: WMCore starts processes through the phone's launcher (the coredll stand-in).</summary>
    public class PhoneTests
    {
        [Fact]
        public void OpenAndOpenPIEReachTheProcessLauncher()
        {
            string lines = TestEnv.NativeStderr(() =>
            {
                WMCore.OpenPIE("http://127.0.0.1/a?b=1");
                WMCore.Open(@"\Windows\app.exe", "-p 1");
            });
            // OpenPIE is expected to launch iexplore.exe with the URL as its argument.
            Assert.Equal("CreateProcess iexplore.exe http://127.0.0.1/a?b=1\nCreateProcess \\Windows\\app.exe -p 1\n", lines);
        }
    }
}
