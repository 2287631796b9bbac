/*
 * Checks that StartPOS installs its custom buttons and the failed transactions table, shows an
 * install message and then a licence message, and returns false when unlicensed. A second run with
 * the Givex text file adds only the Givex button and leaves a single PaymentBridge button.
 */
using System.Windows.Forms;
using RMSPaymentAddin;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void StartPOS_InstallsButtonsOnceAndTheTable_AndReportsUnlicensed()
        {
            POS.Session session = Host.NewSession();
            bool result = true;
            // Two message boxes are expected, the install notice and the licence notice, and each
            // is closed with Ui.Ok.
            var windows = Ui.Drive(() => result = new StartPOS().Process(session), Ui.Ok, Ui.Ok);

            Assert.False(result);
            Assert.Contains("installed", windows[0]);
            Assert.Contains("not licensed", windows[1]);
            Assert.Single(session.Query("SELECT ID FROM CustomButtons WHERE Command = 'RMSPaymentAddin.PaymentBridge'"));
            Assert.Empty(session.Query("SELECT ID FROM CustomButtons WHERE Command = 'RMSPaymentAddin.GivexButton'"));
            Assert.Single(session.Query("SELECT name FROM sqlite_master WHERE name = 'DRALEVOFailedTransactions'"));

            Host.WithGivexTxt(() => windows = Ui.Drive(() => new StartPOS().Process(session), Ui.Ok, Ui.Ok));
            // Two windows appear again, and the PaymentBridge button is not added a second time.
            Assert.Equal(2, windows.Count);
            Assert.Single(session.Query("SELECT ID FROM CustomButtons WHERE Command = 'RMSPaymentAddin.PaymentBridge'"));
            Assert.Equal(2, (int)session.Query("SELECT Number FROM CustomButtons WHERE Command = 'RMSPaymentAddin.GivexButton'")[0][0]);
        }
    }
}
