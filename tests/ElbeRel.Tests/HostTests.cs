/*
 * Drives the plug-in as a user would: each test hands typed lines to the host's script runner and
 * searches the text transcript it returns. Lines starting with @ act on the open dialog, and the
 * others are typed command input. Two tests go through WithSettings, which points preferences at a
 * temporary file for the duration of the body.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using CadHost;
using ElbeRel.Core;
using Xunit;

namespace ElbeRel.Tests
{
    /// <summary>Commands run as a user runs them: typed lines through the CAD host stand-in with the ARES plug-in.</summary>
    public class HostTests
    {
        private static string Run(params string[] lines) =>
            CadSession.RunScript(new[] { typeof(ElbeRel.Ares.AresComingSoon).Assembly }, lines);

        [Fact]
        public void PlineThenListShowsThePolylineWithHandleAndLayer()
        {
            var t = Run("PLINE 0,0 10,0 10,5", "LIST");
            // The exact LIST line fixes the layout and defaults (layer 0, colour BYLAYER, open) of
            // a new polyline.
            Assert.Contains("Polyline  handle 1C  layer 0  colour BYLAYER  open", t);
            Assert.Contains("vertex 2: 10,5", t);
            Assert.Contains("1 object(s).", t);
        }

        [Fact]
        public void ComingSoonCommandShowsItsDialogAndReturnsToThePromptWhenClosed()
        {
            // The stopwatch catches a click that blocked waiting for a dialog instead of acting on
            // the one already shown.
            var clock = Stopwatch.StartNew();
            var t = Run("ELBEREL_ABOUT", "@click OK", "LIST");
            Assert.True(clock.ElapsedMilliseconds < 2000, "the click waited for a dialog already shown");
            Assert.Contains("ELBEREL_ABOUT is not yet available in ARES (coming soon).", t);
            Assert.Contains("[dialog closed] \"Coming soon\"", t);
            // Zero objects shows that the coming-soon command drew nothing.
            Assert.Contains("0 object(s).", t);
        }

        [Fact]
        public void MisspeltCommandIsReportedAsUnknown()
        {
            Assert.Contains("Unknown command \"ELBEREL_ABUOT\".", Run("ELBEREL_ABUOT"));
        }

        // A settings file of the user's own, as the README's start copies one; the test's own settings are dropped after.
        private static void WithSettings(string item, string value, Action body)
        {
            // A new GUID name per call keeps runs from sharing a file. The finally block deletes
            // the file and clears the override even when the body throws.
            UserPreferences.OverridePath = Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid().ToString("N") + ".config");
            UserPreferences.Write(item, value);
            try { body(); }
            finally { File.Delete(UserPreferences.OverridePath); UserPreferences.OverridePath = null; }
        }

        [Fact]
        public void ClickingATabsTextSelectsThePageWhoseButtonsThenWork()
        {
            // Nothing listens on port 1 of the loopback address, so the editor's style calls fail
            // at once and it reports that.
            WithSettings("ElbeRel.StyleApiUrl", "http://127.0.0.1:1/styleapi", () =>     // no style API: the editor says so
            {
                var t = Run("ELBEREL_CAPSTYLE_EDITOR", "@click OK", "@click Novo", "@click Layers", "@click QA: comparar com DWG", "@click Fechar", "@close");
                Assert.Contains("[dialog] \"QA de Camadas — Editor vs. DWG\" (LayerQaResultsDialog, modal)", t);
            });
        }

        [Fact]
        public void SelfTestsRunOnTheCodesOwnSettingsWhateverServersTheUsersSettingsName()
        {
            WithSettings("dc.apiUrl", "http://127.0.0.1:8790/catalog/", () => CadSession.OnUiThread(() =>
            {
                var output = new StringWriter();
                // Output goes to the StringWriter so that a failing self-test run can show its
                // full text as the assertion message.
                var session = new CadSession(output, false);
                session.Load(typeof(ElbeRel.Ares.AresComingSoon).Assembly.Location);
                // RunSelfTests must return 0; the PASS line then shows the catalog check ran under
                // the overridden dc.apiUrl.
                Assert.True(session.RunSelfTests() == 0, output.ToString());
                Assert.Contains("PASS Geometry.DcCatalogSelfTest", output.ToString());
            }));
        }
    }
}
