/*
 * Exercises the payment bridge button and the settings forms it opens. The main form's Givex
 * button is enabled only when the Givex text file is present. Givex settings and the licence form
 * both save through the session's settings, and both check for administrator rights. A nested form
 * opens modally during a button click, so the handler that clicks is followed by the handler for
 * the form it opens, and the outer form is closed once that click returns.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using QSRulesInterface;
using RMSPaymentAddin;
using Xunit;

namespace Tests
{
    public class PaymentBridgeTests
    {
        [Fact]
        public void PaymentBridge_OpensTheForm_GivexSettingsOnlyWithGivexTxt()
        {
            POS.Session session = Host.NewSession();
            bool result = false;
            bool givexEnabled = true;
            string version = "";
            // Process does not return until the form closes, so the handler reads the controls and
            // closes the form before the result is checked.
            var windows = Ui.Drive(() => result = new PaymentBridge().Process(session), f =>
            {
                givexEnabled = Ui.Get<Button>(f, "btnGivexCfg").Enabled;
                version = Ui.Get<Label>(f, "lblVersion").Text;
                Assert.NotNull(f.Icon);
                f.Close();
            });

            Assert.True(result);
            // Each window is recorded as the form's type name followed by its title.
            Assert.Equal("PaymentBridgeFrm: RMS Payment Bridge", windows[0]);
            Assert.False(givexEnabled);
            Assert.Equal(typeof(PaymentBridge).Assembly.GetName().Version.ToString(), version);

            // WithGivexTxt provides the Givex text file only while the action runs, and the button
            // is enabled during that time.
            Host.WithGivexTxt(() => Ui.Drive(() => new PaymentBridge().Process(session), f => { givexEnabled = Ui.Get<Button>(f, "btnGivexCfg").Enabled; f.Close(); }));
            Assert.True(givexEnabled);
        }

        [Fact]
        public void GivexSettings_AdminSavesTheVariable_OthersAreRefused()
        {
            QSSession qs = Host.Qs(Host.NewSession());
            QSSession clerk = Host.Qs(Host.NewSession(1, 2));
            List<string> windows = null, refused = null;
            Host.WithGivexTxt(() =>
            {
                // The second handler runs on the Givex settings form opened by the click, and the
                // bridge form is closed only after that form returns.
                windows = Ui.Drive(() => new PaymentBridgeFrm { qs = qs }.ShowDialog(), f => { Ui.Click(f, "btnGivexCfg"); f.Close(); }, f =>
                {
                    Ui.Get<NumericUpDown>(f, "nudGivexVar").Value = 3;
                    Ui.Click(f, "btnOK");
                });
                // The clerk session from Host.NewSession(1, 2) gets a message box instead of the
                // settings form, so Ui.Ok handles it.
                refused = Ui.Drive(() => new PaymentBridgeFrm { qs = clerk }.ShowDialog(), f => { Ui.Click(f, "btnGivexCfg"); f.Close(); }, Ui.Ok);
            });
            Assert.Equal("GivexSettingsFrm: Givex Settings", windows[1]);
            Assert.Equal("3", qs.GetSetting("Givex Session Variable"));
            Assert.Contains("Administrative rights are required.", refused[1]);
        }

        [Fact]
        public void SoftwareLicense_StoresTheValues_AndReportsUnlicensedForAWrongCode()
        {
            QSSession qs = Host.Qs(Host.NewSession());
            var windows = Ui.Drive(() => new PaymentBridgeFrm { qs = qs }.ShowDialog(), f => { Ui.Click(f, "btnLicense"); f.Close(); }, f =>
            {
                Ui.Get<TextBox>(f, "tbMerchantID").Text = "123456";
                Ui.Get<TextBox>(f, "tbTerminalID").Text = "0001";
                Ui.Get<TextBox>(f, "tbLicenseCode").Text = "000000000000000000000000";
                Ui.Click(f, "btnOK");
            }, Ui.Ok);

            // Merchant, terminal and licence values are saved as register settings even though the
            // third window then reports the code as not licensed.
            Assert.Equal("123456", qs.GetRSetting("MerchantID"));
            Assert.Equal("0001", qs.GetRSetting("TerminalID"));
            Assert.Equal("000000000000000000000000", qs.GetRSetting("LicenseCode"));
            Assert.Contains("not licensed", windows[2]);
        }

        [Fact]
        public void SoftwareLicense_HonoursAdminRequired()
        {
            QSSession qs = Host.Qs(Host.NewSession(1, 2));
            qs.SetSetting("Admin Required", "true");
            var windows = Ui.Drive(() => new PaymentBridgeFrm { qs = qs }.ShowDialog(), f => { Ui.Click(f, "btnLicense"); f.Close(); }, Ui.Ok);
            // Only two windows appear, so with Admin Required set the licence form never opens for
            // this session.
            Assert.Contains("Administrative rights are required.", windows[1]);
            Assert.Equal(2, windows.Count);
        }
    }
}
