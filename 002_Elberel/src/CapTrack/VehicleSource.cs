/*
 * Turns a vehicle-dimension JSON dataset into a catalogue of entries, each holding metadata,
 * overall size, a list of missing fields and, when complete, a Vehicle for the simulator.
 * LoadSourceFile, LoadDefaultDnit (a file beside the assembly, otherwise the embedded resource)
 * and LoadEmbeddedDnit all pass text to LoadSource. LoadSource checks the length unit and calls
 * BuildEntry for each vehicle. BuildEntry calls DeriveUnit for each unit, and every unit appends
 * to one shared missing-field list. A complete single-unit entry whose outline length disagrees
 * with its overall length aborts the whole load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

/*
 * CapTrack — load the public / national vehicle-dimension dataset.
 *
 * Each vehicle lists its units with role, width, wheelbase / kingpin /
 * hitch distances and overhangs, all in metres. Units are derived into
 * (L, k, body outline, wheels); vehicles with missing fields stay in the
 * catalogue with a null Vehicle and the list of missing fields.
 */
namespace CapTrack {

    public static class VehicleSource {

        /// <summary>
        /// Subtracted from half the body width to place the two wheel points inside the body sides;
        /// DeriveUnit floors the result at 0.1.
        /// </summary>
        private const double HalfTrackInset = 0.15;

        /// <summary>
        /// A blank or nonexistent path throws FileNotFoundException before anything is read.
        /// </summary>
        public static VehicleSourceCatalog LoadSourceFile(string path) {
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path)) throw new FileNotFoundException("Vehicle source file not found.", path);
            return LoadSource(File.ReadAllText(path));
        }

/*
 * Prefer a vehicles.dnit.json next to the assembly (CapTrack folder);
 * otherwise use the embedded copy.
 */
        public static VehicleSourceCatalog LoadDefaultDnit() {
            Assembly asm = typeof(VehicleSource).Assembly;
            string found = null;
            // Any exception while resolving the assembly folder is swallowed, and an empty
            // directory is skipped; both fall through to the embedded copy.
            try {
                string dir = Path.GetDirectoryName(asm.Location);
                if (!string.IsNullOrEmpty(dir)) {
                    string file = Path.Combine(dir, "CapTrack", "vehicles.dnit.json");
                    if (File.Exists(file)) found = file;
                }
            } catch {
            }
            if (found != null) return LoadSourceFile(found);
            return LoadEmbeddedDnit();
        }

        /// <summary>
        /// Takes the first manifest resource whose name ends with the file name, ignoring case,
        /// because resource names carry a namespace prefix. If none matches, it throws.
        /// </summary>
        public static VehicleSourceCatalog LoadEmbeddedDnit() {
            Assembly asm = typeof(VehicleSource).Assembly;
            string resourceName = null;
            foreach (string name in asm.GetManifestResourceNames()) {
                if (name.EndsWith("vehicles.dnit.json", StringComparison.OrdinalIgnoreCase)) {
                    resourceName = name;
                    break;
                }
            }
            if (resourceName == null) throw new FileNotFoundException("Embedded vehicles.dnit.json not found in elberel.core.");
            using (Stream stream = asm.GetManifestResourceStream(resourceName)) {
                using (StreamReader reader = new StreamReader(stream)) {
                    return LoadSource(reader.ReadToEnd());
                }
            }
        }

        /// <summary>
        /// Rejects blank text; malformed JSON makes JObject.Parse throw. An absent lengthUnit is
        /// accepted and reported as metre, any value other than metre or meters is refused, and a
        /// missing or empty vehicles array is an error.
        /// </summary>
        public static VehicleSourceCatalog LoadSource(string json) {
            if (string.IsNullOrWhiteSpace(json)) throw new ArgumentException("Empty vehicle source JSON.", "json");
            JObject root = JObject.Parse(json);
            string lengthUnit = (string)root["lengthUnit"];
            if (lengthUnit != null && lengthUnit != "metre" && lengthUnit != "meters") throw new FormatException("Unsupported lengthUnit '" + lengthUnit + "' — CapTrack works in metres.");
            JArray vehicles = root["vehicles"] as JArray;
            if (vehicles == null || vehicles.Count == 0) throw new FormatException("Vehicle source has no 'vehicles'.");
            List<VehicleSourceEntry> entries = new List<VehicleSourceEntry>();
            List<string> codes = new List<string>();
            // Array items that are not objects are skipped. Entries without a code stay in Entries
            // but are left out of Codes. Duplicate codes are all kept, and ByCode returns the
            // first one.
            foreach (JToken vt in vehicles) {
                JObject vo = vt as JObject;
                if (vo == null) continue;
                VehicleSourceEntry e = BuildEntry(vo);
                entries.Add(e);
                if (e.Code != null) codes.Add(e.Code);
            }
            return new VehicleSourceCatalog {
                Source = (string)root["source"],
                LengthUnit = lengthUnit ?? "metre",
                Entries = entries,
                Codes = codes
            };
        }

        /// <summary>
        /// If overall is absent, width and length stay 0, which also disables the body-length check
        /// below.
        /// </summary>
        static VehicleSourceEntry BuildEntry(JObject vo) {
            VehicleSourceEntry e = new VehicleSourceEntry();
            e.Id = (string)vo["id"];
            e.Code = (string)vo["code"];
            e.Name = (string)vo["name"];
            e.Standard = (string)vo["standard"];
            e.Reference = (string)vo["reference"];
            e.DataStatus = (string)vo["dataStatus"];
            e.Notes = (string)vo["notes"];
            JObject overall = vo["overall"] as JObject;
            if (overall != null) {
                e.OverallWidth = ((double?)overall["width"]).GetValueOrDefault();
                e.OverallLength = ((double?)overall["length"]).GetValueOrDefault();
            }
            List<string> missing = new List<string>();
            List<VehicleUnit> units = new List<VehicleUnit>();
            JArray unitArray = vo["units"] as JArray;
            int count = unitArray?.Count ?? 0;
            for (int i = 0; i < count; i++) {
                JObject uo = unitArray[i] as JObject;
                // A unit that is not an object adds no missing-field name, yet it still leaves the
                // entry incomplete, because units.Count then falls short of count.
                if (uo == null) continue;
                // isLast only matters for articulated roles. A last tractor needs no kingpin
                // offset, and a semitrailer that is not last is never derived.
                VehicleUnit u = DeriveUnit(uo, i, i == count - 1, missing);
                if (u != null) units.Add(u);
            }
            if (count == 0) missing.Add("units (none)");
            e.MissingFields = missing;
            // Completeness requires at least one unit, no recorded gaps and every unit derived.
            // Only then is a Vehicle built, named from Name, else Code, else vehicle.
            e.IsComplete = count > 0 && missing.Count == 0 && units.Count == count;
            e.Vehicle = e.IsComplete ? new Vehicle(e.Name ?? e.Code ?? "vehicle", units, 0) : null;
            // Example: wheelbase 6.1 with overhangs of 1.2 and 1.8 gives a 9.1 m outline. Against
            // an overall length of 9.1 it passes; against 10.0 the 0.9 m gap exceeds 0.05 and the
            // whole LoadSource call fails. Multi-unit vehicles are not checked.
            if (e.IsComplete && units.Count == 1 && e.OverallLength > 0) {
                double bodyLength = OutlineLength(units[0].BodyOutline);
                if (Math.Abs(bodyLength - e.OverallLength) > 0.05) throw new FormatException($"{e.Code}: derived body length {bodyLength:0.###} m ≠ overall length {e.OverallLength:0.###} m (check wheelbase + overhangs).");
            }
            return e;
        }

