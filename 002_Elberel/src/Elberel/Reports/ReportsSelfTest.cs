/*
 * Runs a headless self-test of DefensaReport. It builds an in-memory Space of straight two-vertex
 * segments on chosen layers, then runs the detail report, its summary, the options and the
 * layer-parsing helpers, and compares each result with hand-computed lengths and counts. Each
 * check goes through the local Check function, which tallies passes and failures and adds one
 * PASS/FAIL line. A totals line ends the list, which is returned, and allPassed reports whether no
 * check failed.
 */
using ElbeRel.Data;
using Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRel.Reports
{
    /// <summary>
    /// Self-test for the defense report.
    /// Headless: builds an in-memory Space from CurveElement/Curve segments.
    /// </summary>
    public static class ReportsSelfTest
    {
        /// <summary>
        /// Both vertices have bulge 0, so the report marks the segment RETA. The layer is stored
        /// under Acad.Layer because that is the property the report reads.
        /// </summary>
        private static CurveElement Seg(string layer, double x1, double y1, double x2, double y2)
        {
            CurveElement ce = new CurveElement();
            ce.AppendVertXYB(x1, y1, 0.0);
            ce.AppendVertXYB(x2, y2, 0.0);
            ce.Properties["Acad.Layer"] = layer;
            return ce;
        }

        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            List<string> lines = new List<string>();
            int pass = 0, fail = 0;
            // Detail is appended after two spaces only when it is non-empty, e.g. "[FAIL] summary:
            // 4 groups  got 3".
            void Check(string label, bool ok, string detail = "")
            {
                if (ok) pass++; else fail++;
                lines.Add($"[{(ok ? "PASS" : "FAIL")}] {label}{(detail == "" ? "" : "  " + detail)}");
            }

            // Build a space covering DEFENSA/BARREIRA + a non-defense layer.
            Space sp = new Space();
            // Five of the six layers below pass the filter. DEF_REM matches through DEF_ and
            // ELBEREL_DEFENSA_SUB through DEFENSA. SINALIZACAO_QUALQUER contains none of DEFENSA,
            // DEF_ or BARREIRA.
            sp.Add(Seg("DEFENSA_IMP", 0, 0, 100, 0));     // 100 = trecho 1 implantar
            sp.Add(Seg("DEFENSA_IMP", 0, 0, 50, 0));       // +50 = trecho 2 implantar
            sp.Add(Seg("DEF_REM", 0, 0, 30, 0));            // 30 remover defensa
            sp.Add(Seg("BARREIRA_MAN", 0, 0, 20, 0));       // 20 manter barreira
            sp.Add(Seg("ELBEREL_DEFENSA_SUB", 0, 0, 10, 0)); // 10 source/_SUB sufixo
            sp.Add(Seg("SINALIZACAO_QUALQUER", 0, 0, 999, 0)); // outra camada — filtra OFF
            // A Curve (with the segment) explicitly.
            Curve cv = new Curve();
            // Wrapping this segment in a Curve tests that the report unwraps Curve into its
            // CurveElement leaves; it becomes the sixth detail row.
            cv.AddCurveElement(Seg("DEFENSA_IMP", 0, 0, 25, 0));   // 25 em segundo curve
            sp.Add(cv);

            DataSource ds = DefensaReport.Run(sp);
            Check("detail: 6 defensa rows (other layer excluded)", ds.RowsCount() == 6,
                $"got {ds.RowsCount()}");
            var headers = ds.GetHeaderItems();
            Check("columns use shared ReportTags vocabulary",
                headers.Contains("def.item") && headers.Contains("def.acao")
                && headers.Contains("def.layer") && headers.Contains("def.comprimento")
                && headers.Contains("pos.x.inicial") && headers.Contains("pos.x.final"),
                string.Join(",", headers));

            // sum of all = 100+50+30+20+10+25 = 235
            double tot = ds.Sum("def.comprimento");
            Check("total length across detail = 235", Approx(tot, 235.0), $"{tot}");
            // Row 1: DEFENSA, IMPLANTAR, 100, RETA, xi=0,yi=0,xf=100,yf=0
            Check("row1 item=DEFENSA acao=IMPLANTAR len=100 reta",
                ds.GetCellData(1, "def.item") == "DEFENSA"
                && ds.GetCellData(1, "def.acao") == "IMPLANTAR"
                && Approx(DataSource.ToDouble(ds.GetCell(1, "def.comprimento")), 100.0)
                && ds.GetCellData(1, "def.curva_ou_reta") == "RETA");
            // Row indexes here start at 1, and row 1 is expected to be the first segment added.
            Check("row1 endpoints (0,0)->(100,0)",
                Approx(DataSource.ToDouble(ds.GetCell(1, "pos.x.inicial")), 0.0)
                && Approx(DataSource.ToDouble(ds.GetCell(1, "pos.x.final")), 100.0));

            // Summary: DEFENSA/IMPLANTAR = 100+50+25 = 175; DEFENSA/SUBSTITUIR = 10;
            // DEFENSA/REMOVER = 30; BARREIRA/MANTER = 20. Total = 235.
            DataSource sm = DefensaReport.Summarize(ds);
            Check("summary: 4 groups", sm.RowsCount() == 4, $"got {sm.RowsCount()}");
            // Summing the merged column must give the detail's 235, so the grouping neither drops
            // nor double-counts a row.
            double smTot = sm.Sum("def.comprimento");
            Check("summary total length preserved = 235", Approx(smTot, 235.0));
            // Locate the (DEFENSA, IMPLANTAR) row and check 175 + qty 3
            bool foundImp = false;
            for (int i = 1; i <= sm.RowsCount(); i++)
            {
                if (sm.GetCellData(i, "def.item") == "DEFENSA"
                    && sm.GetCellData(i, "def.acao") == "IMPLANTAR")
                {
                    // The quantity column is compared as the string "3", the number of detail rows
                    // merged under this key.
                    foundImp = Approx(DataSource.ToDouble(sm.GetCell(i, "def.comprimento")), 175.0)
                        && sm.GetCellData(i, "qtd") == "3"; // 100,50,25 = 3 segs
                    break;
                }
            }
            Check("summary DEFENSA/IMPLANTAR = 175, qty 3", foundImp);

            // Options: IncluirBarreira=false drops BARREIRA*
            DataSource dnoBar = DefensaReport.Run(sp, new DefensaReportOptions { IncluirBarreira = false });
            // Dropping the 20-long BARREIRA_MAN row leaves 5 rows and 235 − 20 = 215.
            Check("IncluirBarreira=false excludes BARREIRA",
                dnoBar.RowsCount() == 5 && Approx(dnoBar.Sum("def.comprimento"), 215.0),
                $"{dnoBar.RowsCount()} rows");

            // Action-suffix parsing is generic — exercised directly.
            Check("ActionFromLayer suffixes",
                DefensaReport.ActionFromLayer("X_IMP") == "IMPLANTAR"
                && DefensaReport.ActionFromLayer("X_MAN") == "MANTER"
                && DefensaReport.ActionFromLayer("X_REM") == "REMOVER"
                && DefensaReport.ActionFromLayer("X_SUB") == "SUBSTITUIR");
            Check("ItemFromLayer barreira vs defensa",
                DefensaReport.ItemFromLayer("BARREIRA_IMP") == "BARREIRA"
                && DefensaReport.ItemFromLayer("DEFENSA_IMP") == "DEFENSA");
            // "DEFENSA" has a tag but no action suffix, and "EIXO" has no tag, so both are
            // rejected.
            Check("IsDefensaLayer rejects no-action / unrelated",
                !DefensaReport.IsDefensaLayer("DEFENSA", new DefensaReportOptions())
                && !DefensaReport.IsDefensaLayer("EIXO", new DefensaReportOptions()));
            // MINHA_DEF has neither DEF_ nor an action suffix, so it passes only through the exact
            // LayerCustom match.
            Check("IsDefensaLayer accepts custom layer",
                DefensaReport.IsDefensaLayer("MINHA_DEF",
                    new DefensaReportOptions { LayerCustom = "MINHA_DEF" }));

            // Empty space → 0 rows (no crash).
            DataSource empty = DefensaReport.Run(new Space());
            Check("empty space → 0 rows", empty.RowsCount() == 0);

            // allPassed is true only when no Check recorded a failure.
            allPassed = fail == 0;
            lines.Add($"---- {pass} passed, {fail} failed ----");
            return lines;
        }

        /// <summary>
        /// Uses an absolute tolerance that includes its bound.
        /// </summary>
        internal static bool Approx(double a, double b, double tol = 1e-6) => Math.Abs(a - b) <= tol;
    }
}
