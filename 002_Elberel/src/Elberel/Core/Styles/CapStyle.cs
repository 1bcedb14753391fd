/*
 * Describes the JSON shape of a style document as plain classes that Json.NET fills, with each
 * data class marked for camelCase property names. CapStyle is the root and reaches the other
 * classes through its lists and dictionaries. CapStyleConverter lets string-typed values accept
 * any JSON scalar. That matters because many settings that act like flags or numbers, such as the
 * sheet options, are declared as strings. PropertySetItem.ValidateName checks user-entered names,
 * and FaixaLayerInfo is a separate holder whose text parts default to "".
 */
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ElbeRel.Core.Styles
{
    // The .capstyle document: general settings, sheets, sign attributes, property sets, reports and layers.
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class CapStyle
    {
        public string Name { get; set; }
        public string Comments { get; set; }
        public string DecimalSeparator { get; set; }
        public string KmFormat { get; set; }
        public string LayerPrefix { get; set; }
        public List<string> CtbFiles { get; set; }

        public string FormatoModelspaceUnits { get; set; }
        public string FormatoPaperspaceUnits { get; set; }
        public string FormatoVpGapBetween { get; set; }
        public string FormatoScaleDefault { get; set; }
        /// <summary>
        /// Each FormatoEntry carries its own TitleBlockAttributes dictionary, separate from the
        /// top-level one below.
        /// </summary>
        public Dictionary<string, FormatoEntry> Formato { get; set; }
        public Dictionary<string, TitleBlockAttribute> TitleBlockAttributes { get; set; }

        /// <summary>
        /// These sheet options are text, not bool, so with CapStyleConverter a JSON true arrives as
        /// "true" and must be compared as a string.
        /// </summary>
        public string SheetSplit { get; set; }
        public string SheetGroup { get; set; }
        public string SheetNumbering { get; set; }
        public string SheetUseMcinModel { get; set; }
        public string SheetUseMcinPaper { get; set; }
        public string SheetUseWipeOuts { get; set; }
        public string SheetUseMatchlinesModel { get; set; }
        public string SheetUseMatchlinesPaper { get; set; }
        public string MultipleTitleFramesPerLayout { get; set; }
        public string OneTitleFramePerLayout { get; set; }
        public List<SheetDiscipline> SheetDisciplines { get; set; }
        public List<int> SheetUsualScales { get; set; }

        public Dictionary<string, List<string>> DataTypes { get; set; }
        public string PlacaEstilo { get; set; }
        public string PosicaoPlacaRemover { get; set; }
        public string PlacaImplantarStyle { get; set; }
        public string PlacaRemoverStyle { get; set; }
        public string PlacaManterStyle { get; set; }
        public Dictionary<string, string> PlacaAcaoStyles { get; set; }
        public double PlacaAttributeHeight { get; set; }
        /// <summary>
        /// Both lists hold PlacaAttribute. Which list an attribute sits in is not tied to its
        /// IsInvisible flag by any code here.
        /// </summary>
        public List<PlacaAttribute> PlacaAttributes { get; set; }
        public List<PlacaAttribute> PlacaAttributesInvisible { get; set; }

        public List<PropertySet> PropertySets { get; set; }
        public Dictionary<string, ReportDefinition> Reports { get; set; }
        public List<LayerDomain> LayerDomains { get; set; }
        public List<LayerEntry> Layers { get; set; }
    }

    // One layer of the style; ColorRaw holds an ACI index (int), an "r,g,b" text or null (colour from the domain).
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class LayerEntry
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string CapVar { get; set; }
        public string Var { get; set; }
        /// <summary>
        /// Maps the JSON key "color" onto ColorRaw. Being object, it receives whatever scalar the
        /// file holds: a JSON integer becomes a long and a string stays a string.
        /// </summary>
        [JsonProperty("color")]
        public object ColorRaw { get; set; }
        /// <summary>
        /// Ignored by Json.NET so only ColorRaw is read or written. With invariant culture, 7L
        /// gives "7", "255,0,0" passes through unchanged, and null stays null.
        /// </summary>
        [JsonIgnore]
        public string Color => ColorRaw == null ? null : System.Convert.ToString(ColorRaw, System.Globalization.CultureInfo.InvariantCulture);
        public string Linetype { get; set; }
        public bool Plotable { get; set; }
        public string Description { get; set; }
        public string Transparency { get; set; }
        public int LineWeight { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class PlacaAttribute
    {
        public string Tag { get; set; }
        public string Prompt { get; set; }
        public string Label { get; set; }
        public string DataType { get; set; }
        public bool IsInvisible { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class PropertySet
    {
        public string Var { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<PropertySetItem> Properties { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class PropertySetItem
    {
        /// <summary>
        /// Type itself is a plain string and is not compared with this list in this class.
        /// </summary>
        public static string[] ValidTypes = { "text", "real", "integer", "km", "area", "geographic", "geographic_pair", "filepath", "datetime" };
        /// <summary>
        /// Anchored at both ends, so the whole name must consist of these characters, not just part
        /// of it.
        /// </summary>
        private static readonly Regex NameRegex = new Regex(@"^[A-Za-z0-9_\-]+$");

        public string Var { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Default { get; set; }

        // Null when the name is acceptable, otherwise the reason.
        public static string ValidateName(string name, int maxLen)
        {
            // The checks run in this order, so the first failure decides the message. With maxLen
            // 3, "ab!d" reports length before characters; with maxLen 10, "a b" passes length and
            // fails the pattern. A whitespace-only name is caught here, before the pattern.
            if (string.IsNullOrWhiteSpace(name)) return "it is empty.";
            if (name.Length > maxLen) return $"it is longer than {maxLen} characters.";
            if (!NameRegex.IsMatch(name)) return "use only letters, digits, underscores and dashes.";
            return null;
        }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class FormatoEntry
    {
        public string BlockName { get; set; }
        public string FormatoVpLocation { get; set; }
        public string FormatoNorthLocation { get; set; }
        public string DefaultWidth { get; set; }
        public FormatoSetas Setas { get; set; }
        public Dictionary<string, TitleBlockAttribute> TitleBlockAttributes { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class FormatoSetas
    {
        public string Vai { get; set; }
        public string Vem { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class TitleBlockAttribute
    {
        public string Value { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class SheetDiscipline
    {
        public string Name { get; set; }
        public string Suffix { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class ReportDefinition
    {
        public string Key { get; set; }
        public string Template { get; set; }
        public List<string> Columns { get; set; }
        public int StartLine { get; set; }
    }

    // Reads the style's text fields from any JSON scalar, so "true", true and 1 all load as text ("true", "1").
    public class CapStyleConverter : JsonConverter
    {
        /// <summary>
        /// Only values declared as string go through this converter; other property types use the
        /// default handling.
        /// </summary>
        public override bool CanConvert(System.Type objectType) => objectType == typeof(string);
        /// <summary>
        /// With CanWrite false, Json.NET writes strings itself and never calls WriteJson.
        /// </summary>
        public override bool CanWrite => false;

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null: return null;
                // Gives lower-case "true"/"false", the JSON spelling, rather than bool.ToString's
                // "True"/"False".
                case JsonToken.Boolean: return (bool)reader.Value ? "true" : "false";
                case JsonToken.Integer:
                // Invariant culture keeps a point as separator whatever the machine's locale, so
                // 1.5 becomes "1.5" and 1 becomes "1".
                case JsonToken.Float: return System.Convert.ToString(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
                case JsonToken.String: return (string)reader.Value;
                // Arrays and objects are rejected with their JSON path, so "sheetSplit": [] fails
                // naming that property.
                default: throw new JsonSerializationException($"Expected a text value at {reader.Path}.");
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new System.NotSupportedException();
    }

    // The parts of a road-marking layer name (see FaixaLayer.Parse).
    public class FaixaLayerInfo
    {
        /// <summary>
        /// Every text part starts as "", so a part that is never set reads as empty rather than
        /// null.
        /// </summary>
        public string Original { get; set; } = "";
        public string Codigo { get; set; } = "";
        public string Acao { get; set; } = "";
        public string CorSigla { get; set; } = "";
        public string Cor { get; set; } = "";
        public string Cadencia { get; set; } = "";
        public string Tacha { get; set; } = "";
        public string CadenciaTacha { get; set; } = "";
        public string Material { get; set; } = "";
        public bool IsSinaHor { get; set; }
        public bool SoTacha { get; set; }
    }
}
