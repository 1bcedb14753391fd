/*
 * Runs a fixed set of checks against ItemPlacement.Resolve and ItemInserter.Insert, using a
 * ten-unit straight curve along the x axis and an in-memory host that records what it is asked to
 * do. Each check appends a PASS or FAIL line and bumps a counter. Run returns all lines plus a
 * summary, and its out parameter reports whether no check failed. Placement checks call Resolve
 * directly with a request and an optional picked point. Inserter checks go through FakeHost, so
 * the forwarded item name, point and handle can be read back afterwards.
 */
using System;
using System.Collections.Generic;
using ElbeRel.Cad;
using Geometry;
using Point = Geometry.Point;

namespace ElbeRel.Items
{
    public static class ItemInsertSelfTest
    {
        /// <summary>
        /// Builds two vertices, (0,0) and (10,0), so the curve runs along +x and a station maps
        /// straight to x, which every expected value in Run relies on.
        /// </summary>
        private static CurveElement StraightEixo()
        {
            var e = new CurveElement();
            e.AppendVertXYB(0.0, 0.0, 0.0);
            e.AppendVertXYB(10.0, 0.0, 0.0);
            return e;
        }

        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            int pass = 0, fail = 0;
            var lines = new List<string>();
            // Local helper shared by every check; detail is appended after two spaces only when
            // non-empty, so checks that supply one print the actual values next to the verdict.
            void Check(string name, bool ok, string detail = "")
            {
                if (ok) pass++; else fail++;
                lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}{(detail == "" ? "" : "  " + detail)}");
            }
            // Absolute-difference comparison with a default tolerance of 1e-9, used for every
            // numeric expectation so that rounding in angles such as π/2 or π/4 does not fail a
            // check.
            static bool Feq(double a, double b, double tol = 1e-9) => Math.Abs(a - b) <= tol;

            // Shared by every Resolve call below and handed to the fake hosts through their Eixo
            // field.
            CurveElement eixo = StraightEixo();

            // 1) station: midpoint -> point (5,0), angle 0, station 5
            ItemPlacementResult r1 = ItemPlacement.Resolve(eixo, new ItemInsertRequest("X") { Mode = ItemPlacementMode.Station, Station = 5 }, null);
            // With no picked point in Station mode, station 5 is expected to land at (5,0) on the
            // curve, with angle 0 matching the curve's direction.
            Check("station: point (5,0), angle 0, station 5", Feq(r1.InsertionPoint.x, 5) && Feq(r1.InsertionPoint.y, 0) && Feq(r1.RotationRadians, 0) && Feq(r1.Station, 5), $"({r1.InsertionPoint.x},{r1.InsertionPoint.y}) ang {r1.RotationRadians}");

            // 2) afastamento offsets
            ItemPlacementResult rr = ItemPlacement.Resolve(eixo, new ItemInsertRequest("X") { Mode = ItemPlacementMode.Station, Station = 5, Afastamento = 2, Lado = ItemBordo.Direito }, null);
            // On a curve running toward +x, Direito is expected to shift the point to negative y
            // and Esquerdo to positive y, each by the Afastamento of 2.
            Check("afastamento right → (5,-2)", Feq(rr.InsertionPoint.y, -2));
            ItemPlacementResult rl = ItemPlacement.Resolve(eixo, new ItemInsertRequest("X") { Mode = ItemPlacementMode.Station, Station = 5, Afastamento = 2, Lado = ItemBordo.Esquerdo }, null);
            Check("afastamento left → (5,+2)", Feq(rl.InsertionPoint.y, 2));

            // 3) orthogonal, decrescente, extra rotation
            ItemPlacementResult ro = ItemPlacement.Resolve(eixo, new ItemInsertRequest("X") { Mode = ItemPlacementMode.Station, Station = 5, AngleMode = ItemAngleMode.OrtogonalAoEixo }, null);
            // Expected angles are relative to the curve's 0 direction: OrtogonalAoEixo adds a
            // quarter turn, Decrescente a half turn, and a RotacaoGrausExtra of 90 degrees equals
            // π/2.
            Check("orthogonal → angle π/2", Feq(ro.RotationRadians, Math.PI / 2));
            ItemPlacementResult rd = ItemPlacement.Resolve(eixo, new ItemInsertRequest("X") { Mode = ItemPlacementMode.Station, Station = 5, Decrescente = true }, null);
            Check("decrescente → angle π", Feq(rd.RotationRadians, Math.PI));
            ItemPlacementResult re = ItemPlacement.Resolve(eixo, new ItemInsertRequest("X") { Mode = ItemPlacementMode.Station, Station = 5, RotacaoGrausExtra = 90 }, null);
            Check("parallel + 90° extra → angle π/2", Feq(re.RotationRadians, Math.PI / 2));

