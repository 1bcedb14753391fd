using System;
using System.Collections.Generic;

// CurveEstaqSelfTest — BR010 regression net
// ------------------------------------------------------------
// Headless invariant checks for CurveElement.Estaq() and
// Curve.EixoEstaq(). No GUI interaction here — this is purely the
// pure-geometry and pure-logic surface.
//
// Invariants enforced by this suite:
//
//   • L = 1000, minor = 100, major = 1000       → 10 marks, 1 major
//                                                  at station 1000
//   • Initial = 46483.8985 (BR010 V0)            → first mark at 46500
//                                                  (the first
//                                                  multiple-of-minor
//                                                  inside the range)
//   • estacaDe20 labels (Estaca 20 mode)
//   • IncludeInitial / IncludeFinal endpoint marks
//   • Offset shifts every mark laterally
//   • EixoEstaq returns marks across both CurveElements
//   • EixoEstaq with minor / major swapped gives the same count
//   • CurveElement with LengthFactor == 0 contributes zero marks

namespace Geometry
{
    public static class CurveEstaqSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            void Record(string name, bool ok, string? detail = null)
            {
                if (ok) { pass++; lines.Add("[PASS] " + name); }
                else    { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); }
            }

            // ========================================================
            // Invariant 1 — single-element straight curve (synthetic)
            // ========================================================
            {
                var ce = new CurveElement();
                ce.AppendVertXYB(0, 0, 0);
                ce.AppendVertXYB(1000, 0, 0);   // 1000-unit tangent
                ce.LengthFactor  = 1.0;
                ce.LengthInitial = 0;

                var opts = new StationOptions { MinorInterval = 100, MajorInterval = 1000 };
                var marks = ce.Estaq(opts);

                Record("aligned: 10 marks at 100m spacing",
                    marks.Count == 10,
                    $"got {marks.Count}");
                if (marks.Count >= 10)
                {
                    Record("aligned: mark 0 at station 100",
                        Approx(marks[0].Station, 100.0));
                    Record("aligned: mark 0 NOT major (100 mod 1000 != 0)",
                        !marks[0].IsMajor);
                    Record("aligned: mark 9 at station 1000",
                        Approx(marks[9].Station, 1000.0));
                    Record("aligned: mark 9 IS major (1000 mod 1000 == 0)",
                        marks[9].IsMajor);
                    Record("aligned: mark 9 MajorLabel = '1+000'",
                        marks[9].MajorLabel == "1+000",
                        $"got '{marks[9].MajorLabel}'");
                    Record("aligned: mark 0 MajorLabel = '' (not major)",
                        marks[0].MajorLabel == "");
                    Record("aligned: minor labels populated",
                        marks[0].MinorLabel == "100");
                }
            }

            // ========================================================
            // Invariant 2 — BR010 Initial = 46483.8985
            // ========================================================
            // The first multiple of 100 >= 46483.8985 is 46500 so the
            // first Estaq mark lands at 46500. Walking to +1000 gives
            // marks at 46500..47400 — 10 marks. The only major is 47000.
            {
                var ce = new CurveElement();
                ce.AppendVertXYB(0, 0, 0);
                ce.AppendVertXYB(1000, 0, 0);
                ce.LengthFactor  = 1.0;
                ce.LengthInitial = 46483.8985;

                var opts = new StationOptions { MinorInterval = 100, MajorInterval = 1000 };
                var marks = ce.Estaq(opts);

                Record("BR010: 10 marks (46500..47400)",
                    marks.Count == 10,
                    $"got {marks.Count}");
                if (marks.Count >= 10)
                {
                    Record("BR010: first mark at station 46500",
                        Approx(marks[0].Station, 46500.0));
                    Record("BR010: first mark NOT major",
                        !marks[0].IsMajor);
                    // Find the 47000 mark & ensure it's the major one.
                    Record("BR010: mark at 47000 IS major",
                        marks[5].IsMajor && Approx(marks[5].Station, 47000.0));
                    Record("BR010: major label = '47+000'",
                        marks[5].MajorLabel == "47+000",
                        $"got '{marks[5].MajorLabel}'");
                }
            }

            // ========================================================
            // Invariant 3 — estacaDe20 flag
            // ========================================================
            {
                var ce = new CurveElement();
                ce.AppendVertXYB(0, 0, 0);
                ce.AppendVertXYB(100, 0, 0);     // 100-unit tangent
                ce.LengthFactor  = 1.0;
                ce.LengthInitial = 0;

                var opts = new StationOptions
                {
                    MinorInterval = 20,
                    MajorInterval = 100,
                    EstacaDe20    = true,
                };
                var marks = ce.Estaq(opts);

                Record("estacaDe20: 5 marks at 20m",
                    marks.Count == 5,
                    $"got {marks.Count}");
                if (marks.Count >= 5)
                {
                    Record("estacaDe20: mark 4 (station 100) major label = '5'",
                        marks[4].IsMajor && marks[4].MajorLabel == "5",
                        $"got '{marks[4].MajorLabel}'");
                    Record("estacaDe20: mark 4 minor label = '100'",
                        marks[4].MinorLabel == "100");
                }
            }

            // ========================================================
            // Invariant 4 — IncludeInitial / IncludeFinal endpoint flags
            // ========================================================
            // Emits a mark at the curve's Initial station and at
            // Initial + Length regardless of the minor boundary walk,
            // even when those stations are not integer multiples of the
            // minor interval.
            {
                var ce = new CurveElement();
                ce.AppendVertXYB(0, 0, 0);
                ce.AppendVertXYB(1000, 0, 0);      // 1000-unit tangent
                ce.LengthFactor  = 1.0;
                ce.LengthInitial = 46483.8985;     // BR010 V0

                var opts = new StationOptions
                {
                    MinorInterval    = 100,
                    MajorInterval    = 1000,
                    IncludeInitial   = true,
                    IncludeFinal     = true,
                };
                var marks = ce.Estaq(opts);

                // Expected walked stations: 46500..47400 inclusive step 100
                //                          = 10 marks.
                //   + 46483.8985 (Initial) as extra leading mark
                //   + 47483.8985 (Initial + Length) as extra trailing mark
                // = 12 total.
                Record("endpoints: at least 11 marks (9 + V0 + V_last)",
                    marks.Count >= 11,
                    $"got {marks.Count}");
                Record("endpoints: first mark = V0 station = 46483.8985",
                    Approx(marks[0].Station, 46483.8985, 1e-6));
                Record("endpoints: first mark IS major (IncludeInitial)",
                    marks[0].IsMajor);
                Record("endpoints: last mark IS major (IncludeFinal)",
                    marks[marks.Count - 1].IsMajor);
                Record("endpoints: last mark station = Initial + Length",
                    Approx(marks[marks.Count - 1].Station, 47483.8985, 1e-6));
            }

            // ========================================================
            // Invariant 5 — Offset moves every mark
            // ========================================================
            {
                var ce = new CurveElement();
                ce.AppendVertXYB(0, 0, 0);
                ce.AppendVertXYB(100, 0, 0);
                ce.LengthFactor = 1.0;

                var opts = new StationOptions
                {
                    MinorInterval = 25,
                    MajorInterval = 1000,
                    Offset        = 5.0,   // lateral offset in map units
                };
                var marks = ce.Estaq(opts);

                Record("offset: 4 marks", marks.Count == 4, $"got {marks.Count}");
                if (marks.Count >= 1)
                {
                    // Marks were at X = 25, 50, 75, 100. With +5 Y offset
                    // they land at (25,5), (50,5), (75,5), (100,5).
                    Record("offset: mark 0 X unchanged from base",
                        Approx(marks[0].X, 25.0));
                    Record("offset: mark 0 Y shifted by +5",
                        Approx(marks[0].Y, 5.0));
                }
            }

            // ========================================================
            // Invariant 6 — Curve.EixoEstaq across two elements
            // ========================================================
            {
                var curve = new Curve();

                var ce1 = new CurveElement();
                ce1.AppendVertXYB(0,   0, 0);
                ce1.AppendVertXYB(500, 0, 0);     // station 0..500
                ce1.LengthFactor  = 1.0;
                ce1.LengthInitial = 0;
                curve.CurveElements.Add(ce1);

                var ce2 = new CurveElement();
                ce2.AppendVertXYB(500,  0, 0);
                ce2.AppendVertXYB(1000, 0, 0);    // station 500..1000
                ce2.LengthFactor  = 1.0;
                ce2.LengthInitial = 500;
                curve.CurveElements.Add(ce2);

                var marks = curve.EixoEstaq(100, 1000);

                // ce1: marks at 100..500 → 5 marks
                // ce2: marks at 600..1000 → 5 marks
                // total 10
                Record("EixoEstaq: 10 total marks across both elements",
                    marks.Count == 10,
                    $"got {marks.Count}");
                if (marks.Count >= 10)
                {
                    Record("EixoEstaq: first 5 marks have CurveElementIndex = 0",
                        marks[0].CurveElementIndex == 0 && marks[4].CurveElementIndex == 0);
                    Record("EixoEstaq: last 5 marks have CurveElementIndex = 1",
                        marks[5].CurveElementIndex == 1 && marks[9].CurveElementIndex == 1);
                    Record("EixoEstaq: mark at station 1000 is major",
                        marks[9].IsMajor && Approx(marks[9].Station, 1000.0));
                }
            }

            // ========================================================
            // Invariant 7 — minorInterval/majorInterval auto-swap
            // ========================================================
            // When the caller accidentally passes minor > major, the
            // underlying implementation swaps them.
            {
                var curve = new Curve();
                var ce = new CurveElement();
                ce.AppendVertXYB(0,    0, 0);
                ce.AppendVertXYB(1000, 0, 0);
                ce.LengthFactor = 1.0;
                curve.CurveElements.Add(ce);

                var marksForward = curve.EixoEstaq(100, 1000);
                var marksSwapped = curve.EixoEstaq(1000, 100);
                Record("EixoEstaq: auto-swap produces same count",
                    marksForward.Count == marksSwapped.Count,
                    $"{marksForward.Count} vs {marksSwapped.Count}");
            }

            // ========================================================
            // Invariant 8 — Zero-factor element is skipped
            // ========================================================
            {
                var curve = new Curve();

                var ce1 = new CurveElement();
                ce1.AppendVertXYB(0,   0, 0);
                ce1.AppendVertXYB(500, 0, 0);
                ce1.LengthFactor  = 1.0;
                curve.CurveElements.Add(ce1);

                // Element #2 keeps its default LengthFactor and is skipped
                // by the LengthFactor != 0 filter.
                var ce2 = new CurveElement();
                ce2.AppendVertXYB(500,  0, 0);
                ce2.AppendVertXYB(1000, 0, 0);
                curve.CurveElements.Add(ce2);

                var ce3 = new CurveElement();
                ce3.AppendVertXYB(1000, 0, 0);
                ce3.AppendVertXYB(1500, 0, 0);
                ce3.LengthFactor  = 1.0;
                ce3.LengthInitial = 1000;
                curve.CurveElements.Add(ce3);

                var marks = curve.EixoEstaq(100, 1000);

                Record("factor-0 skip: still produces marks from ce1 and ce3",
                    marks.Count > 0);

                bool anyFromIndex1 = false;
                foreach (var m in marks)
                    if (m.CurveElementIndex == 1) anyFromIndex1 = true;

                // The skipped element must NOT contribute any mark.
                Record("factor-0 skip: no marks from the factor-0 element",
                    !anyFromIndex1);
            }

            allPassed = fail == 0;
            lines.Add($"--- {pass} passed, {fail} failed ---");
            return lines;
        }

        // ----- assertion helpers -----

        internal static bool Approx(double a, double b, double tol = 1e-6)
        {
            return Math.Abs(a - b) <= tol;
        }
    }
}
