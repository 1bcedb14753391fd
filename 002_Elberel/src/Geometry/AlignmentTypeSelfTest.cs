// Alignment "tipo" + SubEixo geometry tests.
//
// Runtime-free and pass/fail style. Verifies that:
//   1. The per-alignment "tipo da diretriz" round-trips as the
//      "alignment.type" curve property and clears cleanly.
//   2. Curve.GetSubEixo() selects elements by tipo (inverse,
//      empty tipos, fallback to the whole eixo).
//   3. Curve.HasTipos()/Tipos() report the tipos present.
//   4. AlignmentType carriageway checks and value list.
//   5. EixoProperties classe/TipoVia series round-trip via JSON.

namespace Geometry;

public static class AlignmentTypeSelfTest
{
    /// <summary>
    /// Collects one line per check through the local Check closure, which shares the pass and fail
    /// counters with Run. The tally line is inserted at the top once every check has run.
    /// </summary>
    public static IReadOnlyList<string> Run(out bool allPassed)
    {
        var lines = new List<string>();
        int pass = 0, fail = 0;

        void Check(string name, bool ok, string detail = "")
        {
            if (ok) pass++; else fail++;
            lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}{(detail == "" ? "" : "  " + detail)}");
        }

        // ---------------- 1. Tipo property round-trip ----------------
        var eixo = L(0, 0, 10, 0);
        // A fresh element is expected to report an empty string, not null, when no tipo was set.
        Check("tipo: default empty", eixo.Tipo == "");
        eixo.Tipo = "acesso";
        Check("tipo: set→get", eixo.Tipo == "acesso");
        Check("tipo: stored under alignment.type key",
              eixo.Properties.ContainsKey("alignment.type"));
        // Clearing with "" is expected to remove the key entirely rather than store an empty
        // value.
        eixo.Tipo = "";
        Check("tipo: clear removes key", eixo.Tipo == ""
              && !eixo.Properties.ContainsKey("alignment.type"));

        // ---------------- 2. GetSubEixo ----------------
        var c = new Curve();
        // The fixture holds one rodoviário element, two acesso elements and one untyped element.
        // Their order also fixes the expected Tipos order at the distinct check.
        c.AddCurveElement(L(0, 0, 100, 0, "rodoviário"));
        c.AddCurveElement(L(50, 0, 50, 40, "acesso"));      // east acesso
        c.AddCurveElement(L(80, 0, 80, 40));                // no tipo
        c.AddCurveElement(L(20, 0, 20, 40, "acesso"));      // extra acesso

        var sub = c.GetSubEixo("acesso");
        Check("subeixo: 2 acessos", sub.Count == 2, $"got {sub.Count}");

        var rodo = c.GetSubEixo("rodoviário");
        Check("subeixo: 1 rodovia", rodo.Count == 1);

        // The inverse query is expected to skip the untyped element as well, leaving only the
        // rodoviário one (count 1).
        var notAcesso = c.GetSubEixo("acesso", inverse: true);
        Check("subeixo: inverse acesso → rodovia only",
              notAcesso.Count == 1 && notAcesso.CurveElements[0].Tipo == "rodoviário",
              $"got {notAcesso.Count}");

        // includeEmptyOnes adds the untyped element to the matches: 2 acesso + 1 empty = 3.
        var withEmpties = c.GetSubEixo("acesso", includeEmptyOnes: true);
        Check("subeixo: acesso + empties = 3", withEmpties.Count == 3,
              $"got {withEmpties.Count}");

        var none = c.GetSubEixo("inexistente");
        Check("subeixo: no match → 0", none.Count == 0);
        // With no match, the fallback returns all 4 elements instead of an empty subset.
        var fallback = c.GetSubEixo("inexistente", returnWholeCurveIfEmpty: true);
        Check("subeixo: no match + fallback → whole", fallback.Count == 4);

        Check("hasTipos: rodovia true", c.HasTipos("rodoviário"));
        Check("hasTipos: bordo false", !c.HasTipos("bordo"));
        // HasTipos with no argument is expected to behave like a rodoviário query.
        Check("hasTipos: default = rodovia", c.HasTipos());

        // Distinct tipos are expected in first-appearance order, with the untyped element left
        // out.
        var distinct = c.Tipos();
        Check("tipos: distinct {rodovia, acesso}",
              distinct.Count == 2
              && distinct[0] == "rodoviário" && distinct[1] == "acesso",
              string.Join(",", distinct));

        // Subset references the SAME element (Parent stays the original).
        Check("subeixo: element Parent stays the original eixo",
              ReferenceEquals(sub.CurveElements[0].Parent, c));

        // ---------------- 3. Alignment types (locale) ----------------
        Check("type: Pista1 is carriageway", Geometry.Alignment.AlignmentType.IsCarriageway("pista 1 sentido"));
        Check("type: Pista2 is carriageway", Geometry.Alignment.AlignmentType.IsCarriageway("pista 2 sentidos"));
        Check("type: Rodovia not carriageway", !Geometry.Alignment.AlignmentType.IsCarriageway("rodoviário"));
        Check("type: All has 5", Geometry.Alignment.AlignmentType.All.Length == 5);

        // ---------------- 4. EixoProperties classe/tipovia ----------------
        var persist = new Geometry.Alignment.EixoProperties();
        // Classe is a key constant (checked below to equal "rodovia.classe"); TipoVia is set
        // through a plain string key.
        persist.Set(Geometry.Alignment.EixoProperties.Classe, 0, "Classe II");
        persist.Set("TipoVia", 0, "Rural-Rodovia");
        Check("eixoprops: classe@0", persist.Get(0, Geometry.Alignment.EixoProperties.Classe) == "Classe II");
        Check("eixoprops: tipovia@0", persist.Get(0, "TipoVia") == "Rural-Rodovia");
        // Round-trips through JSON text; only the classe value is re-read after the reload.
        var reloaded = Geometry.Alignment.EixoProperties.FromJson(persist.ToJson());
        Check("eixoprops: classe survives json", reloaded.Get(0, Geometry.Alignment.EixoProperties.Classe) == "Classe II");
        Check("eixoprops: classe value-list (7)", Geometry.Alignment.EixoProperties.ClasseRodoviaValues.Length == 7);
        Check("eixoprops: tipovia value-list (5)", Geometry.Alignment.EixoProperties.TipoViaValues.Length == 5);
        Check("eixoprops: classe key = rodovia.classe", Geometry.Alignment.EixoProperties.Classe == "rodovia.classe");

        allPassed = fail == 0;
        lines.Insert(0, $"AlignmentTypeSelfTest: {pass} passed, {fail} failed");
        return lines;
    }

    /// <summary>
    /// Builds a straight two-vertex element with bulge 0. Tipo is assigned only when one is given,
    /// so a null tipo leaves the alignment.type key absent.
    /// </summary>
    internal static CurveElement L(double x1, double y1, double x2, double y2, string? tipo = null)
    {
        var e = new CurveElement();
        e.AppendVertXYB(x1, y1, 0);
        e.AppendVertXYB(x2, y2, 0);
        if (tipo != null) e.Tipo = tipo;
        return e;
    }
}
