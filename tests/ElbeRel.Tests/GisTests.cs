/*
 * Runs the map commands through the scripted host, and calls the Esri and Overpass query helpers
 * directly, against local HTTP servers on a port free at start-up. The constructor picks the port,
 * starts the servers, points every map-service preference at them through a temporary config file,
 * and switches licensing off. Dispose undoes these steps. Typed points are lat/lon converted to
 * UTM zone 23 text, so each assertion depends on the data the local servers return for those
 * boxes. The collection attribute keeps these tests from running alongside other classes that swap
 * the preference file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ElbeRel.Ares;
using ElbeRel.Core;
using ElbeRel.Core.Coordinates;
using ElbeRel.Gis;
using Xunit;

namespace ElbeRel.Tests
{
    /// <summary>ELBEREL_OSM and ELBEREL_BRASIL_LIMITES through the host stand-in, with the map services' stand-ins on a free port.</summary>
    [Collection("UserPreferences")]
    public class GisTests : IDisposable
    {
        private readonly string _config = Path.GetTempFileName();
        private readonly HttpListener _server;
        private readonly string _base;

        public GisTests()
        {
            // Binding to port 0 lets the OS choose a free port. The listener is stopped at once so
            // the server can bind that port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            _server = Stubs.Servers.Program.Start(port);
            // Served files come from a "files" folder beside the test assembly.
            Stubs.Servers.FileServer.Root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "files");
            _base = "http://127.0.0.1:" + port + "/";
            // The config starts as an empty JSON object so that the Write calls below have a file
            // to add to.
            File.WriteAllText(_config, "{}");
            UserPreferences.OverridePath = _config;
            UserPreferences.Write("Gis.OverpassUrl", _base + "overpass/interpreter");
            UserPreferences.Write("Gis.EstadosUrl", _base + "arcgis/estados");
            UserPreferences.Write("Gis.MunicipiosUrl", _base + "arcgis/municipios");
            UserPreferences.Write("Gis.BngbUrl", _base + "bngb/");
            UserPreferences.Write("FileServerUrl", _base + "files/");
            // With licensing off, the scripted commands run without the licence gate; Dispose
            // turns it back on.
            AresLicense.EnforceLicensing = false;
        }

        public void Dispose()
        {
            AresLicense.EnforceLicensing = true;
            _server.Close();
            UserPreferences.OverridePath = null;
            File.Delete(_config);
        }

        /// <summary>
        /// Loads the assembly that holds AresLicense into the host, feeds it the lines in order,
        /// and returns the transcript the assertions search.
        /// </summary>
        private static string Run(params string[] lines) =>
            CadHost.CadSession.RunScript(new[] { typeof(AresLicense).Assembly }, lines);

        /// <summary>"x,y" of a lon/lat point in UTM zone 23 south.</summary>
        private static string Utm(double lat, double lon)
        {
            // "0.###" with the invariant culture writes at most three decimals with a dot, so the
            // comma separating x from y cannot be mistaken for a decimal mark.
            var r = CoordinateConverter.LatLngToProjected("UTM-23", lat, lon);
            return r.X.ToString("0.###", CultureInfo.InvariantCulture) + "," + r.Y.ToString("0.###", CultureInfo.InvariantCulture);
        }

        [Fact]
        public void Osm_over_a_rectangle_draws_the_ways_inside_on_their_layers()
        {
            // The two converted points are the rectangle's corners; the final LAYERS lists the
            // drawing's layers so the asserts can see which GIS_ layers were created.
            var t = Run("ELBEREL_OSM", "@set txtCs UTM-23", "@set chkBuilding 1", "@click OK",
                Utm(-23.551, -46.641), Utm(-23.545, -46.633), "LAYERS");
            Assert.Contains("Drew 2 OSM way(s) across 2 feature(s).", t);
            Assert.Contains("GIS_HIGHWAY_RESIDENTIAL", t);
            Assert.Contains("GIS_BUILDING", t);
            Assert.DoesNotContain("GIS_HIGHWAY_PRIMARY", t);
            Assert.DoesNotContain("GIS_WATERWAY", t);
        }

        [Fact]
        public void Osm_along_an_alignment_reviews_and_stores_the_acessos_on_the_eixo()
        {
            // PLINE draws an east-west line at latitude -23.548. "last" answers the selection
            // prompt with that polyline, the second OK accepts the review, and LIST prints its
            // layer.
            var t = Run("PLINE " + Utm(-23.548, -46.6425) + " " + Utm(-23.548, -46.6335), "ELBEREL_OSM",
                "@set txtCs UTM-23", "@click rdoAlignment", "@set numRadius 60", "@set chkAcessos 1", "@click OK", "last", "@click OK", "LIST");
            Assert.Contains("Persisted 1 acesso(s) on the alignment.", t);
            Assert.Contains("layer GIS_ACESSOS", t);
        }

        [Fact]
        public void BrasilLimites_draws_a_state_and_a_municipality_and_finds_a_place()
        {
            // Draws SP, then a municipality typed in lower case with accents, then searches
            // "jaraguá" and draws the chosen hit, then searches a name with no match.
            var t = Run("ELBEREL_BRASIL_LIMITES", "@set cmbFuso UTM-23", "@set cmbUf SP", "@click btnUf",
                "@set txtMunicipio santa bárbara d'oeste", "@click btnMunicipio",
                "@set txtBusca jaraguá", "@click btnBusca", "@set lvBusca Pico do Jaraguá", "@click btnBuscaDraw",
                "@set txtBusca atlantida", "@click btnBusca", "@close", "LIST");
            Assert.Contains("layer GIS_BRASIL_UF_SP", t);
            // The layer name carries the municipality in upper case, accents kept.
            Assert.Contains("layer GIS_BRASIL_MUNI_SANTA BÁRBARA D'OESTE", t);
            Assert.Contains("\"Pico do Jaraguá\" at 319571.57", t);
            Assert.Contains("Nenhum resultado para \"atlantida\".", t);
        }

        [Fact]
        public void BrasilLimites_draws_the_hydrography_and_the_streets_inside_a_picked_box()
        {
            // Each button is followed by the two corners of the box it asks for, in the same order
            // as the OSM rectangle.
            var t = Run("ELBEREL_BRASIL_LIMITES", "@set cmbFuso UTM-23", "@click btnHidro", Utm(-23.56, -46.65), Utm(-23.53, -46.62),
                "@click btnLogra", Utm(-23.56, -46.65), Utm(-23.53, -46.62), "@close", "LIST");
            Assert.Contains("1 elemento(s) de hidrografia.", t);
            Assert.Contains("1 logradouro(s) de 3550308.", t);
            Assert.Contains("layer GIS_HIDRO_RIOS-RIOS_PRINCIPAIS", t);
            Assert.Contains("layer GIS_LOGRADOUROS", t);
        }

        [Fact]
        public void Esri_paging_reads_every_page_and_the_where_clause_selects_by_field()
        {
            string url = UserPreferences.Read("Gis.EstadosUrl");
            // "1=1" selects every state; the trailing 1, 1 ask for one record from the second
            // page, which must be RJ.
            string page2 = EsriFeatureQuery.Fetch(EsriFeatureQuery.BuildQueryUrl(url, "1=1", "sigla", null, null, null, null, 1, 1), 5000);
            Assert.Equal("RJ", EsriFeatureQuery.ParseFirstAttribute(page2, "sigla"));
            // SqlQuote wraps RJ for the where clause, and the lon/lat envelope -44..-43, -23..-22
            // must still contain it.
            string rj = EsriFeatureQuery.Fetch(EsriFeatureQuery.BuildQueryUrl(url, "sigla=" + EsriFeatureQuery.SqlQuote("RJ"), "sigla", -44, -23, -43, -22), 5000);
            Assert.Equal("RJ", EsriFeatureQuery.ParseFirstAttribute(rj, "sigla"));
            // The same envelope with sigla SP matches nothing, and ParseFirstAttribute then gives
            // "".
            string none = EsriFeatureQuery.Fetch(EsriFeatureQuery.BuildQueryUrl(url, "sigla='SP'", "sigla", -44, -23, -43, -22), 5000);
            Assert.Equal("", EsriFeatureQuery.ParseFirstAttribute(none, "sigla"));
        }

        [Fact]
        public void Overpass_selection_keeps_highways_only_when_asked()
        {
            // The box is south,west,north,east in Overpass order; only the second flag is set.
            string gj = OverpassQuery.FetchToGeoJson("-23.56,-46.65,-23.54,-46.63", false, true, false, 5000);
            var mc = new Geometry.MultiCurve();
            Assert.Equal(1, mc.FromGeoJson(gj));
            Assert.Equal("GIS_HIGHWAY_RESIDENTIAL", OverpassQuery.LayerFor(mc.Curves[0].Properties));
            // With no feature class from this selector, the helper returns "" rather than GeoJSON.
            Assert.Equal("", OverpassQuery.FetchToGeoJson("around:10,0,0", true, false, false, 5000));
        }
    }
}
