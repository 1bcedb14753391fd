/*
 * Checks the transform, conversion and metadata methods of Point, and returns a log and a pass
 * flag in the same form as the other self tests. The cases cover polar and offset moves, moves
 * driven by the angle stored in a PointParamsOnCurve entry, rotation and scaling about a centre,
 * axis swaps, arithmetic helpers, clone depth, equality within a tolerance, parsing, formatting
 * and typed properties. Several cases check side effects as well as results: which calls leave the
 * source point unchanged, and whether text values held in the Properties dictionary follow a move
 * or a scale. All checks share the pass and fail counters and the log list through the local
 * Check.
 */
using System;
using System.Collections.Generic;

namespace Geometry
{
    public static class PointAffineSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;
            void Check(string name, bool ok, string? detail = null)
            {
                if (ok) { pass++; lines.Add("[PASS] " + name); }
                else { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); }
            }

            // Default tolerance 1e-9 is tighter than the divider tests' 1e-6; the expected values
            // here come from exact arithmetic on small numbers.
            bool Near(double a, double b, double tol = 1e-9) => Math.Abs(a - b) <= tol;

            // ------------------------------------------------- Translate
            var t1 = new Point(0, 0).Translate(10, Math.PI / 2);
            Check("Translate(10, π/2) → (0, 10)", Near(t1.x, 0) && Near(t1.y, 10));

            // Angle 0 points along +X, so only x changes: (1 + 5, 1).
            var t2 = new Point(1, 1).Translate(5, 0);
            Check("Translate(5, 0) → (6, 1)", Near(t2.x, 6) && Near(t2.y, 1));

            // ------------------------------------------------- TranslateXY (+ text follow)
            var aTxt = new Point(1, 2, 3).TranslateXY(10, 20, false, 5);
            Check("TranslateXY(10,20,dz:5) → (11,22,8)", Near(aTxt.x, 11) && Near(aTxt.y, 22) && Near(aTxt.z, 8));

            // TranslateXY drags text.alignmentPoint along.
            var p3 = new Point(0, 0) { Text = "ABC" };
            var align = new Point(100, 100);
            // The alignment point is stored as an object reference, so reading the local align
            // afterwards shows that TranslateXY moved that same object to (100 + 5, 100 − 5).
            p3.Properties["text.alignmentPoint"] = align;
            p3.TranslateXY(5, -5, false, 0);
            Check("TranslateXY drags text alignment point", Near(align.x, 105) && Near(align.y, 95));

            // ------------------------------------------------- TranslateAngle
            // internal angle = π/2 (90° from POC), no extra angle, not inverted.
            var ta1 = new Point(0, 0);
            // With no supplied angle, the move is 10 along the stored π/2, giving (0, 10).
            ta1.ParametersOnCurveAdd(new PointParamsOnCurve { AngleAlongLine = Math.PI / 2, WasFound = true });
            ta1.TranslateAngle(10, null, false, useInternalAngleIfPresent: true);
            Check("TranslateAngle uses internal angle → (0,10)", Near(ta1.x, 0) && Near(ta1.y, 10));

            // internal π/2 + supplied −π/2 = 0 → moves along +X.
            var ta2 = new Point(0, 0);
            ta2.ParametersOnCurveAdd(new PointParamsOnCurve { AngleAlongLine = Math.PI / 2 });
            // The supplied −π/2 is added to the stored π/2 for a net 0, so the point moves along
            // +X; WasFound is left unset here.
            ta2.TranslateAngle(10, -Math.PI / 2, false, useInternalAngleIfPresent: true);
            Check("TranslateAngle adds supplied to internal → (10,0)", Near(ta2.x, 10) && Near(ta2.y, 0), $"{ta2.x},{ta2.y}");

            // inversion: angle 0, inverted → moves along −X.
            var ta3 = new Point(0, 0);
            ta3.ParametersOnCurveAdd(new PointParamsOnCurve { AngleAlongLine = 0 });
            // Inverting turns the direction by π: angle 0 becomes π, so the move lands at (−10,
            // 0).
            ta3.TranslateAngle(10, 0.0, invertAngle: true, useInternalAngleIfPresent: true);
            Check("TranslateAngle invert → (−10,0)", Near(ta3.x, -10) && Near(ta3.y, 0));

            // internalAngle=false uses raw angle, ignores internal POC angle.
            var ta4 = new Point(0, 0);
            ta4.ParametersOnCurveAdd(new PointParamsOnCurve { AngleAlongLine = Math.PI / 2 });
            // With the internal angle disabled, only the supplied 0 is used and the stored π/2 is
            // ignored.
            ta4.TranslateAngle(10, 0.0, false, useInternalAngleIfPresent: false);
            Check("TranslateAngle raw angle ignores internal → (10,0)", Near(ta4.x, 10) && Near(ta4.y, 0));

            var ta5 = new Point(0, 0);
            ta5.ParametersOnCurveAdd(new PointParamsOnCurve { AngleAlongLine = Math.PI / 2 });
            // Expected to match the ta2 case: the supplied −π/2 is added to the stored π/2.
            ta5.TranslateAngleAddInternal(10, -Math.PI / 2, false);
            Check("TranslateAngleAddInternal → (10,0)", Near(ta5.x, 10) && Near(ta5.y, 0));

            // --------------------------------------------------- Rotate
            var r1 = new Point(1, 0).Rotate(Math.PI / 2, new Point(0, 0));
            Check("Rotate(π/2) about origin → (0,1)", Near(r1.x, 0) && Near(r1.y, 1), $"{r1.x},{r1.y}");

            // The offset from the centre, (1,0), turns to (0,1), and adding the centre back gives
            // (1, 2).
            var r2 = new Point(2, 1).Rotate(Math.PI / 2, new Point(1, 1));
            Check("Rotate(π/2) about (1,1) → (1,2)", Near(r2.x, 1) && Near(r2.y, 2), $"{r2.x},{r2.y}");

            const string rotateCenterNoopReason = "RotateCenterPoint is a no-op";
            var r3 = new Point(3, 4).RotateCenterPoint(1.234);
            // Whatever angle is passed, the check expects a non-null point with the coordinates
            // unchanged.
            Check(rotateCenterNoopReason, r3 != null && Near(r3.x, 3) && Near(r3.y, 4));

            // ------------------------------------------------------- Scale
            var s1 = new Point(2, 2).Scale(2, 3, new Point(0, 0));
            // Each axis has its own factor: x × 2 and y × 3.
            Check("Scale(2,3) about origin → (4,6)", Near(s1.x, 4) && Near(s1.y, 6));

            var s2 = new Point(10, 10).Scale(2, 2, new Point(5, 5));
            // For each axis, (10 − 5)·2 + 5 = 15.
            Check("Scale(2,2) about (5,5) → (15,15)", Near(s2.x, 15) && Near(s2.y, 15));

            var ptxt = new Point(0, 0) { Text = "X" };
            ptxt.Properties["text.height"] = 10.0;
            // Text height is multiplied by the mean of the two factors: 10 · (2 + 4) / 2 = 30;
            // Properties holds objects, so the check converts the value back to double.
            ptxt.Scale(2, 4, new Point(0, 0));
            Check("Scale scales text height by mean (→ 30)", Near(Convert.ToDouble(ptxt.Properties["text.height"]), 30));

            // ----------------------------------------------- SwapXY / StandUpX
            var sw = new Point(3, 7).SwapXY();
            Check("SwapXY → (7,3)", Near(sw.x, 7) && Near(sw.y, 3));

            // StandUpX turns in the Y–Z plane about the given centre: y = 10 at angle π/2 becomes
            // z = 10 and y = 0.
            var su = new Point(0, 10, 0).StandUpX(Math.PI / 2, new Point(0, 0, 0));
            Check("StandUpX(π/2) → y=0, z=10", Near(su.y, 0) && Near(su.z, 10), $"{su.y},{su.z}");

            // ------------------------------------- Operators (Add/Subtract)
            var o1 = new Point(5, 7);
            var o2 = new Point(2, 3);
            var sum = o1.PointAdd(o2);
            Check("PointAdd → (7,10)", Near(sum.x, 7) && Near(sum.y, 10));
            var diff = o1.PointSubtract(o2);
            Check("PointSubtract → (3,4)", Near(diff.x, 3) && Near(diff.y, 4));
            // o1 still reads (5,7) after both calls, so PointAdd and PointSubtract leave the point
            // they are called on unchanged.
            Check("PointAdd does not mutate self", Near(o1.x, 5) && Near(o1.y, 7));
            var addxy = new Point(1, 1).AddXY(4, 5);
            Check("AddXY mutates → (5,6)", Near(addxy.x, 5) && Near(addxy.y, 6));

            // ------------------------------- Clone (coords, props, deep POC)
            var cSrc = new Point(1, 2, 3) { LayerName = "L1", Text = "T" };
            cSrc.ParametersOnCurveAdd(new PointParamsOnCurve { AngleAlongLine = 1.5, ExtensionAlongLine = 9 });
            // The copy's coordinate, typed property and parameter entry are then edited, and the
            // source is read back to prove that the two points are independent.
            var cl = cSrc.Clone();
            Check("Clone copies coords", Near(cl.x, 1) && Near(cl.y, 2) && Near(cl.z, 3));
            Check("Clone copies typed props", cl.LayerName == "L1" && cl.Text == "T");
            Check("Clone copies POC array", cl.ParametersOnCurve.Count == 1 && Near(cl.ParametersOnCurveAt(0).AngleAlongLine, 1.5));
            cl.x = 99;
            cl.LayerName = "L2";
            // If the copy shared the source's parameter entries, this change would show up in
            // cSrc, so the check below proves they are copied.
            cl.ParametersOnCurveAt(0).AngleAlongLine = 0;
            Check("Clone: original coord unchanged", Near(cSrc.x, 1));
            Check("Clone: original prop unchanged", cSrc.LayerName == "L1");
            Check("Clone: original POC unchanged (deep)", Near(cSrc.ParametersOnCurveAt(0).AngleAlongLine, 1.5));

            // --------------------------------------------- Equal / Is* / From* / To*
            Check("Equal within precision", new Point(1, 1).Equal(new Point(1.0000005, 1.0000005), 1e-6, false));
            Check("Not equal beyond precision", !new Point(1, 1).Equal(new Point(1.1, 1), 1e-6, false));
            Check("Equal includeZ distinguishes z", !new Point(1, 1, 5).Equal(new Point(1, 1, 9), 1e-6, true));
            Check("Equal ignores z by default", new Point(1, 1, 5).Equal(new Point(1, 1, 9), 1e-6, false));
            // A null argument gives false instead of throwing.
            Check("Equal(null) → false", !new Point(0, 0).Equal(null, 1e-6, false));
            Check("IsValid", new Point(0, 0).IsValid());

            var fx = new Point(0, 0).FromXYZ(3, 4, 5);
            Check("FromXYZ", Near(fx.x, 3) && Near(fx.y, 4) && Near(fx.z, 5));
            // The array form reads x, y and z from elements 0, 1 and 2.
            var fa = new Point(0, 0).FromDblArray(new[] { 7.0, 8.0, 9.0 });
            Check("FromDblArray", Near(fa.x, 7) && Near(fa.y, 8) && Near(fa.z, 9));
            var csv = new Point(0, 0);
            // FromCsvText reports success through its return value and writes the parsed values
            // into csv; with the third argument true, the two fields are swapped, giving (30,
            // 12.5).
            Check("FromCsvText 'x,y'", csv.FromCsvText("12.5,30", false, false) && Near(csv.x, 12.5) && Near(csv.y, 30));
            var csvInv = new Point(0, 0);
            csvInv.FromCsvText("12.5,30", false, true);
            Check("FromCsvText invert → (30,12.5)", Near(csvInv.x, 30) && Near(csvInv.y, 12.5));

            var arr = new Point(1.5, 2.5, 3.5).ToDblArray();
            Check("ToDblArray", arr.Length == 3 && Near(arr[0], 1.5) && Near(arr[2], 3.5));
            // The format string applies to each number, and the second argument sets the order:
            // true writes x then y, false writes y then x.
            Check("ToCoordString lonlat", new Point(1, 2).ToCoordString("0.0", true, false) == "1.0,2.0");
            Check("ToCoordString latlon swap", new Point(1, 2).ToCoordString("0.0", false, false) == "2.0,1.0");

            // ----------------------------- typed metadata + text/block presence
            var pm = new Point(0, 0) { LayerName = "EIXO", Text = "KM 10", BlockName = "B1" };
            Check("typed props round-trip", pm.LayerName == "EIXO" && pm.Text == "KM 10" && pm.BlockName == "B1");
            // Both are true here because Text and BlockName are set; a fresh point with no text
            // gives IsText false.
            Check("IsText / IsBlock", pm.IsText() && pm.IsBlock());
            Check("not text when empty", !new Point(0, 0).IsText());

            allPassed = fail == 0;
            lines.Add($"--- {pass} passed, {fail} failed ---");
            return lines;
        }
    }
}
