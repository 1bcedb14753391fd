using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Geometry.Alignment
{
    /// <summary>
    /// Atributos de um eixo por estação: séries lineares (valor vale da estação até a próxima) e séries pontuais
    /// (marcos numa estação), sobre <see cref="StationSeries"/>. Pode ter um pai (as propriedades da Curve) como fallback.
    /// </summary>
    public partial class EixoProperties
    {
        /// <summary>Chave da classe da rodovia.</summary>
        public const string Classe = "rodovia.classe";

        /// <summary>Classes de rodovia (DNIT).</summary>
        public static readonly string[] ClasseRodoviaValues =
        {
            "Classe 0", "Classe I-A", "Classe I-B", "Classe II", "Classe III", "Classe IV-A", "Classe IV-B",
        };

        /// <summary>Tipos de via.</summary>
        public static readonly string[] TipoViaValues =
        {
            "Rural-Rodovia", "Rural-Estrada", "Urbana-Arterial", "Urbana-Coletora", "Urbana-Local",
        };

        internal const string K_LINEAR = "linear";
        internal const string K_POINT = "point";
        internal const string K_S = "s";
        internal const string K_V = "v";

        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Séries lineares, por item.</summary>
        public Dictionary<string, StationSeries> Series { get; } = new Dictionary<string, StationSeries>();

        /// <summary>Séries pontuais, por item.</summary>
        public Dictionary<string, StationSeries> Points { get; } = new Dictionary<string, StationSeries>();

        /// <summary>Fallback consultado quando um item não está aqui.</summary>
        public EixoProperties Parent { get; set; }

        /// <summary>Total de marcos pontuais.</summary>
        public int PointCount
        {
            get
            {
                int n = 0;
                foreach (StationSeries s in Points.Values) n += s.Count;
                return n;
            }
        }

        // ---------- build ----------

        /// <summary>Séries a partir das propriedades CSV ("estação,valor") do elemento; com <paramref name="includeParent"/> as da Curve-mãe viram o pai.</summary>
        public static EixoProperties FromCurveElement(CurveElement ce, bool includeParent = true)
        {
            var ep = FromProperties(ce?.Properties);
            if (includeParent && ce?.Parent != null)
                ep.Parent = FromProperties(ce.Parent.Properties);
            return ep;
        }

        /// <summary>Cada valor que é texto CSV de estações vira uma série linear; os demais são ignorados.</summary>
        public static EixoProperties FromProperties(IDictionary<string, object> props)
        {
            var ep = new EixoProperties();
            if (props == null) return ep;
            foreach (KeyValuePair<string, object> kv in props)
            {
                StationSeries s = StationSeries.FromCsv(kv.Value);
                if (s != null) ep.Series[kv.Key] = s;
            }
            return ep;
        }

        /// <summary>Grava cada série linear como texto CSV na propriedade do mesmo nome.</summary>
        public void WriteBackToCurveElement(CurveElement ce)
        {
            if (ce == null) return;
            if (ce.Properties == null) ce.Properties = new Dictionary<string, object>();
            foreach (KeyValuePair<string, StationSeries> kv in Series)
                ce.Properties[kv.Key] = kv.Value.ToCsv("\n");
        }

        // ---------- set / get ----------

        public EixoProperties Set(string item, double station, string value)
        {
            GetOrAdd(Series, item).AddBreakpoint(station, value);
            return this;
        }

        public EixoProperties Set(string item, double station, double value)
            => Set(item, station, value.ToString(Inv));

        /// <summary>Marco pontual <paramref name="value"/> na estação.</summary>
        public EixoProperties SetPoint(string item, double station, string value)
        {
            GetOrAdd(Points, item).AddBreakpoint(station, value);
            return this;
        }

        public StationSeries GetSeries(string item)
            => item != null && Series.TryGetValue(item, out StationSeries s) ? s : null;

        public StationSeries GetPointSeries(string item)
            => item != null && Points.TryGetValue(item, out StationSeries s) ? s : null;

        /// <summary>Valor do item na estação: a série daqui, senão a do pai; "" quando ninguém a tem.</summary>
        public string Get(double station, string item, out bool found)
        {
            StationSeries s = GetSeries(item);
            if (s != null) return s.ValueAt(station, out found);
            if (Parent != null) return Parent.Get(station, item, out found);
            found = false;
            return "";
        }

        public string Get(double station, string item) => Get(station, item, out _);

        public double GetDouble(double station, string item)
        {
            string v = Get(station, item, out bool found);
            return found && double.TryParse(v, NumberStyles.Float, Inv, out double d) ? d : 0.0;
        }

        private static StationSeries GetOrAdd(Dictionary<string, StationSeries> dict, string item)
        {
            if (!dict.TryGetValue(item, out StationSeries s))
            {
                s = new StationSeries();
                dict[item] = s;
            }
            return s;
        }

        // ---------- JSON ----------

        /// <summary>
        /// Plano { item: [ {"s":..,"v":..} ] } quando só há séries lineares; seccionado
        /// { "linear": {..}, "point": {..} } quando há marcos pontuais.
        /// </summary>
        public string ToJson(bool pretty = true)
        {
            JObject root = Points.Count == 0
                ? WriteSection(Series)
                : new JObject { [K_LINEAR] = WriteSection(Series), [K_POINT] = WriteSection(Points) };
            return root.ToString(pretty ? Formatting.Indented : Formatting.None);
        }

        /// <summary>Lê os dois layouts (e valores em texto CSV); texto nulo ou inválido dá um objeto vazio.</summary>
        public static EixoProperties FromJson(string json)
        {
            var ep = new EixoProperties();
            if (string.IsNullOrWhiteSpace(json)) return ep;
            JObject root;
            try { root = JObject.Parse(json); } catch (JsonException) { return ep; }

            bool sectioned = root[K_LINEAR] is JObject || root[K_POINT] is JObject;
            if (sectioned)
            {
                ReadSection(root[K_LINEAR] as JObject, ep.Series);
                ReadSection(root[K_POINT] as JObject, ep.Points);
            }
            else ReadSection(root, ep.Series);
            return ep;
        }

        private static JObject WriteSection(Dictionary<string, StationSeries> dict)
        {
            var o = new JObject();
            foreach (KeyValuePair<string, StationSeries> kv in dict)
            {
                var arr = new JArray();
                foreach (StationSeries.Breakpoint bp in kv.Value.Breakpoints)
                    arr.Add(new JObject { [K_S] = bp.Station, [K_V] = bp.Value });
                o[kv.Key] = arr;
            }
            return o;
        }

        private static void ReadSection(JObject section, Dictionary<string, StationSeries> dict)
        {
            if (section == null) return;
            foreach (JProperty prop in section.Properties())
            {
                StationSeries s = null;
                if (prop.Value is JArray arr)
                {
                    s = new StationSeries();
                    foreach (JToken t in arr)
                    {
                        if (!(t is JObject bp) || bp[K_S] == null) continue;
                        s.AddBreakpoint(bp[K_S].Value<double>(), (string)bp[K_V] ?? "");
                    }
                }
                else if (prop.Value.Type == JTokenType.String)
                    s = StationSeries.FromCsv((string)prop.Value);
                if (s != null && s.Count > 0) dict[prop.Name] = s;
            }
        }
    }
}
