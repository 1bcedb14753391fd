/*
 * Tests package downloads, the profile download feeding sign insertion, and the AutoCAD and ARES
 * update commands against a local HTTP file server. Each test gets a fresh temp folder and a new
 * server on a free loopback port, and the server's root is that folder's "served" subfolder. Tests
 * drop files there with Serve, then drive either CapServerFiles directly or the CAD host scripts.
 * The registry value ELBEREL_PATH or ELBEREL_PATH_ARES points the loaders at a temp install and is
 * removed in finally blocks, so no run leaves it behind.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ElbeRel.Server;
using Microsoft.Win32;
using Xunit;

namespace ElbeRel.Tests
{
    /// <summary>Server files and updates: package download (ELBEREL_PROFILES), the AutoCAD loader and its update command,
    /// each against the file-server stand-in started here on a free 127.0.0.1 port.</summary>
    [Collection("UserPreferences")]
    public class UpdateTests : IDisposable
    {
        /// <summary>
        /// Fields are built per instance, and xUnit creates one instance per test, so every test
        /// gets its own unique folder, port and server.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "elberel-update-" + Guid.NewGuid().ToString("N"));
        private readonly HttpListener _server;
        private readonly string _url;

        public UpdateTests()
        {
            Directory.CreateDirectory(_dir);
            // Binding to port 0 makes the OS choose a free port; the listener is stopped right
            // away so the HTTP server can take that port.
            var l = new TcpListener(IPAddress.Loopback, 0); l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
            // The root must be set before Start, since the server serves from it; Served("")
            // resolves to _dir/served.
            Stubs.Servers.FileServer.Root = Served("");
            _server = Stubs.Servers.Program.Start(port);
            _url = "http://127.0.0.1:" + port + "/files/";
        }

        public void Dispose()
        {
            ((IDisposable)_server).Dispose();
            // Cleanup errors are swallowed so a file still held open cannot fail the test after
            // its assertions passed.
            try { Directory.Delete(_dir, true); } catch { }
        }

        private string Served(string rel) => Path.Combine(_dir, "served", rel);

        private void Serve(string rel, string text)
        {
            // Creates any parent folders the relative path names, so nested package paths like
            // "signs-brasil/regulamentacao/R-1.txt" can be served.
            Directory.CreateDirectory(Path.GetDirectoryName(Served(rel)));
            File.WriteAllText(Served(rel), text);
        }

        // cad-console elberel.ini.dll: the AutoCAD host stand-in loads the loader (its extension application runs Initialize) and runs the lines.
        private static string OnAutoCad(params string[] lines) =>
            CadHost.CadSession.RunScript(new[] { typeof(elberel.ini.acad.ExtensionApp).Assembly }, lines);

        [Fact]
        public void PackageDownload_SecondRunSkipsUnchanged_SyncMirrorsTheServer()
        {
            Serve("signs-brasil/regulamentacao/R-1.txt", "PARE");
            Serve("signs-brasil/R-2.txt", "DE A PREFERENCIA");
            string dest = Path.Combine(_dir, "library", CapServerFiles.PackageFolder("signs", "Brasil"));

            // Both files are new locally, so the first run downloads 2 and skips none.
            var first = CapServerFiles.DownloadPackage("signs-brasil", dest, true, true, _url, 10000);
            Assert.Equal((2, 0, 0), (first.Downloaded, first.Skipped, first.Failed));
            Assert.Equal("PARE", File.ReadAllText(Path.Combine(dest, "regulamentacao", "R-1.txt")));

            // Only R-2 changes on the server, so the next run should download 1 file and skip R-1
            // as unchanged.
            Serve("signs-brasil/R-2.txt", "DE A PREFERENCIA!");          // changed on the server
            File.WriteAllText(Path.Combine(dest, "stray.txt"), "local only");
            // The fourth argument is false here, so the local-only stray.txt must survive.
            var second = CapServerFiles.DownloadPackage("signs-brasil", dest, true, false, _url, 10000);
            Assert.Equal((1, 1, 0), (second.Downloaded, second.Skipped, second.Failed));
            Assert.True(File.Exists(Path.Combine(dest, "stray.txt")));     // no sync: kept

            // Nothing changed since the previous run, so both files are skipped (0, 2, 0), and
            // sync now deletes stray.txt because the server lacks it.
            var synced = CapServerFiles.DownloadPackage("signs-brasil", dest, true, true, _url, 10000);
            Assert.Equal((0, 2, 0), (synced.Downloaded, synced.Skipped, synced.Failed));
            Assert.False(File.Exists(Path.Combine(dest, "stray.txt")));
        }

        [Fact]
        public void Profiles_SignsDownloadedAsTheProjectFolderAreInsertedByCode()
        {
            // This test serves the stored sign package from the build output instead of the
            // per-test served folder.
            Stubs.Servers.FileServer.Root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "files");   // the stored sign package
            // Preferences are redirected to a temp config so FileServerUrl points the profile
            // download at this test's server; the collection attribute keeps other preference
            // tests from running alongside.
            ElbeRel.Core.UserPreferences.OverridePath = Path.Combine(_dir, "elberel.config");
            ElbeRel.Core.UserPreferences.Write("FileServerUrl", _url);
            ElbeRel.Ares.AresLicense.EnforceLicensing = false;
            try
            {
                // The script sets the project folder, downloads the Brasil profile with
                // chkSetFolder on so the package becomes the project's sign folder, then inserts
                // R-1 at 10,10 and lists the drawing.
                var t = CadHost.CadSession.RunScript(new[] { typeof(ElbeRel.Ares.AresLicense).Assembly }, new[] {
                    "ELBEREL_PROJECT_CONFIG", "@set txtFolder " + _dir, "@click OK",
                    "ELBEREL_PROFILES", "@set cboProfile Brasil", "@set txtLibrary " + Path.Combine(_dir, "library"),
                    "@set chkSetFolder true", "@click btnDownload", "@close",
                    "ELBEREL_ROAD_SIGN_INSERT", "@set txtSign R-1", "@click btnInsert", "10,10", "LIST" });
                Assert.Contains("block R-1 at 10,10", t);
            }
            finally { ElbeRel.Ares.AresLicense.EnforceLicensing = true; ElbeRel.Core.UserPreferences.OverridePath = null; }
        }

        [Fact]
        public void PackageDownload_FailedListingLeavesTheFolderAndSaysWhy()
        {
            // Nothing is served under dwg-xx, so listing the package fails before any file work.
            string dest = Path.Combine(_dir, "library", "dwg-xx");
            Directory.CreateDirectory(dest);
            File.WriteAllText(Path.Combine(dest, "mine.dwg"), "x");

            var r = CapServerFiles.DownloadPackage("dwg-xx", dest, true, true, _url, 10000);

            // With the listing failed, all counts stay zero and the first log line gives the
            // reason; the existing mine.dwg is kept even though sync was requested.
            Assert.Equal((0, 0, 0), (r.Downloaded, r.Skipped, r.Failed));
            Assert.Contains("listing of dwg-xx failed", r.Log[0]);
            Assert.True(File.Exists(Path.Combine(dest, "mine.dwg")));
        }

        [Fact]
        public void AutoCadLoader_UpdateFetchesChangedFiles_InitializeAppliesStagedFilesAndRestoresTheMenu()
        {
            // The trailing separator matters because later paths are built by plain concatenation,
            // as in install + "elberel.config".
            string install = Path.Combine(_dir, "install") + Path.DirectorySeparatorChar;
            string log = Path.Combine(Path.GetTempPath(), "elberel.ini.acad.log");
            var acad = (Autodesk.AutoCAD.Interop.AcadApplication)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\ElbeRel"))
            {
                try
                {
                    // no install path: the loader's own message, nothing else runs
                    key.DeleteValue("ELBEREL_PATH", false);
                    // Deleting the log first means the assertion below sees only this run's
                    // output.
                    File.Delete(log);
                    var t = OnAutoCad("@click OK", "PLINE 0,0 1,1");
                    Assert.Contains("It wasn't possible to determine ElbeRel initial folder", t);
                    Assert.Contains("Unknown command \"PLINE\".", t);                  // the AutoCAD host's own command table
                    Assert.DoesNotContain("Initialize complete", File.ReadAllText(log));

                    // From here the loader can find the install, whose config points it at the
                    // test server.
                    key.SetValue("ELBEREL_PATH", install);
                    Directory.CreateDirectory(Path.Combine(install, "2027"));
                    File.WriteAllText(install + "elberel.config", "{\n  \"FileServerUrl\": \"" + _url + "\"\n}");
                    File.WriteAllText(install + "elberel.dvb", "old");
                    Serve("elberel/elberel.dvb", "new");
                    Serve("elberel/elberel.cuix", "menu");
                    Serve("elberel/Support/elberel.lsp", "(princ)");

                    // Three files are reported: elberel.dvb differs from the local "old", and the
                    // cuix and lsp files are missing locally.
                    Assert.Contains("ElbeRel update: 3 updated", OnAutoCad("ELBEREL_UPDATE", "@click OK"));
                    Assert.Equal("new", File.ReadAllText(install + "elberel.dvb"));
                    Assert.Equal("(princ)", File.ReadAllText(Path.Combine(install, "Support", "elberel.lsp")));
                    Assert.Equal("ELBEREL", acad.MenuGroups.Item(0).Name);        // the new menu file was loaded

                    // nothing changed since: nothing written, no dialog
                    Assert.DoesNotContain("[dialog]", OnAutoCad("ELBEREL_UPDATE"));
                    // A second plain update finds all 3 files matching, so it writes nothing and
                    // only the log records the result.
                    Assert.Contains("0 updated, 3 up to date", File.ReadAllText(log));

                    // a file held by the session is staged, and the next load applies it
                    Serve("elberel/2027/elberel.core.dll", "v2");
                    File.WriteAllText(install + "2027/elberel.core.dll".Replace('/', Path.DirectorySeparatorChar), "v1");
                    // Opening the local DLL with FileShare.None keeps it from being overwritten,
                    // so the forced update must stage v2 instead and v1 stays in place.
                    using (new FileStream(Path.Combine(install, "2027", "elberel.core.dll"), FileMode.Open, FileAccess.Read, FileShare.None))
                        Assert.Contains("1 staged", OnAutoCad("ELBEREL_FORCE_UPDATE", "@click OK"));
                    Assert.Equal("v1", File.ReadAllText(Path.Combine(install, "2027", "elberel.core.dll")));
                    // Unloading the menu lets the next start show that Initialize loads it again.
                    acad.MenuGroups.Item(0).Unload();

                    // Clearing the private static flag makes the next load run Initialize as on a
                    // fresh AutoCAD start, which applies the staged DLL.
                    typeof(elberel.ini.acad.Initializer).GetField("_wasInitialized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);   // a new AutoCAD start
                    OnAutoCad();
                    Assert.Equal("v2", File.ReadAllText(Path.Combine(install, "2027", "elberel.core.dll")));
                    // Initialize also adds the install folder to AutoCAD's TRUSTEDPATHS.
                    Assert.Contains(install, (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("TRUSTEDPATHS"));
                    Assert.Equal("ELBEREL", acad.MenuGroups.Item(0).Name);        // self-heal restored the menu
                    Assert.Contains("Initialize complete", File.ReadAllText(log));
                }
                finally { key.DeleteValue("ELBEREL_PATH", false); }
            }
        }

        [Fact]
        public void AresUpdate_FromTheHostFetchesIntoTheAresInstallAndQueuesTheActiveMenu()
        {
            string install = Path.Combine(_dir, "ares") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(install);
            File.WriteAllText(install + "elberel.config", "{\n  \"FileServerUrl\": \"" + _url + "\"\n}");
            // The state file names the active menu, which tells the ARES update which menu file to
            // fetch and reload.
            File.WriteAllText(install + "elberel.menu.state", "elberel-br.xml");
            Serve("ares/elberel-br.xml", "<menu/>");
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\ElbeRel"))
            {
                try
                {
                    key.SetValue("ELBEREL_PATH_ARES", install);
                    // Both assemblies are loaded so the update command and the ARES initializer
                    // share one session.
                    var both = new[] { typeof(ElbeRel.Ares.AresUpdateCommand).Assembly, typeof(elberel.ini.ares.Initializer).Assembly };   // the README's ARES start
                    Assert.Contains("ElbeRel update: 1 updated, 0 up to date", CadHost.CadSession.RunScript(both, new[] { "ELBEREL_UPDATE", "@click OK" }));
                    // The forced update downloads the menu again although it is unchanged, so the
                    // counts repeat "1 updated, 0 up to date".
                    var t = CadHost.CadSession.RunScript(both, new[] { "ELBEREL_FORCE_UPDATE", "@click OK" });
                    Assert.Contains("ElbeRel update: 1 updated, 0 up to date", t);
                    // The reload is queued as a _menuload command whose path uses forward slashes.
                    Assert.Contains("(command \"_menuload\" \"" + install.Replace('\\', '/') + "elberel-br.xml\")", t);
                    Assert.Equal("<menu/>", File.ReadAllText(install + "elberel-br.xml"));
                }
                finally { key.DeleteValue("ELBEREL_PATH_ARES", false); }
            }
        }
    }
}
