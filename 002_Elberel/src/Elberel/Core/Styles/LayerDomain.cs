/*
 * Plain data classes for layer styling and column metadata. LayerDomain maps the JSON properties
 * "name", "color" and "pattern". AcColor holds either a color index or an RGB true color.
 * ColumnDefinition describes a column's name, type, label and format.
 */
using Newtonsoft.Json;

namespace ElbeRel.Core.Styles
{
    public class LayerDomain
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("color")]
        public string Color { get; set; }

        [JsonProperty("pattern")]
        public string Pattern { get; set; }
    }

    // AutoCAD Color Index (ACI) color model
    public class AcColor
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public bool IsTrueColor { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        /// <summary>
        /// A true color gives "R,G,B", for example R=255, G=0, B=0 gives "255,0,0". Otherwise the
        /// index alone is returned, for example 7 gives "7".
        /// </summary>
        public string ToColorString() => IsTrueColor ? $"{R},{G},{B}" : Index.ToString();
    }

    public class ColumnDefinition
    {
        public string Name { get; set; }
        public string DataType { get; set; }
        public string Label { get; set; }
        public string Format { get; set; }
    }
}