            // 4) station from point
            Point sp = new Point(3, 5);
            // Picked point (3,5) is expected to project to station 3; Deslocamento 2 then moves it
            // to station 5, giving (5,0) with the picked y of 5 dropped.
            ItemPlacementResult r4 = ItemPlacement.Resolve(eixo, new ItemInsertRequest("X") { Mode = ItemPlacementMode.StationFromPoint, Deslocamento = 2 }, sp);
            Check("from-point: station 3 + desloc 2 → (5,0)", Feq(r4.Station, 5) && Feq(r4.InsertionPoint.x, 5) && Feq(r4.InsertionPoint.y, 0), $"station {r4.Station} ({r4.InsertionPoint.x},{r4.InsertionPoint.y})");

            // 5) real point: as-is, angle 0
            Point rp = new Point(4, 7);
            // In RealPoint mode the picked point (4,7) is expected back unchanged, even though it
            // lies off the curve.
            ItemPlacementResult r5 = ItemPlacement.Resolve(eixo, new ItemInsertRequest("X") { Mode = ItemPlacementMode.RealPoint }, rp);
            Check("real-point: insertion as-is (4,7), angle 0", Feq(r5.InsertionPoint.x, 4) && Feq(r5.InsertionPoint.y, 7) && Feq(r5.RotationRadians, 0));

            // 6) no eixo + livre + extra
            ItemPlacementResult rn = ItemPlacement.Resolve(null, new ItemInsertRequest("X") { Mode = ItemPlacementMode.RealPoint, AngleMode = ItemAngleMode.Livre, RotacaoGrausExtra = 45 }, new Point(1, 2));
            // The request above has a null curve; with Livre the only rotation expected is the
            // extra 45 degrees, i.e. π/4.
            Check("no eixo + livre + 45° → (1,2), angle 45°", Feq(rn.InsertionPoint.x, 1) && Feq(rn.InsertionPoint.y, 2) && Feq(rn.RotationRadians, Math.PI / 4));

            // 7) inserter success with fake host
            FakeHost host = new FakeHost { Eixo = eixo, Base = new Point(4, 0) };
            // The point (4,0) comes from FakeHost.PickBasePoint; the scales of 2 are passed but
            // not checked.
            ItemInsertResult ins = ItemInserter.Insert(host, new ItemInsertRequest("ITEM_A") { Mode = ItemPlacementMode.RealPoint, EscalaX = 2, EscalaY = 2 });
            Check("inserter: success + handle", ins.Success && ins.Handle == "H1");
            Check("inserter: forwarded item + point", host.LastItem == "ITEM_A" && Feq(host.LastPoint.x, 4));

            // 8) load-only path
            FakeHost host2 = new FakeHost { Eixo = eixo };
            // ApenasCarregar is expected to route to LoadBlock, and LoadCalled is the only
            // evidence of that path.
            ItemInsertResult lo = ItemInserter.Insert(host2, new ItemInsertRequest("ITEM_B") { ApenasCarregar = true });
            Check("inserter: load-only calls LoadBlock", lo.Success && host2.LoadCalled);

            // 9) failure paths
            FakeHost host3 = new FakeHost { Eixo = eixo, Base = null };
            // A null Base makes PickBasePoint return null, which must yield a failed result.
            ItemInsertResult f = ItemInserter.Insert(host3, new ItemInsertRequest("X") { Mode = ItemPlacementMode.RealPoint });
            Check("inserter: no picked point → fail", !f.Success);
            // Reuses the first host; an empty item name alone must make the insert fail.
            ItemInsertResult f2 = ItemInserter.Insert(host, new ItemInsertRequest(""));
            Check("inserter: empty item → fail", !f2.Success);

            // The summary line is added last, after every check has run.
            allPassed = fail == 0;
            lines.Add($"---- {pass} passed, {fail} failed ----");
            return lines;
        }

        /// <summary>
        /// Answers both host interfaces with canned data: PickBasePoint returns Base for any mode,
        /// the library lists two fixed names, message methods do nothing and YesNo always says yes.
        /// </summary>
        private sealed class FakeHost : IItemInsertHost, ICadUi
        {
            public CurveElement Eixo;
            public Point Base;
            public bool ReturnOk = true;
            public bool LoadCalled;
            public string LastItem;
            public Point LastPoint;
            public double LastRotation;

            public CurveElement GetEixo() => Eixo;
            public Point PickBasePoint(ItemPlacementMode mode) => Base;
            public IReadOnlyList<string> ListLibraryItems() => new[] { "ITEM_A", "ITEM_B" };
            public bool LoadBlock(string itemName) { LoadCalled = true; LastItem = itemName; return true; }
            /// <summary>
            /// Records its arguments in the Last fields for the checks to read back; ReturnOk
            /// decides both the return value and whether the handle is H1 or empty.
            /// </summary>
            public bool InsertItem(string itemName, Point insertionPoint, double rotation, double scaleX, double scaleY, bool inline3D, out string handle)
            {
                LastItem = itemName;
                LastPoint = insertionPoint;
                LastRotation = rotation;
                handle = ReturnOk ? "H1" : "";
                return ReturnOk;
            }
            public void Info(string message) { }
            public void Warning(string message) { }
            public void Error(string message) { }
            public bool YesNo(string message) => true;
        }
    }
}
