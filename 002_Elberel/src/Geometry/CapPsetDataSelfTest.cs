/*
 * Checks CapPsetData, a case-insensitive map from property-set var to property→value pairs. The
 * tests then cover its JSON round trip, its tolerance of bad JSON, seeding from a catalog property
 * set, and CapPsetRoles mapping display names to var identities. One local Check keeps the
 * counters. Unlike the other self-tests, the summary is appended at the end rather than inserted
 * first. BuildDefinition supplies the small catalog used by both the defaults and the renaming
 * cases.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ElbeRel.Core.Psets;
using ElbeRel.Core.Styles;

namespace Geometry
{
    /// <summary>
    /// Self-test do CapPsetData: bolsa var→(prop→valor) + round-trip
    /// PSETDATA, no mesmo padrão dos demais *SelfTest.
    /// </summary>
    public static class CapPsetDataSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;
            void Check(string name, bool ok, string detail = "")
            {
                if (ok) pass++; else fail++;
                lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}" + (detail == "" ? "" : "  " + detail));
            }

            /* ----- bolsa: operações básicas ----- */
            var d = new CapPsetData();
            Check("starts empty", d.IsEmpty && d.Count == 0);

            // Attach returns true only the first time a var is added; repeating it returns false.
            Check("attach new returns true", d.Attach("pset.vertical.placa"));
            Check("attach again returns false", !d.Attach("pset.vertical.placa"));

            d.Set("pset.vertical.placa", "placa.codigo", "R-1");
            Check("get set value", d.Get("pset.vertical.placa", "placa.codigo") == "R-1");
            // A missing property yields the supplied fallback rather than failing.
            Check("get missing falls back", d.Get("pset.vertical.placa", "nope", "x") == "x");

            d.Set("pset.horizontal.faixa", "hor.cor", "BRANCA");
            // Set creates the set when it is absent, which brings the count to 2.
            Check("set auto-attaches", d.Has("pset.horizontal.faixa") && d.Count == 2);
            Check("case-insensitive keys",
                d.Get("PSET.VERTICAL.PLACA", "PLACA.CODIGO") == "R-1");

            // A null value is stored as an empty string, so Get returns "" rather than the '?'
            // fallback: the property exists.
            d.Set("pset.vertical.placa", "placa.area", null);
            Check("null value stored as empty", d.Get("pset.vertical.placa", "placa.area", "?") == "");

            var e = new CapPsetData();
            e.Set("pset.a", "p1", "v1");
            e.Set("pset.a", "p2", "v2");
            // RemoveProperty leaves the set attached even after its properties are gone, while
            // Remove drops the whole set. Both return false when nothing matches.
            Check("remove property", e.RemoveProperty("pset.a", "p1") && !e.TryGet("pset.a", "p1", out _));
            Check("pset survives property removal", e.Has("pset.a"));
            Check("remove pset", e.Remove("pset.a") && e.IsEmpty);
            Check("remove missing returns false", !e.Remove("pset.a") && !e.RemoveProperty("x", "y"));

            /* ----- round-trip JSON ----- */
            var src = new CapPsetData();
            src.Set("pset.seguranca.defensa.corpo", "def.material", "AÇO");
            src.Set("pset.seguranca.defensa.corpo", "def.comprimento", "12.5");
            src.Set("pset.vertical.placa", "placa.codigo", "R-19");
            // An attached set with no properties must also survive the trip, giving three sets in
            // all.
            src.Attach("pset.empty");

            string json = src.ToJson(false);
            var back = CapPsetData.FromJson(json);
            Check("round-trip set count", back.Count == 3);
            Check("round-trip values",
                back.Get("pset.seguranca.defensa.corpo", "def.material") == "AÇO"
                && back.Get("pset.vertical.placa", "placa.codigo") == "R-19");
            Check("round-trip empty pset survives", back.Has("pset.empty")
                && !back.PropertiesOf("pset.empty").Any());
            // Serializing the parsed copy must reproduce the same text, so nothing is lost or
            // reordered in the round trip.
            Check("deterministic json", src.ToJson(false) == back.ToJson(false));
            Check("accented text survives",
                back.Get("pset.seguranca.defensa.corpo", "def.material").Contains("Ç"));

            // Tolerância do parser JSON.
            Check("null → empty", CapPsetData.FromJson(null).IsEmpty);
            // Null input, unparsable text and JSON without a 'sets' object all give an empty bag
            // instead of throwing.
            Check("garbage → empty", CapPsetData.FromJson("not json {").IsEmpty);
            Check("foreign json → empty", CapPsetData.FromJson("{\"linear\":{}}").IsEmpty);

            // Tipos primitivos viram string (invariant) e valores não-string são ignorados.
            var loose = CapPsetData.FromJson(
                "{\"v\":1,\"sets\":{\"pset.a\":{\"p\":3.5},\"pset.b\":\"junk\"}}");
            // The stored form is a 'v' field plus a 'sets' object. The number 3.5 comes back as
            // "3.5" in invariant culture, and a string where an object belongs still attaches
            // 'pset.b' with no properties.
            Check("numeric value read as invariant string", loose.Get("pset.a", "p") == "3.5");
            Check("non-object pset tolerated as empty attach",
                loose.Has("pset.b") && !loose.PropertiesOf("pset.b").Any());

            /* ----- defaults da definição (ApplyDefaults) ----- */
            var def = BuildDefinition();

            var derived = new CapPsetData();
            derived.Set("pset.seguranca.defensa.corpo", "def.comprimento", "88.0");
            // ApplyDefaults fills only missing properties. MATERIAL gets AÇO, the existing 88.0
            // for def.comprimento stays instead of 0.0, and pos.km, having no default, is added as
            // "".
            derived.ApplyDefaults(def.PropertySets[0]);
            Check("default seeded", derived.Get("pset.seguranca.defensa.corpo", "def.material") == "AÇO");
            Check("existing value not overwritten",
                derived.Get("pset.seguranca.defensa.corpo", "def.comprimento") == "88.0");
            Check("no-default property seeded empty",
                derived.TryGet("pset.seguranca.defensa.corpo", "pos.km", out string kmVal) && kmVal == "");

            var noop = new CapPsetData();
            noop.ApplyDefaults(null);
            Check("null definition tolerated", noop.IsEmpty);

            /* ----- renomeação → identidades estáveis var:/prop: ----- */
            var style = BuildDefinition();
            // CanonicalPsetVar accepts either the var or the display Name of a set and returns the
            // var; unknown text passes through unchanged.
            Check("var passes through",
                CapPsetRoles.CanonicalPsetVar(style, "pset.seguranca.defensa.corpo") == "pset.seguranca.defensa.corpo");
            Check("display name → var",
                CapPsetRoles.CanonicalPsetVar(style, "DNIT_DEFENSA_CORPO") == "pset.seguranca.defensa.corpo");
            Check("unknown literal unchanged",
                CapPsetRoles.CanonicalPsetVar(style, "SomeLegacyPset") == "SomeLegacyPset");

            // CanonicalPropVar resolves the set by either form, then maps a property's display
            // Name, such as COMP, to its var, def.comprimento.
            Check("prop name → var",
                CapPsetRoles.CanonicalPropVar(style, "DNIT_DEFENSA_CORPO", "COMP") == "def.comprimento");
            Check("prop var passes through",
                CapPsetRoles.CanonicalPropVar(style, "pset.seguranca.defensa.corpo", "def.material") == "def.material");
            Check("prop unknown unchanged",
                CapPsetRoles.CanonicalPropVar(style, "pset.seguranca.defensa.corpo", "LEGACY") == "LEGACY");

            // Without a style, both helpers return their last argument unchanged.
            Check("null style tolerated",
                CapPsetRoles.CanonicalPsetVar(null, "x") == "x" && CapPsetRoles.CanonicalPropVar(null, "a", "b") == "b");

            allPassed = fail == 0;
            lines.Add($"CapPsetDataSelfTest: {pass} passed, {fail} failed.");
            return lines;
        }

        /// Definição mínima do catálogo DNIT_DEFENSA_CORPO.
        internal static CapStyle BuildDefinition() => new CapStyle
        {
            PropertySets = new List<PropertySet>
            {
                new PropertySet
                {
                    // Var is the identity stored in the bag and Name is the display form the
                    // renaming checks map back to it. The three properties cover a text default, a
                    // numeric default and no default.
                    Var = "pset.seguranca.defensa.corpo",
                    Name = "DNIT_DEFENSA_CORPO",
                    Properties = new List<PropertySetItem>
                    {
                        new PropertySetItem { Var = "def.material", Name = "MATERIAL", Type = "text", Default = "AÇO" },
                        new PropertySetItem { Var = "def.comprimento", Name = "COMP", Type = "real", Default = "0.0" },
                        new PropertySetItem { Var = "pos.km", Name = "KM", Type = "km" }, // sem default
                    },
                },
            },
        };
    }
}
