/*
 * Checks the hook registration run by the POS program. Each hook is written as a numbered subkey
 * under the hooks key, with a caption, hook type, object name and parameter, and a Count value
 * records how many hooks there are. Each test starts from an empty hooks key so counts from other
 * tests don't carry over.
 */
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class HooksInTests
    {
        static void EmptyHooksKey()
        {
            // Passing false lets the delete go ahead when the key is missing; the key is then
            // recreated empty.
            Registry.LocalMachine.DeleteSubKeyTree(POS.Program.HooksKey, false);
            POS.Program.CreateHooksKey();
        }

        [Fact]
        public void HooksIn_AddsEachHookOnce()
        {
            EmptyHooksKey();
            Host.RunHooksIn("Q Givex");
            // After a second run there are still four hooks, so hooks that already exist are not
            // added again.
            Host.RunHooksIn("Q Givex");

            RegistryKey hooks = Registry.LocalMachine.OpenSubKey(POS.Program.HooksKey);
            Assert.Equal("4", hooks.GetValue("Count"));
            string[,] expected = { { "Tender End", "15", "TenderEnd" }, { "Start POS", "7", "StartPOS" }, { "Print Receipt", "1", "PrintReceipt" }, { "Tender Begin", "2", "TenderBegin" } };
            for (int i = 0; i < 4; i++)
            {
                // Subkeys are named with three digits starting at 000, in the order the hooks were
                // added.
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
            // Without "Givex" in the argument only three hooks are written and Tender Begin is
            // left out.
            Host.RunHooksIn("Q");

            RegistryKey hooks = Registry.LocalMachine.OpenSubKey(POS.Program.HooksKey);
            Assert.Equal("3", hooks.GetValue("Count"));
            Assert.Null(hooks.OpenSubKey("003"));
        }
    }
}
