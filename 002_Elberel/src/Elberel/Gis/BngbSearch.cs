/*
 * Builds the geographic-names search address from a stored base preference and the escaped search
 * term, and turns the service's GeoJSON FeatureCollection reply into BngbResult rows. The two
 * methods share no state: the caller fetches the address from BuildSearchUrl and passes the
 * response text to ParseResults.
 */
using System.Globalization;
using ElbeRel.Core;
using Newtonsoft.Json.Linq;

namespace ElbeRel.Gis
{
    /// <summary>One place found by the IBGE BNGB geographic-names search.</summary>
    public class BngbResult
    {
        public string IdNomebngb { get; set; } = "";
        public string Nome { get; set; } = "";
        public string Categoria { get; set; } = "";
        public string Classe { get; set; } = "";
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>IBGE BNGB name search: the URL (setting Gis.BngbUrl) and the FeatureCollection reader.</summary>
    public static class BngbSearch
    {
        /// <summary>
        /// TrimEnd('/') followed by "/" leaves exactly one slash between the base and the term,
        /// whether or not the stored base ends with one. A null term becomes empty, and a term such
        /// as " Rio " is trimmed and escaped to "Rio".
        /// </summary>
        public static string BuildSearchUrl(string term) =>
            UserPreferences.Read("Gis.BngbUrl", "https://servicodados.ibge.gov.br/api/v1/bngb/padrao/").TrimEnd('/') + "/"
            + Uri.EscapeDataString((term ?? "").Trim()) + "/nomesgeograficos";

        public static List<BngbResult> ParseResults(string json)
        {
            var list = new List<BngbResult>();
            try
            {
                // When "features" is missing, the loop runs over an empty array, and entries
                // without "properties" are skipped.
                foreach (var f in JObject.Parse(json)["features"] ?? new JArray())
                {
                    var p = f["properties"];
                    if (p == null) continue;
                    var coords = f["geometry"]?["coordinates"];
                    // If the properties carry no latitude or longitude, the GeoJSON point is used
                    // instead, which is ordered [longitude, latitude], so index 1 is latitude and
                    // index 0 is longitude. A missing value becomes 0.
                    list.Add(new BngbResult
                    {
                        IdNomebngb = (string)p["idNomebngb"] ?? "",
                        Nome = (string)p["nomeGeografico"] ?? "",
                        Categoria = (string)p["categoria"] ?? "",
                        Classe = (string)p["classe"] ?? "",
                        Latitude = (double?)p["latitude"] ?? (double?)coords?[1] ?? 0,
                        Longitude = (double?)p["longitude"] ?? (double?)coords?[0] ?? 0,
                    });
                }
            }
            catch { list.Clear(); }
            // Any parse or cast failure clears the list, so the caller gets either every result or
            // none.
            return list;
        }
    }
}
