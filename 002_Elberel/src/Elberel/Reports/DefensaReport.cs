using ElbeRel.Data;
using Geometry;
using System;
using System.Collections.Generic;

namespace ElbeRel.Reports
{
    /// <summary>
    /// Report-engine options for the defense report (ElbeRelSpec §11.7 — DEFENSA / BARREIRA,
    /// action suffix _IMP/_MAN/_REM/_SUB).
    /// </summary>
    public sealed class DefensaReportOptions
    {
        /// <summary>Include BARREIRA entities/layers (default true). When false, only DEFENSA* layers count.</summary>
        public bool IncluirBarreira { get; set; } = true;

        /// <summary>Optional exact layer name to force inclusion of DEFENSA (overrides the BARREIRA/DEF heuristic filter).</summary>
        public string LayerCustom { get; set; } = "";
    }

    /// <summary>
    /// ElbeRelSpec §11.7 DEFENSA/BARREIRA quantitative report.
    ///
    /// Detail columns use the SHARED ReportTags vocabulary
    ///   def.item / def.acao / def.layer / def.curva_ou_reta / def.comprimento
    ///   pos.x.inicial / pos.y.inicial / pos.x.final / pos.y.final
    /// NO project-specific naming anywhere (ElbeRel is GENERIC).
    ///
    /// Filter: layers containing DEFENSA/DEF_/BARREIRA and containing
    /// _IMP/_MAN/_REM/_SUB (action suffix). The exact layer name is preserved in def.layer.
    /// </summary>
    public static class DefensaReport
    {
        /// <summary>
        /// Walks all CurveElement leaves of the space (CurveElements, Curves and MultiCurves
        /// unwrapped). The layer is read from the Acad.Layer property when present. Rows = CurveElements
        /// that pass the layer filter. Per-element fields:
        /// def.item (DEFENSA / BARREIRA from layer name), def.acao (IMPLANTAR / MANTER / REMOVER /
        /// SUBSTITUIR parsed from the layer suffix _IMP/_MAN/_REM/_SUB), def.layer, def.curva_ou_reta
        /// (RETA when no bulge / CURVA when bulge ≠ 0), def.comprimento (element length),
        /// and the endpoints pos.x.inicial / pos.y.inicial / pos.x.final / pos.y.final.
        /// </summary>
        public static DataSource Run(Space sp, DefensaReportOptions opt = null)
        {
            opt = opt ?? new DefensaReportOptions();
            DataSource ds = new DataSource { Title = "Defensa" };
            if (sp == null) return ds;

            foreach (CurveElement ce in EnumerateCurveElements(sp))
            {
                string layer = LayerOf(ce);
                if (!IsDefensaLayer(layer, opt)) continue;

                string item = ItemFromLayer(layer);
                if (item == "BARREIRA" && !opt.IncluirBarreira) continue;

                string acao = ActionFromLayer(layer);
                double length = ce.Length();

                var (xi, yi, xf, yf) = Endpoints(ce);
                ds.AddRow(
                    ("def.item", item),
                    ("def.acao", acao),
                    ("def.layer", layer),
                    ("def.curva_ou_reta", HasBulge(ce) ? "CURVA" : "RETA"),
                    ("def.comprimento", new DataCell(length, "0.00", null)),
                    ("pos.x.inicial", new DataCell(xi, "0.00", null)),
                    ("pos.y.inicial", new DataCell(yi, "0.00", null)),
                    ("pos.x.final", new DataCell(xf, "0.00", null)),
                    ("pos.y.final", new DataCell(yf, "0.00", null)));
            }

            return ds;
        }

        /// <summary>
        /// Quantitative summary: GROUP BY def.item, def.acao (ExtractMergeSum, sumColumns=[def.comprimento],
        /// caseSensitive=false, sortFirst=true, quantityColumnName="qtd" → "qtd" per group).
        /// </summary>
        public static DataSource Summarize(DataSource detail)
        {
            if (detail == null) return new DataSource();
            return detail.ExtractMergeSum(
                keyColumns: new[] { "def.item", "def.acao" },
                sumColumns: new[] { "def.comprimento" },
                keepColumns: null,
                caseSensitive: false,
                quantityColumnName: "qtd",
                sortFirst: true,
                integerFormatColumns: null);
        }

