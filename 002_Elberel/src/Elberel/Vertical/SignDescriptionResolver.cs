/*
 * Extracts a sign's description text either from a .txt file's content or from a PLC XML document,
 * and the two methods share no state.
 */
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace ElbeRel.Vertical
{
    /// <summary>Reads a sign's description from its .txt (plain text or JSON) or from a PLC XML (Placa by Identificacao).</summary>
    public static class SignDescriptionResolver
    {
        public static string FromTxtContent(string content)
        {
            string t = (content ?? "").Trim();
            // Content not starting with "{" is plain text, and JSON that fails to parse or lacks
            // the "capsign.text.content" key also falls back to the trimmed text.
            if (!t.StartsWith("{")) return t;
            try
            {
                JToken v = JObject.Parse(t)["capsign.text.content"];
                return v != null ? v.ToString() : t;
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return t;
            }
        }

        public static string FromPlcXml(string xml, string id)
        {
            XDocument doc;
            // Unparseable XML, or XML with no Placa element, gives null.
            try { doc = XDocument.Parse(xml ?? ""); }
            catch (System.Xml.XmlException) { return null; }
            var placas = doc.Descendants("Placa").ToList();
            if (placas.Count == 0) return null;
            // Falls back to the first Placa when none has the wanted Identificacao, and its
            // description is its Char values joined, or its trimmed Identificacao when they are
            // empty.
            XElement placa = placas.FirstOrDefault(p => (string)p.Element("Identificacao") == id) ?? placas[0];
            string chars = string.Concat(placa.Elements("Char").Select(c => c.Value));
            return chars != "" ? chars : ((string)placa.Element("Identificacao") ?? "").Trim();
        }
    }
}
