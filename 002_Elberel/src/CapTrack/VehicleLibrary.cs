/*
 * Converts vehicle definitions between JSON and Vehicle objects, and provides two built-in seed
 * vehicles. FromFile and FromJson both lead to FromJObject, which reads a name, a steer-axle
 * distance and a list of units; points in each unit are [x, y] pairs. ToJson writes those same
 * keys back out. LoadLibrary reads a catalog: it rejects any lengthUnit other than "meters" and
 * builds each vehicle through BuildLibraryVehicle, which checks more than FromJObject does and
 * throws FormatException on missing units or a non-positive tracking length.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using P = Geometry.Point;

namespace CapTrack
{
	/// <summary>
	/// Vehicle definitions: JSON reading and writing plus a built-in seed set. Dimension
	/// values arrive as JSON; lengths are metres.
	/// </summary>
	public static class VehicleLibrary
	{
		public static Vehicle FromJson(string json)
		{
			if (string.IsNullOrWhiteSpace(json))
				throw new ArgumentException("Empty vehicle JSON.", "json");
			return FromJObject(JObject.Parse(json));
		}

		public static Vehicle FromFile(string path)
		{
			if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
				throw new FileNotFoundException("Vehicle file not found.", path);
			return FromJson(File.ReadAllText(path));
		}

		public static Vehicle FromJObject(JObject o)
		{
			if (o == null)
				throw new ArgumentNullException("o");
			// Optional fields fall back to defaults: name becomes "vehicle" and the steer-axle
			// distance becomes 0.0.
			string name = (string)o["name"] ?? "vehicle";
			double steerToFront = (double?)o["steerAxleToFront"] ?? 0.0;
			List<VehicleUnit> units = new List<VehicleUnit>();
			// If "units" is missing or is not an array, the vehicle has zero units; entries that
			// are not objects are skipped.
			if (o["units"] is JArray arr)
			{
				foreach (JToken tok in arr)
				{
					JObject uo = tok as JObject;
					if (uo == null)
						continue;
					// Unlike couplingOffset, trackingLength has no default and no range check on
					// this path.
					units.Add(new VehicleUnit(
						(double)uo["trackingLength"],
						(double?)uo["couplingOffset"] ?? 0.0,
						ReadPoints(uo["bodyOutline"] as JArray),
						ReadPoints(uo["axlePoints"] as JArray),
						(string)uo["label"]));
				}
			}
			return new Vehicle(name, units, steerToFront);
		}

		public static string ToJson(Vehicle v)
		{
			JArray units = new JArray();
			foreach (VehicleUnit u in v.Units)
			{
				units.Add(new JObject
				{
					["label"] = u.Label,
					["trackingLength"] = u.TrackingLength,
					["couplingOffset"] = u.CouplingOffset,
					["bodyOutline"] = WritePoints(u.BodyOutline),
					["axlePoints"] = WritePoints(u.AxlePoints)
				});
			}
			JObject root = new JObject
			{
				["name"] = v.Name,
				["steerAxleToFront"] = v.SteerAxleToFront,
				["units"] = units
			};
			// The output uses the same keys FromJObject reads, so the text can be parsed back into
			// a vehicle.
			return root.ToString(Formatting.Indented);
		}

		private static List<P> ReadPoints(JArray arr)
		{
			List<P> pts = new List<P>();
			if (arr == null)
				return pts;
			foreach (JToken tok in arr)
			{
				JArray pair = tok as JArray;
				// Entries that are not arrays, or that hold fewer than two items, are dropped
				// without error. Items after the second are ignored.
				if (pair != null && pair.Count >= 2)
					pts.Add(new P((double)pair[0], (double)pair[1]));
			}
			return pts;
		}

		private static JArray WritePoints(IReadOnlyList<P> pts)
		{
			JArray arr = new JArray();
			foreach (P p in pts)
				arr.Add(new JArray(p.x, p.y));
			return arr;
		}

		/// <summary>The keyed vehicle catalog from a data file. The lengthUnit must be
		/// "meters" when given.</summary>
		public static VehicleCatalog LoadLibraryFile(string path)
		{
			if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
				throw new FileNotFoundException("Vehicle library file not found.", path);
			return LoadLibrary(File.ReadAllText(path));
		}

		/// <summary>Textual form of the vehicle catalog: envelope + vehicles keyed by
		/// code.</summary>
		public static VehicleCatalog LoadLibrary(string json)
		{
			if (string.IsNullOrWhiteSpace(json))
				throw new ArgumentException("Empty vehicle library JSON.", "json");
			JObject lib = JObject.Parse(json);
			// If lengthUnit is absent the file is accepted, and the catalog records "meters".
			string unit = (string)lib["lengthUnit"];
			if (unit != null && unit != "meters")
				throw new FormatException("Unsupported lengthUnit '" + unit + "' — CapTrack works in metres.");
			JArray vehicles = lib["vehicles"] as JArray;
			if (vehicles == null || vehicles.Count == 0)
				throw new FormatException("Vehicle library has no 'vehicles'.");
			List<string> codes = new List<string>();
			Dictionary<string, Vehicle> byCode = new Dictionary<string, Vehicle>();
			foreach (JToken tok in vehicles)
			{
				JObject vo = tok as JObject;
				if (vo == null)
					continue;
				string code = (string)vo["code"];
				if (string.IsNullOrWhiteSpace(code))
					throw new FormatException("A vehicle is missing its 'code'.");
				// The duplicate check runs before the insert, so an earlier definition is never
				// overwritten. The codes list keeps catalog order because the dictionary does not
				// promise any order.
				if (byCode.ContainsKey(code))
					throw new FormatException("Duplicate vehicle code '" + code + "'.");
				byCode[code] = BuildLibraryVehicle(vo, code);
				codes.Add(code);
			}
			return new VehicleCatalog
			{
				Standard = (string)lib["standard"],
				Edition = (string)lib["edition"],
				Source = (string)lib["source"],
				LengthUnit = unit ?? "meters",
				Codes = codes,
				Vehicles = byCode
			};
		}

		private static Vehicle BuildLibraryVehicle(JObject vo, string code)
		{
			// The name falls back to the vehicle's code.
			string name = (string)vo["name"] ?? code;
			double steerToFront = (double?)vo["steerAxleToFront"] ?? 0.0;
			JArray unitsArr = vo["units"] as JArray;
			if (unitsArr == null || unitsArr.Count == 0)
				throw new FormatException("Vehicle '" + code + "' has no 'units'.");
			List<VehicleUnit> units = new List<VehicleUnit>();
			foreach (JToken tok in unitsArr)
			{
				JObject uo = tok as JObject;
				// Non-object entries are skipped. An array holding only such entries passes the
				// count check above and still yields a vehicle with zero units.
				if (uo == null)
					continue;
				double? tracking = (double?)uo["trackingLength"];
				// The tracking length is the distance the simulator keeps between a unit's rear
				// axle and its leader point. A value of 0 or a missing value is rejected here.
				if (tracking == null || tracking.Value <= 0.0)
					throw new FormatException("Vehicle '" + code + "': every unit needs trackingLength > 0.");
				units.Add(new VehicleUnit(
					tracking.Value,
					(double?)uo["couplingOffset"] ?? 0.0,
					ReadPoints(uo["bodyOutline"] as JArray),
					ReadPoints(uo["axlePoints"] as JArray),
					(string)uo["label"]));
			}
			return new Vehicle(name, units, steerToFront);
		}

		/// <summary>A simple rectangular body in the local frame (rear-axle origin,
		/// heading 0 = +x).</summary>
		public static IReadOnlyList<P> RectOutline(double rearOverhang, double frontReach, double halfWidth)
		{
			// Corners run counter-clockwise with y up, and the ring is left open; RingToCurve
			// closes it when placing it in world coordinates. For example, (1.1, 4.7, 1.05) spans
			// x from -1.1 to 4.7 and is 2.1 wide.
			return new List<P>
			{
				new P(-rearOverhang, -halfWidth),
				new P(frontReach, -halfWidth),
				new P(frontReach, halfWidth),
				new P(-rearOverhang, halfWidth)
			};
		}

		/// <summary>
		/// Both points sit at x = 0, the rear-axle origin, so their traces follow the rear axle
		/// offset sideways by ±halfTrack.
		/// </summary>
		public static IReadOnlyList<P> RearWheels(double halfTrack)
		{
			// two wheel points on the rear axle, one each side
			return new List<P>
			{
				new P(0.0, -halfTrack),
				new P(0.0, halfTrack)
			};
		}

		public static IReadOnlyDictionary<string, Vehicle> DesignVehicleSeeds()
		{
			// This is a single unit with tracking length 3.4, so the default step is 3.4 / 20 =
			// 0.17 before clamping.
			Vehicle vp = new Vehicle(
				"VP (placeholder)",
				new List<VehicleUnit>
				{
					new VehicleUnit(3.4, 0.0, RectOutline(1.1, 4.7, 1.05), RearWheels(0.8), "VP")
				},
				0.9);
			// The tractor's coupling point lies 0.2 ahead of its rear axle. That point becomes the
			// leader point for the trailer, whose rear axle is held 8.0 behind it.
			Vehicle sr = new Vehicle(
				"Semitrailer (placeholder)",
				new List<VehicleUnit>
				{
					new VehicleUnit(4.0, 0.2, RectOutline(1.0, 5.2, 1.3), RearWheels(0.9), "tractor"),
					new VehicleUnit(8.0, 0.0, RectOutline(2.0, 9.0, 1.3), RearWheels(0.9), "semitrailer")
				},
				1.2);
			return new Dictionary<string, Vehicle>
			{
				["VP"] = vp,
				["SR"] = sr
			};
		}

		/// <summary>Envelope of a vehicle code catalog: codes in catalog order plus
		/// the vehicles keyed by code.</summary>
		public sealed class VehicleCatalog
		{
			/// <summary>
			/// The setters are internal, so only LoadLibrary fills a catalog.
			/// </summary>
			public string Standard { get; internal set; }
			public string Edition { get; internal set; }
			public string Source { get; internal set; }
			public string LengthUnit { get; internal set; }
			public IReadOnlyList<string> Codes { get; internal set; }
			public IReadOnlyDictionary<string, Vehicle> Vehicles { get; internal set; }
		}
	}
}
