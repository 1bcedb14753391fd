using System.Reflection;
using CadHost;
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
            Assert.Contains("Polyline  handle 1C  layer 0  colour BYLAYER  open", t);
            Assert.Contains("vertex 2: 10,5", t);
            Assert.Contains("1 object(s).", t);
        }

        [Fact]
        public void ComingSoonCommandShowsItsDialogAndReturnsToThePromptWhenClosed()
        {
            var t = Run("ELBEREL_ABOUT", "@click OK", "LIST");
            Assert.Contains("ELBEREL_ABOUT is not yet available in ARES (coming soon).", t);
            Assert.Contains("[dialog closed] \"Coming soon\"", t);
            Assert.Contains("0 object(s).", t);
        }

        [Fact]
        public void MisspeltCommandIsReportedAsUnknown()
        {
            Assert.Contains("Unknown command \"ELBEREL_ABUOT\".", Run("ELBEREL_ABUOT"));
        }
    }
}
