/*
 * Turns an element's stored property sets into IFC-ready sets. Map walks every attached set and
 * property in case-insensitive alphabetical order, so output order never depends on dictionary
 * order. For each set it looks up the style definition to get display names and declared types,
 * and MapProperty picks the IFC value type from the declared type. A value that does not parse as
 * its declared numeric type becomes a text label, so no property is dropped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ElbeRel.Core.Psets;
using ElbeRel.Core.Styles;
namespace ElbeRel.Core.Ifc
{
    public static class IfcPsetMapper
    {
        public static List<IfcPset> Map(CapPsetData data, CapStyle style)
        {
            List<IfcPset> result = new List<IfcPset>();
            // A null container gives an empty list instead of an exception.
            if (data == null)
                return result;
            foreach (string psetVar in data.Sets.OrderBy(s => s, StringComparer.OrdinalIgnoreCase))
            {
                PropertySet def = CapPsetRoles.FindPset(style, psetVar);
                // The set takes the definition's Name when one is found and is non-blank;
                // otherwise the stored key is used, e.g. an unknown set "MySet" exports as
                // "MySet".
                IfcPset pset = new IfcPset { Name = (def != null && !string.IsNullOrWhiteSpace(def.Name)) ? def.Name : psetVar };
                foreach (KeyValuePair<string, string> kv in data.PropertiesOf(psetVar).OrderBy(p => p.Key, StringComparer.OrdinalIgnoreCase))
                {
                    // A property matches its definition by either Var or Name, ignoring case. When
                    // no set definition is found, propDef is null, the type is null, and the value
                    // exports as IFCLABEL.
                    PropertySetItem propDef = def?.Properties?.FirstOrDefault(pr => pr != null && (string.Equals(pr.Var, kv.Key, StringComparison.OrdinalIgnoreCase) || string.Equals(pr.Name, kv.Key, StringComparison.OrdinalIgnoreCase)));
                    string name = (propDef != null && !string.IsNullOrWhiteSpace(propDef.Name)) ? propDef.Name : kv.Key;
                    pset.Properties.Add(MapProperty(name, propDef?.Type, kv.Value ?? ""));
                }
                result.Add(pset);
            }
            return result;
        }

        public static IfcProperty MapProperty(string name, string capstyleType, string value)
        {
            // The type keyword is trimmed and lower-cased, so " Real " selects the real branch; a
            // null or unknown type falls through to a label.
            string ct = (capstyleType ?? "").Trim().ToLowerInvariant();
            switch (ct)
            {
                case "text":
                case "geographic":
                    return new IfcProperty { Name = name, IfcType = "IFCTEXT", Text = value };
                case "real":
                    {
                        if (TryNumber(value, out double d))
                            return new IfcProperty { Name = name, IfcType = "IFCREAL", Number = d };
                        return AsLabel(name, value);
                    }
                case "integer":
                    {
                        // Only whole numbers within 1e-9 pass: "3" or "3.0" give IFCINTEGER 3,
                        // while "3.5" becomes a label.
                        if (TryNumber(value, out double d) && Math.Abs(d - Math.Round(d)) < 1e-9)
                            return new IfcProperty { Name = name, IfcType = "IFCINTEGER", Number = Math.Round(d) };
                        return AsLabel(name, value);
                    }
                case "km":
                    {
                        // Kilometres are converted to metres to match the metre length unit the
                        // writer declares, e.g. "1,5" parses as 1.5 and exports as 1500.
                        if (TryNumber(value, out double km))
                            return new IfcProperty { Name = name, IfcType = "IFCLENGTHMEASURE", Number = km * 1000.0 };
                        return AsLabel(name, value);
                    }
                case "area":
                    {
                        if (TryNumber(value, out double a))
                            return new IfcProperty { Name = name, IfcType = "IFCAREAMEASURE", Number = a };
                        return AsLabel(name, value);
                    }
                default:
                    return AsLabel(name, value);
            }
        }

        private static IfcProperty AsLabel(string name, string value)
        {
            return new IfcProperty { Name = name, IfcType = "IFCLABEL", Text = value };
        }
        private static bool TryNumber(string value, out double result)
        {
            result = 0.0;
            string s = (value ?? "").Trim();
            if (s.Length == 0)
                return false;
            // A single comma with no dot is read as a decimal separator ("2,75" becomes 2.75).
            // Several commas, or a comma next to a dot, are left unchanged for the invariant
            // parser, which accepts or rejects the string as it is.
            if (s.IndexOf('.') < 0 && s.IndexOf(',') >= 0 && s.IndexOf(',') == s.LastIndexOf(','))
                s = s.Replace(',', '.');
            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }
    }
}
