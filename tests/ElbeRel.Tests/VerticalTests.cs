/*
 * Checks sign placement along a project alignment, the eixo: once through the
 * ELBEREL_ROAD_SIGN_INSERT dialog script, once by calling VerticalInserter with the ARES host
 * inside a host command. The constructor builds sign folders and an eixo file running diagonally
 * from (0,0) to (100,100), so expected positions follow from projecting onto the line y = x. ARES
 * licensing is off while each test runs and turned back on in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using ElbeRel.Ares;
using ElbeRel.Core.Projects;
using ElbeRel.Vertical;
using Xunit;

namespace ElbeRel.Tests
{
    /// <summary>ELBEREL_ROAD_SIGN_INSERT through the host stand-in, and the ARES sign host under the core inserter.</summary>
    public class VerticalTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "elberel-vertical-" + Guid.NewGuid().ToString("N"));

        public VerticalTests()
        {
            // Sign folders holding opaque sign drawings, and a diagonal eixo (0,0)-(100,100) as the project's alignment.
            foreach (string d in new[] { "conv", "comuns", Path.Combine("prop", "extra") })
                Directory.CreateDirectory(Path.Combine(_dir, d));
            // Only the file names matter for lookup: A-2 sits in the conventional folder and S-1
            // in a subfolder of the proposed folder, which the search must walk into.
            File.WriteAllBytes(Path.Combine(_dir, "conv", "A-2.dwg"), new byte[64]);
            File.WriteAllBytes(Path.Combine(_dir, "prop", "extra", "S-1.dwg"), new byte[64]);
            // The eixo is one curve whose only element has two coordinates, (0,0,0) and
            // (100,100,0), so its direction is 45 degrees everywhere.
            File.WriteAllText(Path.Combine(_dir, "eixo.cap"), "{\"Geometry\":[{\"Object\":\"Curve\",\"Properties\":{},\"CurveElement\":" +
                "[{\"Object\":\"CurveElement\",\"Properties\":{},\"Coordinates\":[[0,0,0],[100,100,0]]}]}]}");
            AresLicense.EnforceLicensing = false;
        }

        public void Dispose()
        {
            AresLicense.EnforceLicensing = true;
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void Road_sign_insert_places_the_sign_beside_the_eixo_rotated_to_it_with_station_and_id()
        {
            var t = CadHost.CadSession.RunScript(new[] { typeof(AresLicense).Assembly }, new[] {
                "PLINE 0,0 100,100", "ELBEREL_PROJECT_CONFIG", "@set txtFolder " + _dir, "@set txtAlignment eixo.cap",
                "@set txtPlacasConv " + Path.Combine(_dir, "conv"), "@set txtPlacasComuns " + Path.Combine(_dir, "comuns"),
                "@set txtPlacasPropostas " + Path.Combine(_dir, "prop"), "@click OK",
                "ELBEREL_ROAD_SIGN_INSERT", "@set txtSign A2", "@set comboLado Esquerdo", "@set txtAfastamento 4",
                "@set txtEscala 2", "@set txtStation 0+042", "@click btnInsert", "30,32",
                "ELBEREL_ROAD_SIGN_INSERT", "@set txtSign ZZZ-9", "@click btnInsert", "10,10", "LIST" });
            Assert.Contains("Sign A-2 inserted. (handle", t);
            // The click 30,32 projects onto the eixo at (31,31); offset 4 to the left along
            // (-1,1)/√2 gives (31-2.828427, 31+2.828427), with rotation following the 45-degree
            // eixo and the input "A2" resolving to the file A-2.
            Assert.Contains("block A-2 at 28.171573,33.828427 rotation 45 scale 2\n    attribute EST = 0+042\n    attribute ElbeRel.Id = ", t);
            Assert.Contains("Sign 'ZZZ-9' not found in the conventional, common or proposed sign folders nor among the drawing's blocks.", t);
        }

        private static Action _step;
        /// <summary>
        /// The host finds this public command class in the assembly handed to RunScript, and
        /// running _step inside the command gives the host APIs a live drawing.
        /// </summary>
        public sealed class VerticalStep { [Teigha.Runtime.CommandMethod("VERTICAL_STEP")] public void Run() => _step(); }

        [Fact]
        public void Ares_sign_host_inserts_file_and_drawing_blocks_filling_their_attributes()
        {
            VerticalInsertResult fromFile = null, inDrawing = null;
            bool before = true, after = false, gone = true;
            _step = () =>
            {
                var host = new AresVerticalHost();
                var p = new Project(new AresProjectHost());
                p.SetProjectFolder(_dir);
                p.SetEixoFileName("eixo.cap");
                p.SetPlacasPropostas(Path.Combine(_dir, "prop"));
                before = host.BlockExistsInDrawing("S-1");
                fromFile = VerticalInserter.Insert(p, host, new VerticalInsertRequest("S-1")
                    { EixoPoint = new Geometry.Point(50, 52), Locacao = PlacaLocacao.PerpendicularAoEixo, Station = "0+070" });
                after = host.BlockExistsInDrawing("S-1");
                inDrawing = VerticalInserter.Insert(p, host, new VerticalInsertRequest("MA") { EixoPoint = new Geometry.Point(10, 10), Afastamento = 2 });
                // a sign whose drawing is gone: the host refuses
                gone = host.InsertSignBlock(new ResolvedPlaca { Found = true, Name = "X", FilePath = Path.Combine(_dir, "X.dwg") },
                    new Geometry.Point(0, 0), 0, 1, null, out _);
            };
            var t = CadHost.CadSession.RunScript(new[] { typeof(VerticalTests).Assembly },
                new[] { "ATTDEF", "EST", "?", "0,0", "ATTDEF", "KM", "7", "0,1", "BLOCK", "MA", "0,0", "all", "VERTICAL_STEP", "LIST" });
            Assert.True(!before && after && fromFile.Success && inDrawing.Success && !gone, t);
            Assert.True(fromFile.Resolved.FilePath.EndsWith(Path.Combine("extra", "S-1.dwg")) && inDrawing.Resolved.InDrawing, t);
            // S-1 is placed at (51,51), the projection of (50,52), with rotation 135 because
            // perpendicular placement adds 90 degrees to the eixo's 45.
            Assert.Contains("block S-1 at 51,51 rotation 135 scale 1\n    attribute EST = 0+070\n    attribute ElbeRel.Id = ", t);
            // MA lands at (10+1.414214, 10-1.414214), an offset of 2 toward (1,-1)/√2; EST comes
            // out empty because the request sets no station, while KM keeps its defined 7.
            Assert.Contains("block MA at 11.414214,8.585786 rotation 45 scale 1\n    attribute EST = \n    attribute KM = 7\n    attribute ElbeRel.Id = ", t);
        }
    }
}