        /// <summary>Run + Summarize together.</summary>
        public static (DataSource detail, DataSource summary) RunWithSummary(
            Space sp, DefensaReportOptions opt = null)
        {
            DataSource detail = Run(sp, opt);
            return (detail, Summarize(detail));
        }

        // ---- filter & parsing (generic, layer-driven conventions) ---------------------------
        /// <summary>
        /// Defensa layer filter: a layer counts when its (case-insensitive) name contains
        /// DEFENSA, DEF_, or BARREIRA AND contains _IMP/_MAN/_REM/_SUB (action suffix).
        /// If opt.LayerCustom is non-empty, that exact layer (case-insensitive) always passes.
        /// </summary>
        internal static bool IsDefensaLayer(string layer, DefensaReportOptions opt)
        {
            if (string.IsNullOrEmpty(layer)) return false;
            string up = layer.ToUpperInvariant();
            if (!string.IsNullOrEmpty(opt?.LayerCustom)
                && string.Equals(layer, opt.LayerCustom, StringComparison.OrdinalIgnoreCase))
                return true;
            bool hasTag = up.Contains("BARREIRA");
            bool hasDefensa = up.Contains("DEFENSA") || up.Contains("DEF_");
            if (!hasTag && !hasDefensa) return false;
            return HasActionSuffix(up.Replace("_MANUAL", ""));
        }

        internal static string ItemFromLayer(string layer)
        {
            string up = (layer ?? "").ToUpperInvariant();
            return up.Contains("BARREIRA") ? "BARREIRA" : "DEFENSA";
        }

        internal static string ActionFromLayer(string layer)
        {
            // canonical action words are IMPLANTAR / MANTER / REMOVER / SUBSTITUIR
            // (_MANUAL is stripped first so it is not read as _MAN)
            string up = (layer ?? "").ToUpperInvariant().Replace("_MANUAL", "");
            if (up.Contains("_IMP")) return "IMPLANTAR";
            if (up.Contains("_MAN")) return "MANTER";
            if (up.Contains("_REM")) return "REMOVER";
            if (up.Contains("_SUB")) return "SUBSTITUIR";
            return "";
        }

        private static bool HasActionSuffix(string upperLayer) =>
            upperLayer.Contains("_IMP") || upperLayer.Contains("_MAN")
            || upperLayer.Contains("_REM") || upperLayer.Contains("_SUB");

        private static bool HasBulge(CurveElement ce)
        {
            if (ce?.Vertices == null) return false;
            foreach (Vertex v in ce.Vertices)
                if (v.B != 0.0) return true;
            return false;
        }

        private static string LayerOf(CurveElement ce)
        {
            if (ce?.Properties != null && ce.Properties.TryGetValue("Acad.Layer", out object l)
                && l != null) return l.ToString();
            return "";
        }

        private static (double, double, double, double) Endpoints(CurveElement ce)
        {
            if (ce == null || ce.Vertices.Count == 0) return (0.0, 0.0, 0.0, 0.0);
            Vertex first = ce.Vertices[0];
            Vertex last = ce.Vertices[ce.Vertices.Count - 1];
            return (first.X, first.Y, last.X, last.Y);
        }

        // Walk the space's drawables and unroll CurveElement / Curve / MultiCurve explicitly
        // down to CurveElement leaves.
        private static IEnumerable<CurveElement> EnumerateCurveElements(Space sp)
        {
            foreach (object d in sp.EnumerateDrawables())
            {
                if (d is CurveElement ce)
                {
                    yield return ce;
                }
                else if (d is Curve cv)
                {
                    foreach (CurveElement e in cv.CurveElements) yield return e;
                }
                else if (d is MultiCurve mc)
                {
                    foreach (Curve c in mc.Curves)
                        foreach (CurveElement e in c.CurveElements) yield return e;
                }
            }
        }
    }
}
