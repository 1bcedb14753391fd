using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Geometry
{
    internal static class JsonHelpers
    {
        /// <summary>Read a "Properties" object into a string-keyed dictionary.
        /// Primitive JSON values are unwrapped to their CLR values; other tokens are stored as-is.</summary>
        public static Dictionary<string, object> ReadProperties(JObject props)
        {
            var dict = new Dictionary<string, object>();
            if (props == null) return dict;
            foreach (var pair in props.Properties())
                dict[pair.Name] = pair.Value is JValue jv ? jv.Value : (object)pair.Value;
            return dict;
        }

        /// <summary>Write a property dictionary back out as a "Properties" object.
        /// Values that are already JTokens are inserted as-is; everything else goes through FromObject.</summary>
        public static JObject WriteProperties(Dictionary<string, object> props)
        {
            var o = new JObject();
            if (props == null) return o;
            foreach (var p in props)
            {
                if (p.Value is JToken already) { o[p.Key] = already; continue; }
                o[p.Key] = p.Value == null ? JValue.CreateNull() : JToken.FromObject(p.Value);
            }
            return o;
        }
    }
}