/*
 * Derive (L, k, outline, wheels) of one unit from its role:
 *   tractor     — L = wheelbase, k = kingpinOffsetFromRearAxle (0 when last);
 *   semitrailer — L = kingpinToRearAxle, body from kingpin forward/rear;
 *   fulltrailer — L = hitchToRearAxle;
 *   rigid       — L = wheelbase.
 * Returns null (and records the missing fields) when data is incomplete.
 */
        static VehicleUnit DeriveUnit(JObject uo, int index, bool isLast, List<string> missing) {
            // A missing role defaults to rigid, and any unrecognised role also takes the default
            // branch under the rigid rules.
            string role = (string)uo["role"] ?? "rigid";
            double width = ((double?)uo["width"]).GetValueOrDefault();
            string pfx = $"units[{index}].";
            double? wheelbase = (double?)uo["wheelbase"];
            double? frontOverhang = (double?)uo["frontOverhang"];
            double? rearOverhang = (double?)uo["rearOverhang"];
            double? kingpinOffset = (double?)uo["kingpinOffsetFromRearAxle"];
            double? kingpinToRearAxle = (double?)uo["kingpinToRearAxle"];
            double? frontToKingpin = (double?)uo["frontToKingpin"];
            double? hitchToRearAxle = (double?)uo["hitchToRearAxle"];

            // Only records the prefixed field name. Each branch still tests the values itself
            // before returning null, so every gap in a unit is listed, not just the first.
            void Need(string field, double? val) {
                if (!val.HasValue) missing.Add(pfx + field);
            }

            // An absent width reads as 0, so it is recorded here as missing, the same as a
            // nonpositive one.
            if (width <= 0) missing.Add(pfx + "width");
            double length;
            double coupling = 0;
            double rearX;
            double frontX;
            switch (role) {
            case "tractor":
                Need("wheelbase", wheelbase);
                Need("frontOverhang", frontOverhang);
                // A last tractor gets k = 0 and may omit the offset. rearOverhang is optional for
                // tractors and defaults to 0, which puts the rear of the body at x = 0.
                if (!isLast) Need("kingpinOffsetFromRearAxle", kingpinOffset);
                if (!(wheelbase.HasValue && frontOverhang.HasValue && width > 0) || (!isLast && !kingpinOffset.HasValue)) return null;
                length = wheelbase.Value;
                coupling = isLast ? 0 : kingpinOffset.Value;
                rearX = -rearOverhang.GetValueOrDefault();
                frontX = length + frontOverhang.Value;
                break;
            case "semitrailer":
                Need("kingpinToRearAxle", kingpinToRearAxle);
                Need("frontToKingpin", frontToKingpin);
                Need("rearOverhang", rearOverhang);
                // The format has no field for a coupling behind a semitrailer, so a semitrailer
                // that is not last always records this pseudo-field and returns null.
                if (!isLast) missing.Add(pfx + "couplingToNextTrailer (not in source format)");
                if (!(kingpinToRearAxle.HasValue && frontToKingpin.HasValue && rearOverhang.HasValue && width > 0) || !isLast) return null;
                length = kingpinToRearAxle.Value;
                rearX = -rearOverhang.Value;
                // Example: kingpinToRearAxle 9.0, frontToKingpin 1.5 and rearOverhang 3.0 give L =
                // 9.0 and a body from x = −3.0 to 10.5.
                frontX = length + frontToKingpin.Value;
                break;
            case "fulltrailer":
                Need("hitchToRearAxle", hitchToRearAxle);
                Need("frontOverhang", frontOverhang);
                Need("rearOverhang", rearOverhang);
                if (!hitchToRearAxle.HasValue || !frontOverhang.HasValue || !rearOverhang.HasValue || width <= 0) return null;
                // Full trailers and rigid units leave coupling at 0.
                length = hitchToRearAxle.Value;
                rearX = -rearOverhang.Value;
                frontX = length + frontOverhang.Value;
                break;
            default:
                Need("wheelbase", wheelbase);
                Need("frontOverhang", frontOverhang);
                Need("rearOverhang", rearOverhang);
                if (!wheelbase.HasValue || !frontOverhang.HasValue || !rearOverhang.HasValue || width <= 0) return null;
                length = wheelbase.Value;
                rearX = -rearOverhang.Value;
                frontX = length + frontOverhang.Value;
                break;
            }
            // The outline is a rectangle with x = 0 at the wheel line. Example: width 2.6 gives
            // halfWidth 1.3 and halfTrack 1.15, while width 0.2 gives 0.1 − 0.15 < 0, which is
            // floored to 0.1.
            double halfWidth = width / 2;
            double halfTrack = Math.Max(0.1, halfWidth - HalfTrackInset);
            List<Geometry.Point> outline = new List<Geometry.Point> {
                new Geometry.Point(rearX, -halfWidth),
                new Geometry.Point(frontX, -halfWidth),
                new Geometry.Point(frontX, halfWidth),
                new Geometry.Point(rearX, halfWidth)
            };
            List<Geometry.Point> wheels = new List<Geometry.Point> {
                new Geometry.Point(0, -halfTrack),
                new Geometry.Point(0, halfTrack)
            };
            return new VehicleUnit(length, coupling, outline, wheels, role);
        }

        /// <summary>
        /// Measures only the x extent, so the result is the body length regardless of width.
        /// </summary>
        static double OutlineLength(IReadOnlyList<Geometry.Point> outline) {
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            foreach (Geometry.Point p in outline) {
                if (p.x < minX) minX = p.x;
                if (p.x > maxX) maxX = p.x;
            }
            return maxX - minX;
        }

        /// <summary>
        /// As built by BuildEntry, Vehicle is non-null exactly when IsComplete is true, and
        /// MissingFields names each gap as units[i].field.
        /// </summary>
        public sealed class VehicleSourceEntry {
            public string Id { get; internal set; }
            public string Code { get; internal set; }
            public string Name { get; internal set; }
            public string Standard { get; internal set; }
            public string Reference { get; internal set; }
            public string DataStatus { get; internal set; }
            public string Notes { get; internal set; }
            public double OverallWidth { get; internal set; }
            public double OverallLength { get; internal set; }
            public bool IsComplete { get; internal set; }
            public IReadOnlyList<string> MissingFields { get; internal set; }
            public Vehicle Vehicle { get; internal set; }
        }

        public sealed class VehicleSourceCatalog {
            public string Source { get; internal set; }
            public string LengthUnit { get; internal set; }
            public IReadOnlyList<VehicleSourceEntry> Entries { get; internal set; }
            public IReadOnlyList<string> Codes { get; internal set; }

            /// <summary>
            /// A linear scan with case-sensitive string equality that returns the first match, or
            /// null when Entries is null or no code matches. A null code matches the first entry
            /// that has no code.
            /// </summary>
            public VehicleSourceEntry ByCode(string code) {
                if (Entries != null) {
                    foreach (VehicleSourceEntry e in Entries) {
                        if (e.Code == code) return e;
                    }
                }
                return null;
            }
        }
    }
}
