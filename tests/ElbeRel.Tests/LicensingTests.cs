/*
 * Checks the licence gate and licence manager against a local licence server that refuses every
 * user and key. Each test gets a new class instance, so the constructor's fresh server, empty
 * config and reset licensing globals start every test as an unlicensed new machine. RecordingUi
 * replaces the dialogs so prompts become searchable strings. The host-driven test switches back to
 * real dialogs and scripts the clicks instead, and Dispose restores the dialog UI and modal shower
 * whichever path ran.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using CadHost;
using ElbeRel.Ares;
using ElbeRel.Core;
using ElbeRel.Core.Styles;
using ElbeRel.Licensing;
using Teigha.Runtime;
using Xunit;


namespace ElbeRel.Tests
{
    /// <summary>The licence gate and the licence manager against the refusing licence-server stand-in.</summary>
    public class LicensingTests : IDisposable
    {
        /// <summary>Records every message; answers No, and the second button (licence manager) of a three-button prompt.</summary>
        private sealed class RecordingUi : ILicenseUi
        {
            /// <summary>
            /// Every prompt is recorded with a prefix naming its kind, so assertions can match by
            /// StartsWith.
            /// </summary>
            public readonly List<string> Seen = new List<string>();
            public void Info(string m) => Seen.Add("info: " + m);
            public void Warning(string m) => Seen.Add("warning: " + m);
            public void Error(string m) => Seen.Add("error: " + m);
            public bool YesNo(string m) { Seen.Add("yesno: " + m); return false; }
            public bool IsInternetConnected() => true;
            public void OpenLicenseManager() => Seen.Add("license manager");
            /// <summary>
            /// Returning 2 picks the second button of the three-button prompt, the one that opens
            /// the licence manager.
            /// </summary>
            public int Msg3(string m, string b1, string b2, string b3, int cross) { Seen.Add("msg3: " + m); return 2; }
            public void OpenWebsite(string url) => Seen.Add("web: " + url);
        }

        private readonly string _config = Path.GetTempFileName();
        private readonly HttpListener _server;
        private readonly RecordingUi _ui = new RecordingUi();

        public LicensingTests()
        {
            int port = FreePort();
            _server = Stubs.Servers.Program.Start(port);
            File.WriteAllText(_config, "{}");
            UserPreferences.OverridePath = _config;
            UserPreferences.Write(LicenseApi.ServerSetting, "http://127.0.0.1:" + port + "/license");
            LicenseService.Ui = _ui;
            // Clearing the MAC address and session state keeps one test's licensing result from
            // carrying into the next.
            LicensingGlobals.GLOBAL_MAC_ADDRESS = "";
            LicensingGlobals.ResetSession();
            LicensingGlobals.RefreshCulture();
        }

        public void Dispose()
        {
            _server.Close();
            UserPreferences.OverridePath = null;
            // The constructor replaced the UI with RecordingUi, and the host test also sets its
            // own, so both are put back here.
            LicenseService.Ui = new DialogLicenseUi();
            ElbeRelDialog.ModalShower = null;
            File.Delete(_config);
        }

        private static int FreePort()
        {
            // Binding to port 0 yields a port free at that moment; stopping at once leaves it
            // unused for the caller.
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
            // With no user stored, the gate asks whether to open the licence manager; the recorded
            // answer is No, so Allow returns false.
            Assert.Contains(_ui.Seen, m => m.StartsWith("yesno: To use ElbeRel even in its free version"));
            Assert.True(LicensingGlobals.Initialize_Elberel_);
            // Even the refused call initialises licensing and settles on the free tier.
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
            // Points the licence setting at a new free port where nothing listens, so the request
            // cannot connect.
            UserPreferences.Write(LicenseApi.ServerSetting, "http://127.0.0.1:" + FreePort() + "/license");
            UserPreferences.Write("ElbeRel.User", "someone@example.com");
            Assert.False(AresLicense.Allow("ELBEREL_ROAD_SET"));
            // The failed connection sets the server-down flag and shows an error rather than a
            // licence prompt.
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
            // Null is not exempt; the line before shows the check ignores case.
            Assert.False(CommandLicenseRegistry.IsExempt(null));
            Assert.Equal(ElberelLicenseType.Rodoviario_Elberel, CommandLicenseRegistry.Tier("ELBEREL_ZIGZAG"));
        }

        [Fact]
        public void From_the_host_the_prompt_opens_the_license_manager_whose_login_and_key_are_refused()
        {
            // Real dialogs are used so that the scripted @ lines can click the prompt and the
            // licence manager.
            LicenseService.Ui = new DialogLicenseUi();
            string t = CadSession.RunScript(new[] { typeof(GatedProbe).Assembly }, new[]
            {
                "LICENSING_PROBE", "@click OK",                                     // prompt: open the licence manager
                "@set TextBox_user acme", "@click CommandButton_SendKey",             // a group name: no code by e-mail
                "@set TextBox_user someone@example.com", "@click CommandButton_SendKey", "@click OK",
                "@set TextBox_key abc123", "@click CommandButton_validate", "@click OK",
                "@close",
            });
            Assert.Contains("Wish to open license manager?", t);
            Assert.Contains("(ElberelLicenseForm, modal)", t);
            // Exactly one validation-error message appears in the transcript.
            Assert.Single(Regex.Matches(t, "Some validation error has occurred"));
            Assert.Contains("Invalid key - they expire in 10 minutes.", t);
            Assert.Contains("allowed: False", t);
        }
    }

    /// <summary>A gated command as every ARES command calls the gate (test code: no such command ships).</summary>
    public class GatedProbe
    {
        /// <summary>
        /// The probe runs as a host command and prints the gate's answer, so the transcript's
        /// "allowed: False" shows the outcome after the manager closed.
        /// </summary>
        [CommandMethod("LICENSING_PROBE")]
        public void Run() => Teigha.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor
            .WriteMessage("allowed: " + AresLicense.Allow("ELBEREL_ZIGZAG") + "\n");
    }
}
