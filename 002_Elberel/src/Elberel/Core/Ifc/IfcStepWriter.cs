/*
 * Builds a complete IFC STEP text in memory: a fixed header, then a DATA section whose entities
 * are numbered in creation order by a local helper that appends each definition and returns its
 * id. Units, a world origin, a representation context, the project and the site come first and are
 * tied together by an aggregation relation. Each element then gets its own point, a placement
 * relative to the site, a product entity and its property sets. A final relation places all
 * products in the site. Strings are escaped for STEP, numbers use invariant formatting, and GUIDs
 * are compressed to the 22-character IFC form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
namespace ElbeRel.Core.Ifc
{
    /// <summary>
    /// Plain data for one exported product: X, Y and Z become its placement point relative to the
    /// site, and a blank IfcClass is written as IFCSIGN.
    /// </summary>
    public sealed class IfcExportElement
    {
        public string IfcClass = "IFCSIGN";
        public string Name, Description, Tag;
        public double X, Y, Z;
        public List<IfcPset> PropertySets = new List<IfcPset>();
    }
    public static class IfcStepWriter
    {
        /// <summary>
        /// The alphabet has 64 characters, so each digit of a compressed GUID carries six bits.
        /// </summary>
        private const string GuidAlphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";
        /// <summary>
        /// guidSource and timestamp can be injected to make the output reproducible. By default
        /// every entity gets Guid.NewGuid and the local clock time.
        /// </summary>
        public static string Write(string projectName, string siteName, IEnumerable<IfcExportElement> elements, string fileName = "elberel.ifc", string timestamp = null, Func<Guid> guidSource = null)
        {
            Func<Guid> newGuid = guidSource ?? (() => Guid.NewGuid());
            if (timestamp == null)
                timestamp = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
            List<string> lines = new List<string>();
            int next = 0;
            Func<string, int> E = null;
            Func<string> GuidRef = () => Str(ToIfcGuid(newGuid()));
            // Each call appends "#n=def;" with n pre-incremented from 1 and returns n. An id
            // exists only after its entity is written, so referenced entities must always be
            // emitted before the entities that point to them.
            E = def =>
            {
                lines.Add("#" + (++next) + "=" + def + ";");
                return next;
            };
            // Only length in metres and area in square metres are declared, matching the
            // IFCLENGTHMEASURE and IFCAREAMEASURE values the property mapper produces.
            int unitLength = E("IFCSIUNIT(*,.LENGTHUNIT.,$,.METRE.)");
            int unitArea = E("IFCSIUNIT(*,.AREAUNIT.,$,.SQUARE_METRE.)");
            int units = E("IFCUNITASSIGNMENT((#" + unitLength + ",#" + unitArea + "))");
            int origin = E("IFCCARTESIANPOINT((0.,0.,0.))");
            int originPlacement = E("IFCAXIS2PLACEMENT3D(#" + origin + ",$,$)");
            int context = E("IFCGEOMETRICREPRESENTATIONCONTEXT($,'Model',3,1.E-5,#" + originPlacement + ",$)");
            int project = E("IFCPROJECT(" + GuidRef() + ",$," + Str(projectName) + ",$,$,$,$,(#" + context + "),#" + units + ")");
            // The site placement has no parent and sits at the origin; every element's local
            // placement is relative to it.
            int sitePlacement = E("IFCLOCALPLACEMENT($,#" + originPlacement + ")");
            int site = E("IFCSITE(" + GuidRef() + ",$," + Str(siteName) + ",$,$,#" + sitePlacement + ",$,$,.ELEMENT.,$,$,$,$,$)");
            E("IFCRELAGGREGATES(" + GuidRef() + ",$,$,$,#" + project + ",(#" + site + "))");
            List<int> members = new List<int>();
            // A null element sequence exports only the project and site skeleton; null elements
            // inside it are skipped.
            foreach (IfcExportElement element in elements ?? Enumerable.Empty<IfcExportElement>())
            {
                if (element == null)
                    continue;
                int point = E("IFCCARTESIANPOINT((" + Num(element.X) + "," + Num(element.Y) + "," + Num(element.Z) + "))");
                int placement = E("IFCAXIS2PLACEMENT3D(#" + point + ",$,$)");
                int local = E("IFCLOCALPLACEMENT(#" + sitePlacement + ",#" + placement + ")");
                string entity = string.IsNullOrWhiteSpace(element.IfcClass) ? "IFCSIGN" : element.IfcClass.ToUpperInvariant();
                // The class name is upper-cased, and every class receives the same nine-slot
                // attribute list. A blank Description or Tag becomes $ through OptStr.
                int product = E(entity + "(" + GuidRef() + ",$," + Str(element.Name) + "," + OptStr(element.Description) + ",$," + "#" + local + ",$," + OptStr(element.Tag) + ",$)");
                members.Add(product);
                foreach (IfcPset pset in element.PropertySets ?? Enumerable.Empty<IfcPset>())
                {
                    // A set that is null or has no properties produces neither a property set nor
                    // a relation.
                    if (pset == null || pset.Properties == null || pset.Properties.Count == 0)
                        continue;
                    List<int> propertyRefs = new List<int>();
                    foreach (IfcProperty p in pset.Properties)
                        propertyRefs.Add(E("IFCPROPERTYSINGLEVALUE(" + Str(p.Name) + ",$," + Value(p) + ",$)"));
                    // Properties are written before their set, and the set before the relation
                    // linking it to the product, because each line can only reference ids that are
                    // already assigned.
                    int propertySet = E("IFCPROPERTYSET(" + GuidRef() + ",$," + Str(pset.Name) + ",$," + "(" + string.Join(",", propertyRefs.Select(i => "#" + i)) + "))");
                    E("IFCRELDEFINESBYPROPERTIES(" + GuidRef() + ",$,$,$,(#" + product + "),#" + propertySet + ")");
                }
            }
            // The containment relation is written only when at least one product exists, so an
            // empty export never carries an empty member list.
            if (members.Count > 0)
                E("IFCRELCONTAINEDINSPATIALSTRUCTURE(" + GuidRef() + ",$,$,$," + "(" + string.Join(",", members.Select(i => "#" + i)) + "),#" + site + ")");
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("ISO-10303-21;");
            sb.AppendLine("HEADER;");
            sb.AppendLine("FILE_DESCRIPTION((''),'2;1');");
            // FILE_NAME takes the given file name and timestamp; the author, organization and
            // system fields are fixed.
            sb.AppendLine("FILE_NAME(" + Str(fileName) + "," + Str(timestamp) + ",('ElbeRel'),('ElbeRel')," + "'ElbeRel','ElbeRel','');");
            sb.AppendLine("FILE_SCHEMA(('IFC4X3_ADD2'));");
            sb.AppendLine("ENDSEC;");
            sb.AppendLine("DATA;");
            foreach (string line in lines)
                sb.AppendLine(line);
            sb.AppendLine("ENDSEC;");
            sb.AppendLine("END-ISO-10303-21;");
            return sb.ToString();
        }
        private static string Value(IfcProperty p)
        {
            // A numeric value takes precedence over Text, and an untyped number is written as
            // IFCREAL. IFCINTEGER rounds to a whole number with no decimal point, e.g. 3.0 becomes
            // IFCINTEGER(3).
            if (p.Number.HasValue)
            {
                string ifcType = (p.IfcType ?? "IFCREAL").ToUpperInvariant();
                if (ifcType == "IFCINTEGER")
                    return "IFCINTEGER(" + ((long)Math.Round(p.Number.Value)).ToString(CultureInfo.InvariantCulture) + ")";
                return ifcType + "(" + Num(p.Number.Value) + ")";
            }
            // A text value with no type is written as IFCLABEL.
            return (p.IfcType ?? "IFCLABEL").ToUpperInvariant() + "(" + Str(p.Text) + ")";
        }
        private static string Num(double v)
        {
            // The format always keeps at least one decimal so STEP reads the value as a real: 5
            // becomes "5.0" and 0.25 stays "0.25", with up to 16 decimals and a dot separator.
            return v.ToString("0.0###############", CultureInfo.InvariantCulture);
        }
        private static string OptStr(string s)
        {
            return string.IsNullOrEmpty(s) ? "$" : Str(s);
        }
        private static string Str(string s)
        {
            // Apostrophes and backslashes are doubled and printable ASCII is kept. Every other
            // UTF-16 unit gets its own \X2\hhhh\X0\ group, e.g. "é" becomes '\X2\00E9\X0\', and a
            // surrogate pair gives two separate groups.
            StringBuilder sb = new StringBuilder("'");
            string t = s ?? "";
            for (int i = 0; i < t.Length; i++)
            {
                char c = t[i];
                if (c == '\'')
                    sb.Append("''");
                else if (c == '\\')
                    sb.Append("\\\\");
                else if (c >= ' ' && c <= '~')
                    sb.Append(c);
                else
                    sb.Append("\\X2\\").Append(((int)c).ToString("X4")).Append("\\X0\\");
            }
            return sb.Append('\'').ToString();
        }
        public static string ToIfcGuid(Guid guid)
        {
            // Guid.ToByteArray stores the first three fields little-endian, so reading them back
            // with BitConverter on a little-endian machine recovers their numeric values before
            // the bits are split.
            byte[] b = guid.ToByteArray();
            uint c0 = BitConverter.ToUInt32(b, 0);
            ushort c1 = BitConverter.ToUInt16(b, 4);
            ushort c2 = BitConverter.ToUInt16(b, 6);
            // The 128 bits are split into one 8-bit chunk and five 24-bit chunks. The first chunk
            // is written as 2 digits and each 24-bit chunk as 4, giving 2 + 5×4 = 22 characters.
            uint[] chunks = new uint[6];
            chunks[0] = c0 >> 24;
            chunks[1] = c0 & 0xFFFFFF;
            chunks[2] = ((uint)c1 << 8) + (uint)(c2 >> 8);
            chunks[3] = (((uint)c2 & 0xFF) << 16) + ((uint)b[8] << 8) + b[9];
            chunks[4] = ((uint)b[10] << 16) + ((uint)b[11] << 8) + b[12];
            chunks[5] = ((uint)b[13] << 16) + ((uint)b[14] << 8) + b[15];
            StringBuilder sb = new StringBuilder(22);
            int len = 2;
            foreach (uint ch in chunks)
            {
                uint v = ch;
                char[] d = new char[len];
                // Digits are filled from right to left with leading zeros, e.g. a chunk value of
                // 65 in four digits becomes "0011".
                for (int i = len - 1; i >= 0; i--)
                {
                    d[i] = GuidAlphabet[(int)(v % 64)];
                    v /= 64;
                }
                sb.Append(d);
                len = 4;
            }
            return sb.ToString();
        }
    }
}
