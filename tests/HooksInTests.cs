using System.Reflection;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class HooksInTests
    {
        static void RunHooksIn(string arguments)
        {
            // Mono's registry is cached per process, so the built HooksIn.exe runs in this one.
            string exe = Path.Combine(Path.GetDirectoryName(typeof(HooksInTests).Assembly.Location), "HooksIn.exe");
            Assembly.LoadFrom(exe).EntryPoint.Invoke(null, new object[] { arguments.Split(' ') });
        }

        static RegistryKey EmptyHooksKey()
        {
            Registry.LocalMachine.DeleteSubKeyTree(POS.Program.HooksKey, false);
            RegistryKey hooks = Registry.LocalMachine.CreateSubKey(POS.Program.HooksKey);
            hooks.SetValue("Count", "0");
            return hooks;
        }

        [Fact]
        public void HooksIn_AddsEachHookOnce()
        {
            RegistryKey hooks = EmptyHooksKey();
            RunHooksIn("Q Givex");
            RunHooksIn("Q Givex");

            hooks = Registry.LocalMachine.OpenSubKey(POS.Program.HooksKey);
            Assert.Equal("4", hooks.GetValue("Count"));
            string[,] expected = { { "Tender End", "15", "TenderEnd" }, { "Start POS", "7", "StartPOS" }, { "Print Receipt", "1", "PrintReceipt" }, { "Tender Begin", "2", "TenderBegin" } };
            for (int i = 0; i < 4; i++)
            {
                RegistryKey hook = hooks.OpenSubKey(i.ToString("000"));
                Assert.Equal("RMS Payment Addin: " + expected[i, 0], hook.GetValue("Caption"));
                Assert.Equal(expected[i, 1], hook.GetValue("HookType"));
                Assert.Equal("RMSPaymentAddin." + expected[i, 2], hook.GetValue("ObjectName"));
                Assert.Equal("1", hook.GetValue("Parameter"));
            }
            Assert.Null(hooks.OpenSubKey("004"));
        }

        [Fact]
        public void HooksIn_WithoutGivex_AddsNoTenderBegin()
        {
            EmptyHooksKey();
            RunHooksIn("Q");

            RegistryKey hooks = Registry.LocalMachine.OpenSubKey(POS.Program.HooksKey);
            Assert.Equal("3", hooks.GetValue("Count"));
            Assert.Null(hooks.OpenSubKey("003"));
        }
    }
}
