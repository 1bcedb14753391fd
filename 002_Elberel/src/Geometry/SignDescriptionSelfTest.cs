/*
 * Checks how sign descriptions are read from two sources. One is free text, which may hold a JSON
 * object; the other is XML whose Placa elements are keyed by Identificacao. The cases cover the
 * normal result and every fallback, and report through the same Check counters and top header line
 * as the other self-tests.
 */
using System;
using System.Collections.Generic;

using ElbeRel.Vertical;

namespace Geometry
{
    /// <summary>
    /// Self-test do SignDescriptionResolver, no mesmo padrão dos demais *SelfTest.
    /// </summary>
    public static class SignDescriptionSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            // TXT: texto puro e JSON DNIT.
            Check("txt plain", SignDescriptionResolver.FromTxtContent("  PARE — Stop sign  ") == "PARE — Stop sign",
                SignDescriptionResolver.FromTxtContent("  PARE — Stop sign  "));
            // Only the capsign.text.content value is taken and other keys such as 'other' are
            // ignored. A JSON object lacking that key is returned as it was given.
            string json = "{\"capsign.text.content\":\"Velocidade máxima 60\",\"other\":1}";
            Check("txt json capsign.text.content",
                SignDescriptionResolver.FromTxtContent(json) == "Velocidade máxima 60",
                SignDescriptionResolver.FromTxtContent(json));
            Check("txt json missing key → raw", SignDescriptionResolver.FromTxtContent("{\"x\":1}") == "{\"x\":1}");

            // PLC: match por Identificacao e construção Char.
            string plc = "<PlacaPro><Placa><Identificacao>R-19</Identificacao>" +
                         "<Char>6</Char><Char>0</Char></Placa>" +
                         "<Placa><Identificacao>A-10a</Identificacao><Char>X</Char></Placa></PlacaPro>";
            // The Char elements of the matching Placa are joined in order, so '6' then '0' yield
            // '60'. An unknown id falls back to the first Placa.
            Check("plc match by id", SignDescriptionResolver.FromPlcXml(plc, "R-19") == "60",
                SignDescriptionResolver.FromPlcXml(plc, "R-19"));
            Check("plc other id", SignDescriptionResolver.FromPlcXml(plc, "A-10a") == "X");
            Check("plc no-match → first", SignDescriptionResolver.FromPlcXml(plc, "ZZZ") == "60");

            string idOnly = "<PlacaPro><Placa><Identificacao>O-11</Identificacao></Placa></PlacaPro>";
            // Without Char elements, the Identificacao text itself becomes the description. No
            // Placa at all, or unparsable input, yields null.
            Check("plc no-char → id fallback", SignDescriptionResolver.FromPlcXml(idOnly, "O-11") == "O-11");
            Check("plc empty → null", SignDescriptionResolver.FromPlcXml("<root/>", "x") == null);
            Check("plc junk → null", SignDescriptionResolver.FromPlcXml("not xml", "x") == null);

            allPassed = fail == 0;
            lines.Insert(0, $"SignDescriptionSelfTest: {pass} passed, {fail} failed");
            return lines;

            void Check(string name, bool ok, string detail = "")
            {
                if (ok) pass++; else fail++;
                lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}" + (detail == "" ? "" : "  " + detail));
            }
        }
    }
}
