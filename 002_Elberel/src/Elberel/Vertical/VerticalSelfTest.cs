/*
 * Runs the vertical-sign checks against a throwaway library tree in the temp folder and two
 * in-memory hosts, so no CAD session or real sign library is needed. It builds the tree, points a
 * project at it, and then exercises three things in turn: PlacaResolver.Resolve,
 * VerticalPlacement.Compute and VerticalInserter.Insert. Each check appends a PASS or FAIL line,
 * and a summary line comes last. The order of the steps matters: blocks are registered in VertHost
 * before the in-drawing case, and the host is switched to failure only after every insert that
 * must succeed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ElbeRel.Cad;
using ElbeRel.Core.Projects;
using Geometry;
using Point = Geometry.Point;

using CoreProject = ElbeRel.Core.Projects.Project;

namespace ElbeRel.Vertical
{
    /// <summary>
    /// Self-test for vertical signs: the resolution order (convencionais →
    /// comuns → propostas, including subfolders, blocks already in the drawing
    /// and the A2 ↔ A-2 retry), the side offset and perpendicular rotation of
    /// the placement, and the full insert through the host with its attributes.
    /// </summary>
    public static class VerticalSelfTest
    {
        /// <summary>
        /// Returns the report lines and sets allPassed when no case failed. If any step throws, the
        /// exception escapes after the temp tree has been deleted, and no summary is produced.
        /// </summary>
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            // The "N" format gives a bare 32-hex-digit name, so repeated or parallel runs never
            // share a folder or see each other's files.
            string root = Path.Combine(Path.GetTempPath(),
                "elberel_vertical_" + Guid.NewGuid().ToString("N"));
            try
            {
                string proj = Path.Combine(root, "proj");
                string conv = Path.Combine(root, "conv");
                string comuns = Path.Combine(root, "comuns");
                string prop = Path.Combine(root, "propostas");
                string propSub = Path.Combine(prop, "extra");
                foreach (var d in new[] { proj, conv, comuns, prop, propSub })
                    Directory.CreateDirectory(d);

                // Each sign name exists in only one library folder, so the path a resolve returns
                // shows which level matched. Only the hyphenated A-2 exists, which the A2 retry
                // case relies on.
                File.WriteAllText(Path.Combine(conv, "R-1.dwg"), "dummy");
                File.WriteAllText(Path.Combine(conv, "A-2.dwg"), "dummy");
                File.WriteAllText(Path.Combine(comuns, "X-1.dwg"), "dummy");
                File.WriteAllText(Path.Combine(prop, "P-1.dwg"), "dummy");
                File.WriteAllText(Path.Combine(propSub, "S-1.dwg"), "dummy");

                // ProjHost answers every drawing and geodesy query with empty, zero or false
                // values and keeps written config items in memory, so the project runs with no
                // drawing open.
                var host = new ProjHost();
                CoreProject pp = new CoreProject(host) { Culture = ProjectCulture.Brazil };
                pp.SetProjectFolder(proj);
                pp.SetPlacasConvencionais(conv);
                pp.SetPlacasComuns(comuns);
                pp.SetPlacasPropostas(prop);

                // VertHost is passed wherever the resolver or inserter needs a host. It records
                // the arguments of the most recent insert for the checks further down.
                var vh = new VertHost();

                // ---- resolution order — level by level ----
                var r1 = PlacaResolver.Resolve(pp, vh, "R-1", "dwg");
                Case(ref pass, ref fail, lines, "resolve in convencionais",
                    r1.Found && r1.IsConvencional && r1.FilePath.EndsWith("R-1.dwg"), r1.FilePath);

                var x1 = PlacaResolver.Resolve(pp, vh, "X-1", "dwg");
                // X-1 exists only under comuns, so it must resolve but with IsConvencional false.
                Case(ref pass, ref fail, lines, "resolve in comuns (not convencional)",
                    x1.Found && !x1.IsConvencional && x1.FilePath.EndsWith("X-1.dwg"));

                var p1 = PlacaResolver.Resolve(pp, vh, "P-1", "dwg");
                Case(ref pass, ref fail, lines, "resolve in propostas", p1.Found &&
                     p1.FilePath.EndsWith("P-1.dwg"));

                var s1 = PlacaResolver.Resolve(pp, vh, "S-1", "dwg");
                Case(ref pass, ref fail, lines, "resolve in propostas subfolder",
                    s1.Found && s1.FilePath.Replace('/', '\\').Contains("extra"));

                // retry order: 'A2' (no hyphen) → 'A-2'.
                var a2 = PlacaResolver.Resolve(pp, vh, "A2", "dwg");
                Case(ref pass, ref fail, lines, "hyphen retry A2 → A-2",
                    a2.Found && a2.FilePath.EndsWith("A-2.dwg"), a2.FilePath);

                var missing = PlacaResolver.Resolve(pp, vh, "ZZZ-9", "dwg");
                Case(ref pass, ref fail, lines, "missing → not found", !missing.Found);

                // An empty name is expected to be reported as not found rather than to match some
                // file.
                var empty = PlacaResolver.Resolve(pp, vh, "", "dwg");
                Case(ref pass, ref fail, lines, "empty → not found", !empty.Found);

                // In-drawing block.
                vh.InDrawing.Add("MA");
                // MA has no file in any folder. It can only be found through BlockExistsInDrawing,
                // which is why it is added to InDrawing just before this call.
                var inDwg = PlacaResolver.Resolve(pp, vh, "MA", "dwg");
                Case(ref pass, ref fail, lines, "in-drawing block resolves",
                    inDwg.Found && inDwg.InDrawing);

                // ---- placement maths ----
                var reqR = new VerticalInsertRequest("R-1")
                {
                    EixoPoint = new Point(0, 0), EixoAngle = 0, Afastamento = 5.0,
                    Lado = BordoLado.Direito,
                };
                // Worked case: the axis point is (0,0) at angle 0 with a 5 offset on the right
                // side, so the sign is expected at (0,-5) with rotation 0.
                var pl = VerticalPlacement.Compute(reqR);
                Case(ref pass, ref fail, lines, "placement: right side offsets to -Y",
                    Near(pl.InsertionPoint.x, 0) && Near(pl.InsertionPoint.y, -5) && Near(pl.RotationRadians, 0),
                    $"({pl.InsertionPoint.x},{pl.InsertionPoint.y})");

                var reqL = new VerticalInsertRequest("R-1")
                {
                    EixoPoint = new Point(0, 0), EixoAngle = 0, Afastamento = 5.0,
                    Lado = BordoLado.Esquerdo,
                };
                // The left side mirrors the right-side case, so the same request is expected at y
                // = +5.
                Case(ref pass, ref fail, lines, "placement: left side offsets to +Y",
                    Near(VerticalPlacement.Compute(reqL).InsertionPoint.y, 5));

                var reqP = new VerticalInsertRequest("R-1")
                {
                    EixoPoint = new Point(0, 0), EixoAngle = 0,
                    Locacao = PlacaLocacao.PerpendicularAoEixo,
                };
                // No offset is set here. The case checks only that perpendicular placement adds
                // π/2 to the axis angle of 0.
                Case(ref pass, ref fail, lines, "placement: perpendicular rotates 90°",
                    Near(VerticalPlacement.Compute(reqP).RotationRadians, Math.PI / 2));

                // ---- full Insert through the host ----
                var req = new VerticalInsertRequest("R-1")
                {
                    EixoPoint = new Point(10, 0), EixoAngle = 0, Afastamento = 3.0,
                    Lado = BordoLado.Direito, Escala = 2, Station = "0+100",
                };
                // Worked case: the axis point is (10,0) at angle 0 with a 3 offset on the right
                // side, so VertHost should receive (10,-3), scale 2 and the station as attributes.
                var res = VerticalInserter.Insert(pp, vh, req);
                // H123 is the handle VertHost gives back while ReturnOk is true.
                Case(ref pass, ref fail, lines, "insert success", res.Success && res.Handle == "H123");
                Case(ref pass, ref fail, lines, "insert passed resolved conv sign", res.Resolved.FilePath.EndsWith("R-1.dwg"));
                Case(ref pass, ref fail, lines, "insert scale forwarded", Near(vh.LastScale, 2));
                // (10,0) + rotated(0,-3) = (10,-3)
                Case(ref pass, ref fail, lines, "insert point offset (10,-3)",
                    Near(vh.LastPoint.x, 10) && Near(vh.LastPoint.y, -3));
                Case(ref pass, ref fail, lines, "insert attributes carry station + id",
                    vh.LastAttrs.ContainsKey("EST") && vh.LastAttrs["EST"] == "0+100" &&
                    vh.LastAttrs.ContainsKey("ElbeRel.Id"));

                // NOPE is neither a file nor a registered block, so the insert must fail before it
                // reaches the host.
                var missSign = VerticalInserter.Insert(pp, vh, new VerticalInsertRequest("NOPE"));
                Case(ref pass, ref fail, lines, "insert missing sign → fail", !missSign.Success);

                // ReturnOk stays false from here on, so any case added after this point sees the
                // host refuse the insert.
                vh.ReturnOk = false;
                var failHost = VerticalInserter.Insert(pp, vh, new VerticalInsertRequest("R-1")
                { EixoPoint = new Point(0, 0) });
                Case(ref pass, ref fail, lines, "host failure → fail result", !failHost.Success);

                Case(ref pass, ref fail, lines, "Locacao string round-trip",
                    VerticalInsertRequest.LocacaoFromString(VerticalInsertRequest.LocacaoToString(PlacaLocacao.PerpendicularAoEixo))
                    == PlacaLocacao.PerpendicularAoEixo);
            }
            finally
            {
                // The recursive delete is best effort: a locked file must not replace the test
                // results or a pending exception.
                try { Directory.Delete(root, true); } catch { }
            }

            allPassed = fail == 0;
            lines.Add($"---- {pass} passed, {fail} failed ----");
            return lines;
        }

        /// <summary>
        /// Updates the counters through ref and writes one report line. The detail text is added
        /// after two spaces only when it is non-empty.
        /// </summary>
        private static void Case(ref int pass, ref int fail, List<string> o, string label, bool ok, string detail = "")
        {
            if (ok) pass++; else fail++;
            o.Add($"[{(ok ? "PASS" : "FAIL")}] {label}" + (detail == "" ? "" : "  " + detail));
        }

        /// <summary>
        /// Uses an absolute tolerance of 1e-9, so Near(-5.0000000001, -5) holds but a 1e-6 drift
        /// fails.
        /// </summary>
        internal static bool Near(double a, double b, double tol = 1e-9) => Math.Abs(a - b) <= tol;

        private sealed class ProjHost : IProjectHost
        {
            /// <summary>
            /// Keys are compared case-insensitively, so a value written under one casing can be
            /// read back under another.
            /// </summary>
            private readonly Dictionary<string, string> _dwg = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            /// <summary>
            /// A missing key reads as an empty string, never null.
            /// </summary>
            public string ReadDwgConfigItem(string key) => _dwg.TryGetValue(key, out string v) ? v : "";

            public bool WriteDwgConfigItem(string key, string value)
            {
                _dwg[key] = value;
                return true;
            }

            /// <summary>
            /// Returns the live dictionary itself, so later writes show through it.
            /// </summary>
            public IReadOnlyDictionary<string, string> ReadAllDwgConfigItems() => _dwg;

            public string LibraryLocalPath => "";
            public string DwgPath => "";
            public string DwgName => "";
            public bool IsDwgSaved => false;
            public bool UseCivil3DCoordSys => false;
            public string AcquireCivil3DCoordSys() => "";
            public int DrawCurve(Curve curve) => 0;
            public bool TryGeoToLatLng(double x, double y, out double lat, out double lng) { lat = 0; lng = 0; return false; }
            public bool TryLatLngToModel(double lat, double lng, out double x, out double y) { x = 0; y = 0; return false; }
        }

        /// <summary>
        /// Stands in for both the vertical host and the UI. The UI messages are discarded, which
        /// keeps the run silent.
        /// </summary>
        private sealed class VertHost : IVerticalHost, ICadUi
        {
            public HashSet<string> InDrawing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            public bool ReturnOk = true;
            public ResolvedPlaca LastResolved;
            public Point LastPoint;
            public double LastRotation;
            public double LastScale;
            public IDictionary<string, string> LastAttrs;

            public bool BlockExistsInDrawing(string blockName) => InDrawing.Contains(blockName);

            public bool InsertSignBlock(ResolvedPlaca placa, Point insertionPoint, double rotationRadians,
                double scale, IDictionary<string, string> attributes, out string handle)
            {
                LastResolved = placa;
                LastPoint = insertionPoint;
                LastRotation = rotationRadians;
                LastScale = scale;
                LastAttrs = attributes;
                // On failure the handle is an empty string, not null, alongside the false return.
                handle = ReturnOk ? "H123" : "";
                return ReturnOk;
            }

            public void Info(string m) { }
            public void Warning(string m) { }
            public void Error(string m) { }
            /// <summary>
            /// Every yes/no prompt is answered yes, so flows that ask for confirmation carry on.
            /// </summary>
            public bool YesNo(string m) => true;
        }
    }
}
