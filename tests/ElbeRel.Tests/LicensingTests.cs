using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using ElbeRel.Ares;
using ElbeRel.Core;
using ElbeRel.Core.Styles;
using ElbeRel.Licensing;
using Xunit;

namespace ElbeRel.Tests
{
    /// <summary>The licence gate and the licence manager against the refusing licence-server stand-in.</summary>
    [Collection("UserPreferences")]
    public class LicensingTests : IDisposable
    {
        /// <summary>Records every message; answers YesNo with <see cref="Yes"/> and Msg3 with <see cref="Button"/>.</summary>
        private sealed class RecordingUi : ILicenseUi
        {
            public readonly List<string> Seen = new List<string>();
            public bool Yes;
            public int Button = 2;
            public void Info(string m) => Seen.Add("info: " + m);
            public void Warning(string m) => Seen.Add("warning: " + m);
            public void Error(string m) => Seen.Add("error: " + m);
            public bool YesNo(string m) { Seen.Add("yesno: " + m); return Yes; }
            public bool IsInternetConnected() => true;
            public void OpenLicenseManager() => Seen.Add("license manager");
            public int Msg3(string m, string b1, string b2, string b3, int cross) { Seen.Add("msg3: " + m); return Button; }
            public void OpenWebsite(string url) => Seen.Add("web: " + url);
        }

        private readonly string _config = Path.GetTempFileName();
        private readonly HttpListener _server;
        private readonly RecordingUi _ui = new RecordingUi();
        private readonly List<string> _dialogs = new List<string>();

        public LicensingTests()
        {
            int port = FreePort();
            _server = Stubs.Servers.Program.Start(port);
            File.WriteAllText(_config, "{}");
            UserPreferences.OverridePath = _config;
            UserPreferences.Write(LicenseApi.ServerSetting, "http://127.0.0.1:" + port + "/license");
            LicenseService.Ui = _ui;
            ElbeRelDialog.ModalShower = f => { _dialogs.Add(f.Controls.Find("lblMessage", true).FirstOrDefault()?.Text ?? f.Text); return true; };
            LicensingGlobals.GLOBAL_MAC_ADDRESS = "";
            LicensingGlobals.ResetSession();
            LicensingGlobals.RefreshCulture();
        }

        public void Dispose()
        {
            _server.Close();
            UserPreferences.OverridePath = null;
            LicenseService.Ui = new DialogLicenseUi();
            ElbeRelDialog.ModalShower = null;
            File.Delete(_config);
        }

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void Gate_refuses_a_fresh_machine_and_a_logged_in_user()
        {
            // Fresh machine: no user, so the gate asks to open the licence manager and refuses.
            Assert.False(AresLicense.Allow("ELBEREL_ZIGZAG"));
            Assert.Contains(_ui.Seen, m => m.StartsWith("yesno: To use ElbeRel even in its free version"));
            Assert.True(LicensingGlobals.Initialize_Elberel_);
            Assert.Equal(ElberelLicenseType.Free_Elberel, LicensingGlobals.CAPCADLICENSE);

            // A user the server does not license: the licence prompt, whose second answer opens the manager.
            UserPreferences.Write("ElbeRel.User", "someone@example.com");
            _ui.Seen.Clear();
            Assert.False(AresLicense.Allow("ELBEREL_ROAD_SET"));
            Assert.Contains(_ui.Seen, m => m.StartsWith("msg3: A valid elberel license"));
            Assert.Contains("license manager", _ui.Seen);
        }

        [Fact]
        public void Gate_refuses_when_the_server_cannot_be_reached()
        {
            UserPreferences.Write(LicenseApi.ServerSetting, "http://127.0.0.1:" + FreePort() + "/license");
            UserPreferences.Write("ElbeRel.User", "someone@example.com");
            Assert.False(AresLicense.Allow("ELBEREL_ROAD_SET"));
            Assert.True(LicensingGlobals.IS_SERVER_DOWN);
            Assert.Contains(_ui.Seen, m => m.StartsWith("error: Error whilst trying to comunicate"));
        }

        [Fact]
        public void Registry_exempts_only_the_ungated_commands_and_asks_a_paid_licence_for_the_rest()
        {
            Assert.True(CommandLicenseRegistry.IsExempt("ELBEREL_UPDATE"));
            Assert.True(CommandLicenseRegistry.IsExempt("elberel_license_manager"));
            Assert.Equal(ElberelLicenseType.Free_Elberel, CommandLicenseRegistry.Tier("ELBEREL_UPDATE"));
            Assert.False(CommandLicenseRegistry.IsExempt("ELBEREL_ZIGZAG"));
            Assert.False(CommandLicenseRegistry.IsExempt(null));
            Assert.Equal(ElberelLicenseType.Rodoviario_Elberel, CommandLicenseRegistry.Tier("ELBEREL_ZIGZAG"));
        }

        [Fact]
        public void License_manager_login_trial_and_key_reach_the_server_and_show_its_refusal()
        {
            using (var form = new ElberelLicenseForm())
            {
                // A group name is not an e-mail address: no code by e-mail, and the form refuses a trial itself.
                Control("TextBox_user", form).Text = "acme";
                Assert.False(Control("CommandButton_SendKey", form).Enabled);
                Click("CommandButton_Trial", form);
                Assert.Contains(_dialogs, m => m.StartsWith("Trial only possible for an email address user"));

                Control("TextBox_user", form).Text = "someone@example.com";
                Click("CommandButton_SendKey", form);
                Assert.Contains(_dialogs, m => m.StartsWith("Some validation error has occurred"));

                Control("TextBox_key", form).Text = "abc123";
                Click("CommandButton_validate", form);
                Assert.Contains(_ui.Seen, m => m.StartsWith("error: Invalid key"));

                _ui.Yes = true;
                Click("CommandButton_Trial", form);
                Assert.Contains(_ui.Seen, m => m == "warning: Trial was already used.");
            }
        }

        private static Control Control(string name, Form form) => form.Controls.Find(name, true).Single();

        /// <summary>Raises the button's Click as a user's click does (the form is not shown).</summary>
        private static void Click(string name, Form form) =>
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Control(name, form), new object[] { EventArgs.Empty });
    }
}
