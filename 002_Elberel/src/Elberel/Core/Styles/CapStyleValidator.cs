/*
 * Checks a CapStyle for configuration errors and returns them as readable messages, where an empty
 * list means every check passed. Validate runs a fixed sequence of private section checks (name,
 * general settings, sheet, placa, formato, layers, property sets), each appending to one shared
 * error list, so all problems are collected in a single pass instead of stopping at the first.
 * Many optional settings are checked only when non-empty, while required ones treat null or
 * whitespace as missing. The regexes and lookup sets are static, so they are built once and shared
 * by all instances.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;

namespace ElbeRel.Core.Styles
{
    public class CapStyleValidator
    {
        /// <summary>
        /// Accepts digits, a plus sign, then digits, with nothing before or after: '0+000' and
        /// '12+5' match, while '0+' and '+000' do not.
        /// </summary>
        private static readonly Regex KmFormatRegex = new Regex(@"^\d+\+\d+$");
        /// <summary>
        /// Accepts two digit runs separated by a colon, e.g. '1:1000'; '1:' or '1 : 1000' fail
        /// because the anchors allow no other characters.
        /// </summary>
        private static readonly Regex ScaleRegex = new Regex(@"^\d+:\d+$");
        private static readonly Regex ColorIndexRegex = new Regex(@"^\d+$");
        /// <summary>
        /// ASCII letters and digits only, at least one character; used for discipline suffixes.
        /// </summary>
        private static readonly Regex AlphaNumericRegex = new Regex(@"^[A-Za-z0-9]+$");
        private static readonly Regex UppercaseTagRegex = new Regex(@"^[A-Z0-9_]+$");
        private static readonly int[] ValidLineWeights = { -1, 0, 5, 9, 13, 15, 18, 20, 25, 30, 35, 40, 50, 53, 60, 70, 80, 90, 100, 106, 120, 140, 158, 200, 211 };
        /// <summary>
        /// Built from PropertySetItem.ValidTypes but compared case-insensitively, so 'REAL' and
        /// 'real' pass the type check alike.
        /// </summary>
        private static readonly HashSet<string> ValidPropertyTypes = new HashSet<string>(PropertySetItem.ValidTypes, System.StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<string> ValidAttributeDataTypes = new HashSet<string>
            { "Area", "GeographicCoordinate", "Km", "FilePath", "Text", "Integer", "Real" };

        /// <summary>
        /// A null style returns one error at once; otherwise every section check runs, and the
        /// messages come out in the order the sections are called.
        /// </summary>
        public List<string> Validate(CapStyle style)
        {
            var errors = new List<string>();

            if (style == null)
            {
                errors.Add("Style must not be null.");
                return errors;
            }

            ValidateInfo(style, errors);
            ValidateGeral(style, errors);
            ValidateSheet(style, errors);
            ValidatePlaca(style, errors);
            ValidateFormato(style, errors);
            ValidateLayers(style, errors);
            ValidatePropertySets(style, errors);


            return errors;
        }

        private void ValidateInfo(CapStyle style, List<string> errors)
        {
            if (string.IsNullOrWhiteSpace(style.Name))
                errors.Add("[Name] Style name is required.");
        }

        private void ValidateGeral(CapStyle style, List<string> errors)
        {
            if (string.IsNullOrWhiteSpace(style.LayerPrefix))
                errors.Add("[LayerPrefix] Layer prefix is required.");

            // A null KmFormat is matched as an empty string, which the regex rejects, so the
            // format is effectively required.
            if (!KmFormatRegex.IsMatch(style.KmFormat ?? ""))
                errors.Add("[KmFormat] Must match pattern 0+000 (e.g. 0+000).");

            // Exact, case-sensitive comparison: null, 'comma' or ' Period' all produce the error.
            if (style.DecimalSeparator != "Comma" && style.DecimalSeparator != "Period")
                errors.Add("[DecimalSeparator] Must be 'Comma' or 'Period'.");

            // Optional: skipped when null or empty, otherwise it must fully match the ratio
            // pattern, so '1:500' passes and '1/500' does not.
            if (!string.IsNullOrEmpty(style.FormatoScaleDefault) && !ScaleRegex.IsMatch(style.FormatoScaleDefault))
                errors.Add("[FormatoScaleDefault] Must match pattern 1:1000.");

            if (!string.IsNullOrEmpty(style.FormatoVpGapBetween))
            {
                // Non-numeric text and negative values fail; '0' is accepted as a gap.
                if (!double.TryParse(style.FormatoVpGapBetween, out var gap) || gap < 0)
                    errors.Add("[FormatoVpGapBetween] Must be a non-negative number.");
            }

            // Unit names are matched case-sensitively, so 'Meters' is rejected while an empty
            // value is skipped.
            if (!string.IsNullOrEmpty(style.FormatoModelspaceUnits) &&
                style.FormatoModelspaceUnits != "meters" && style.FormatoModelspaceUnits != "millimeters" && style.FormatoModelspaceUnits != "feet")
                errors.Add("[FormatoModelspaceUnits] Must be 'meters', 'millimeters' or 'feet'.");

            if (!string.IsNullOrEmpty(style.FormatoPaperspaceUnits) &&
                style.FormatoPaperspaceUnits != "meters" && style.FormatoPaperspaceUnits != "millimeters" && style.FormatoPaperspaceUnits != "feet")
                errors.Add("[FormatoPaperspaceUnits] Must be 'meters', 'millimeters' or 'feet'.");
        }

        private void ValidateSheet(CapStyle style, List<string> errors)
        {
            // Allowed values are tested with the array's default string equality, which is ordinal
            // and case-sensitive, so 'Bottom' fails.
            var splitValues = new[] { "none", "bottom", "double", "upper" };
            var groupValues = new[] { "none", "custom", "byAlignment" };
            var numberingValues = new[] { "global", "withinGroup" };

            if (!string.IsNullOrEmpty(style.SheetSplit) && !splitValues.Contains(style.SheetSplit))
                errors.Add("[SheetSplit] Must be one of: " + string.Join(", ", splitValues) + ".");

            if (!string.IsNullOrEmpty(style.SheetGroup) && !groupValues.Contains(style.SheetGroup))
                errors.Add("[SheetGroup] Must be one of: " + string.Join(", ", groupValues) + ".");

            if (!string.IsNullOrEmpty(style.SheetNumbering) && !numberingValues.Contains(style.SheetNumbering))
                errors.Add("[SheetNumbering] Must be one of: " + string.Join(", ", numberingValues) + ".");

            // A null list is skipped; a single zero or negative entry is enough to add one error
            // for the whole list.
            if (style.SheetUsualScales != null && style.SheetUsualScales.Any(s => s <= 0))
                errors.Add("[SheetUsualScales] All values must be positive integers.");

            if (style.SheetDisciplines != null)
            {
                for (int i = 0; i < style.SheetDisciplines.Count; i++)
                {
                    var disc = style.SheetDisciplines[i];

                    if (string.IsNullOrWhiteSpace(disc.Name))
                        errors.Add($"[SheetDisciplines[{i}].Name] Discipline name is required.");

                    // The else-if chain reports at most one suffix error per discipline: 'ABCDEF'
                    // gets only the length error, while 'A-B' passes the length test and then
                    // fails the alphanumeric one.
                    if (string.IsNullOrWhiteSpace(disc.Suffix))
                        errors.Add($"[SheetDisciplines[{i}].Suffix] Discipline suffix is required.");
                    else if (disc.Suffix.Length > 5)
                        errors.Add($"[SheetDisciplines[{i}].Suffix] Must be 5 characters or fewer.");
                    else if (!AlphaNumericRegex.IsMatch(disc.Suffix))
                        errors.Add($"[SheetDisciplines[{i}].Suffix] Must be alphanumeric.");
                }
            }
        }

        private void ValidatePlaca(CapStyle style, List<string> errors)
        {
            // DataTypes supplies the allowed value lists; each check runs only when its key exists
            // in the dictionary and the style value is non-empty, so an absent key lets any value
            // through.
            if (style.DataTypes != null)
            {
                if (style.DataTypes.TryGetValue("Placa.Estilo", out var placaEstilo))
                    if (!string.IsNullOrEmpty(style.PlacaEstilo) && !placaEstilo.Contains(style.PlacaEstilo))
                        errors.Add($"[PlacaEstilo] '{style.PlacaEstilo}' is not valid. " +
                                   $"Allowed: {string.Join(", ", placaEstilo)}");

                if (style.DataTypes.TryGetValue("PosicaoPlacaRemover", out var posicao))
                    if (!string.IsNullOrEmpty(style.PosicaoPlacaRemover) && !posicao.Contains(style.PosicaoPlacaRemover))
                        errors.Add($"[PosicaoPlacaRemover] '{style.PosicaoPlacaRemover}' is not valid. " +
                                   $"Allowed: {string.Join(", ", posicao)}");
            }

            // Zero is rejected as well as negative heights.
            if (style.PlacaAttributeHeight <= 0)
                errors.Add("[PlacaAttributeHeight] Must be greater than 0.");

            // ação → layer style map: no empty or duplicate (case-insensitive) ação keys
            // and no empty style values.
            if (style.PlacaAcaoStyles != null)
            {
                var seen = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
                foreach (var kv in style.PlacaAcaoStyles)
                {
                    // Keys are trimmed before the duplicate test and compared ignoring case, so '
                    // Ponte' and 'ponte' count as the same ação; a null key becomes empty.
                    string key = (kv.Key ?? "").Trim();
                    if (key.Length == 0) errors.Add("[Placa.AcaoStyles] An entry has an empty ação key.");
                    else if (!seen.Add(key)) errors.Add($"[Placa.AcaoStyles] Ação '{key}' is duplicated (keys differing only in case collide).");
                    // The value check runs regardless of the key checks, so an entry with both an
                    // empty key and an empty value yields two errors.
                    if (string.IsNullOrWhiteSpace(kv.Value))
                        errors.Add($"[Placa.AcaoStyles] Ação '{key}' has an empty style name.");
                }
            }

            // Both lists share one helper; the field name only changes the message prefix, e.g.
            // '[PlacaAttributesInvisible[2].Tag]'.
            ValidatePlacaAttributes(style.PlacaAttributes, "PlacaAttributes", errors);
            ValidatePlacaAttributes(style.PlacaAttributesInvisible, "PlacaAttributesInvisible", errors);
        }

        private void ValidatePlacaAttributes(List<PlacaAttribute> attrs, string field, List<string> errors)
        {
            // A null list counts as having no attributes.
            if (attrs == null) return;
            for (int i = 0; i < attrs.Count; i++)
            {
                var attr = attrs[i];
                if (string.IsNullOrWhiteSpace(attr.Tag))
                    errors.Add($"[{field}[{i}].Tag] Tag is required.");
            }
        }

        private void ValidateFormato(CapStyle style, List<string> errors)
        {
            if (style.Formato == null) return;

            foreach (var kvp in style.Formato)
            {
                string sizeName = kvp.Key;
                FormatoEntry entry = kvp.Value;

                // A null entry is reported once and its remaining checks are skipped, since they
                // would read its members.
                if (entry == null)
                {
                    errors.Add("[Formato." + sizeName + "] Entry must not be null.");
                    continue;
                }

                if (string.IsNullOrWhiteSpace(entry.BlockName))
                    errors.Add("[Formato." + sizeName + ".BlockName] Block name is required.");

                // Locations are optional; a set value must split on commas into exactly the
                // expected count of parsable numbers, here 4, with 2 for the north location below.
                if (!string.IsNullOrEmpty(entry.FormatoVpLocation) && !IsValidLocation(entry.FormatoVpLocation, 4))
                    errors.Add($"Formato '{sizeName}', FormatoVpLocation: value '{entry.FormatoVpLocation}' " +
                               $"is invalid — must be 4 comma-separated numbers (e.g. '42.5,44.0,392.5,287.0').");

                if (!string.IsNullOrEmpty(entry.FormatoNorthLocation) && !IsValidLocation(entry.FormatoNorthLocation, 2))
                    errors.Add($"Formato '{sizeName}', FormatoNorthLocation: value '{entry.FormatoNorthLocation}' " +
                               $"is invalid — must be 2 comma-separated numbers (e.g. '332.95,30.745').");
            }
        }

        private void ValidateLayers(CapStyle style, List<string> errors)
        {
            if (style.Layers == null) return;

            for (int i = 0; i < style.Layers.Count; i++)
            {
                var layer = style.Layers[i];

                if (string.IsNullOrWhiteSpace(layer.Name))
                    errors.Add($"[Layers[{i}].Name] Layer name is required.");

                if (string.IsNullOrWhiteSpace(layer.Linetype))
                    errors.Add($"[Layers[{i}].Linetype] Layer linetype is required.");
            }
        }
        private void ValidatePropertySets(CapStyle style, List<string> errors)
        {
            if (style.PropertySets == null) return;
            for (int p = 0; p < style.PropertySets.Count; p++)
            {
                var set = style.PropertySets[p];
                // Label used in messages: Var if present, else Name, else the position as '#p', so
                // an entirely unnamed first set still shows up as '#0'.
                string setRef = string.IsNullOrWhiteSpace(set.Var) ? (string.IsNullOrWhiteSpace(set.Name) ? $"#{p}" : set.Name) : set.Var;
                // PropertySetItem.ValidateName returns null for an acceptable name and a reason
                // otherwise; set names are checked against a limit of 256, property names below
                // against 64.
                if (string.IsNullOrWhiteSpace(set.Name)) errors.Add($"PSet '{setRef}': Name is required.");
                else { string nameError = PropertySetItem.ValidateName(set.Name, 256); if (nameError != null) errors.Add($"PSet '{setRef}': Name '{set.Name}' is invalid — {nameError}"); }
                if (string.IsNullOrWhiteSpace(set.Var)) errors.Add($"PSet '{setRef}': Var is required.");
                // A set without a property list still gets its own Name and Var checks, then is
                // skipped.
                if (set.Properties == null) continue;
                for (int j = 0; j < set.Properties.Count; j++)
                {
                    var item = set.Properties[j];
                    // Same labelling fallback as for sets: Var, then Name, then '#j'.
                    string itemRef = string.IsNullOrWhiteSpace(item.Var) ? (string.IsNullOrWhiteSpace(item.Name) ? $"#{j}" : item.Name) : item.Var;
                    if (string.IsNullOrWhiteSpace(item.Name)) errors.Add($"PSet '{setRef}', property '{itemRef}': Name is required.");
                    else { string nameError = PropertySetItem.ValidateName(item.Name, 64); if (nameError != null) errors.Add($"PSet '{setRef}', property '{itemRef}': Name '{item.Name}' is invalid — {nameError}"); }
                    if (string.IsNullOrWhiteSpace(item.Var)) errors.Add($"PSet '{setRef}', property '{itemRef}': Var is required.");
                    // A null Type is tested as an empty string; the set ignores case, so 'integer'
                    // and 'Integer' are treated alike.
                    if (!ValidPropertyTypes.Contains(item.Type ?? ""))
                        errors.Add($"PSet '{setRef}', property '{itemRef}': type '{item.Type}' is not one of [{string.Join(", ", PropertySetItem.ValidTypes)}].");
                    // Runs even after a failed type check, but IsDefaultCompatible accepts any
                    // default for types it does not recognise, so an unknown type normally yields
                    // only the type error.
                    if (!IsDefaultCompatible(item.Type, item.Default))
                        errors.Add($"PSet '{setRef}', property '{itemRef}': default '{item.Default}' is not compatible with type '{item.Type}'.");
                }
            }
        }
        /// <summary>
        /// Splits on commas before parsing and trims each part: '42.5,44.0,392.5,287.0' gives four
        /// numeric parts and passes for 4, while an empty part from a doubled or trailing comma
        /// fails to parse.
        /// </summary>
        private static bool IsValidLocation(string value, int expectedParts)
        {
            if (string.IsNullOrWhiteSpace(value)) return false;
            var parts = value.Split(',');
            if (parts.Length != expectedParts) return false;
            return parts.All(p => double.TryParse(p.Trim(), out _));
        }

        private static bool IsValidAcadColor(string value)
        {
            if (string.IsNullOrEmpty(value))
                return true;

            if (value == "ByBlock" || value == "ByLayer")
                return true;

            if (int.TryParse(value, out int n) && n >= 1 && n <= 255)
                return true;

            var parts = value.Split(',');
            if (parts.Length == 3 && byte.TryParse(parts[0].Trim(), out _)
                                  && byte.TryParse(parts[1].Trim(), out _)
                                  && byte.TryParse(parts[2].Trim(), out _))
                return true;

            return false;
        }

        /// <summary>
        /// Null or empty defaults always pass. The type is lowercased first, so 'Integer' and
        /// 'INTEGER' take the int branch: '3' passes, '3.5' fails, while 'Real' accepts '3.5'. Any
        /// other type, including null, accepts every default.
        /// </summary>
        private static bool IsDefaultCompatible(string type, string defaultValue)
        {
            if (string.IsNullOrEmpty(defaultValue)) return true;
            switch (type?.ToLowerInvariant())
            {
                case "real": return double.TryParse(defaultValue, out _);
                case "integer": return int.TryParse(defaultValue, out _);
                default: return true; // string/text: anything goes
            }
        }
    }
}
