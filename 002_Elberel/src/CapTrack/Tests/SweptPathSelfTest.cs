/*
 * Runs a battery of checks on the swept-path simulator, the polygon union, the vehicle library and
 * the vehicle-source loader, and returns one text line per check followed by a summary line. Each
 * simulation scenario builds a vehicle and a path, runs SweptPathSimulator, and compares poses,
 * wheel traces or envelope area against closed-form values. The library and source sections parse
 * inline JSON and either compare the derived fields or expect an exception. Every result goes
 * through the local Check, which shares the pass and fail counters and the line list; allPassed is
 * set only after all checks have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CapTrack.Tests {

    public static class SweptPathSelfTest {

        /// <summary>
        /// A failing check is recorded as a [FAIL] line rather than stopping the run, so later
        /// checks still execute. The returned list always ends with the pass/fail summary.
        /// </summary>
        public static IReadOnlyList<string> Run(out bool allPassed) {
            List<string> lines = new List<string>();
            int pass = 0;
            int fail = 0;

            // Shared by every check: it increments pass or fail and appends a line. Detail, such
            // as the measured value, is added only to failure lines.
            void Check(string name, bool ok, string detail = null) {
                if (ok) {
                    pass++;
                    lines.Add("[PASS] " + name);
                } else {
                    fail++;
                    lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : ""));
                }
            }

            // Straight run: rigid unit stays on the line.
            VehicleUnit straightUnit = new VehicleUnit(4, 0, VehicleLibrary.RectOutline(1, 5, 1.25), VehicleLibrary.RearWheels(0.9), "rigid");
            Vehicle straightVehicle = new Vehicle("rigid", new List<VehicleUnit> { straightUnit }, 0);
            PolylinePathSource straightPath = new PolylinePathSource(new List<Geometry.Point> { new Geometry.Point(0, 0), new Geometry.Point(20, 0) });
            // The straight run uses the Clipper2 union because its envelope area is checked below.
            // The arc scenarios read only poses and use the passthrough union.
            SweptPathSimulator clipperSim = new SweptPathSimulator(new Clipper2PolygonUnion());
            SweptPathResult straight = clipperSim.Run(straightVehicle, straightPath, new SweptPathOptions { StepLength = 0.25 });
            bool headingZero = true;
            bool onLine = true;
            // Poses holds one list per step, with one pose per unit in the vehicle's unit order;
            // index 0 is the single rigid unit here.
            foreach (IReadOnlyList<VehiclePose> step in straight.Poses) {
                VehiclePose pose = step[0];
                // With a 1e-9 tolerance, any rotation or lateral drift at all on a straight path
                // fails these checks.
                if (Math.Abs(pose.Heading) > 1e-9) headingZero = false;
                if (Math.Abs(pose.RearAxle.y) > 1e-9) onLine = false;
            }
            Check("straight: heading stays 0 (no off-tracking)", headingZero);
            Check("straight: rear axle stays on the line (y=0)", onLine);
            Check("straight: two wheel-path traces emitted", straight.WheelPaths.CurveElements.Count == 2);
            double area = NetArea(straight.Envelope);
            Check("straight: swept envelope area ≈ 65 m²", Approx(area, 65, 0.05), $"got {area:R}");

            // Steady circular arc: rear axle radius = sqrt(Rf² - L²).
            double expectedArc = Math.Sqrt(20 * 20 - 6 * 6);
            // For this 6 m rigid unit on a 20 m front-path radius, expectedArc is √(400 − 36) =
            // √364 ≈ 19.08 m.
            Vehicle arcVehicle = Rigid(6);
            // 1.75 turns (3.5π rad) sampled every 0.01 rad gives about 1,100 points. RadiusOf
            // measures from the origin, which is meaningful only because Circle is centred there.
            PolylinePathSource arcPath = new PolylinePathSource(Circle(20, 1.75, 0.01));
            SweptPathSimulator passSim = new SweptPathSimulator(new PassthroughPolygonUnion());
            SweptPathResult arc = passSim.Run(arcVehicle, arcPath, new SweptPathOptions { StepLength = 0.1 });
            double rearRadius = RadiusOf(arc, 0, 0);
            Check("arc: steady-state rear radius = √(Rf²−L²)", Approx(rearRadius, expectedArc, 0.03), $"got {rearRadius:R}, expected {expectedArc:R}");
            Check("arc: rear axle tracks INSIDE the front path (rr < Rf)", rearRadius < 20);
            // The radius is measured again 40 steps before the end; agreement within 1 mm shows it
            // is no longer drifting.
            double earlierRadius = RadiusOf(arc, 0, 40);
            Check("arc: rear radius has stabilised", Approx(rearRadius, earlierRadius, 0.001), $"last={rearRadius:R}, -40 steps={earlierRadius:R}");

            // Convergence: a finer step cuts corners less.
            double expectedConv = Math.Sqrt(20 * 20 - 6 * 6);
            Vehicle convVehicle = Rigid(6);
            List<Geometry.Point> convCircle = Circle(20, 1.75, 0.005);
            // Both runs share the vehicle and a circle sampled every 0.005 rad, so only StepLength
            // differs (0.5 m vs 0.25 m). Each error is the final rear radius's distance from √364.
            double coarseErr = Math.Abs(RadiusOf(new SweptPathSimulator(new PassthroughPolygonUnion()).Run(convVehicle, new PolylinePathSource(convCircle), new SweptPathOptions { StepLength = 0.5 }), 0, 0) - expectedConv);
            double fineErr = Math.Abs(RadiusOf(new SweptPathSimulator(new PassthroughPolygonUnion()).Run(convVehicle, new PolylinePathSource(convCircle), new SweptPathOptions { StepLength = 0.25 }), 0, 0) - expectedConv);
            // The 1e-9 slack lets equal errors pass; the finer step only has to be no worse.
            Check("convergence: halving the step reduces corner-cut error", fineErr <= coarseErr + 1e-9, $"coarse={coarseErr:R}, fine={fineErr:R}");
            Check("convergence: fine-step error is small (< 5 cm)", fineErr < 0.05);

            // Articulated tractor + semitrailer on an arc.
            double expectedTractor = Math.Sqrt(25 * 25 - 4 * 4);
            // expectedTractor uses only the tractor's 4 m tracking length: √(625 − 16) = √609 ≈
            // 24.68 m. The trailer radius has no closed form here, so it is checked only for
            // ordering and for settling.
            double rf = 25;
            // Outline and wheels are null because these runs read only poses.
            VehicleUnit tractor = new VehicleUnit(4, 0.3, null, null, "tractor");
            VehicleUnit trailer = new VehicleUnit(8, 0, null, null, "semitrailer");
            Vehicle artic = new Vehicle("artic", new List<VehicleUnit> { tractor, trailer }, 0);
            PolylinePathSource articPath = new PolylinePathSource(Circle(rf, 2.5, 0.01));
            SweptPathResult articResult = new SweptPathSimulator(new PassthroughPolygonUnion()).Run(artic, articPath, new SweptPathOptions { StepLength = 0.15 });
            double tractorRadius = RadiusOf(articResult, 0, 0);
            // Unit index 1 is the semitrailer, following the order of the list passed to Vehicle.
            double trailerRadius = RadiusOf(articResult, 1, 0);
            Check("artic: tractor rear radius ≈ √(Rf²−L0²)", Approx(tractorRadius, expectedTractor, 0.05), $"got {tractorRadius:R}, expected {expectedTractor:R}");
            Check("artic: trailer off-tracks MORE than tractor (rTrailer < rTractor < Rf)", trailerRadius < tractorRadius && tractorRadius < rf, $"trailer={trailerRadius:R}, tractor={tractorRadius:R}, Rf={rf}");
            double trailerEarlier = RadiusOf(articResult, 1, 40);
            // The trailer gets a 1 cm settle tolerance, looser than the rigid unit's 1 mm.
            Check("artic: trailer radius reaches a stable steady offset", Approx(trailerRadius, trailerEarlier, 0.01), $"last={trailerRadius:R}, -40={trailerEarlier:R}");

            // Initial seating: units start colinear on the path.
            VehicleUnit initTractor = new VehicleUnit(4, 0.3, null, null, "tractor");
            VehicleUnit initTrailer = new VehicleUnit(8, 0, null, null, "semitrailer");
            Vehicle initVehicle = new Vehicle("artic", new List<VehicleUnit> { initTractor, initTrailer }, 0);
            // On a straight 30 m path, any heading or y offset in the first steps can only come
            // from how the units were placed at the start.
            PolylinePathSource initPath = new PolylinePathSource(new List<Geometry.Point> { new Geometry.Point(0, 0), new Geometry.Point(30, 0) });
            SweptPathResult initResult = new SweptPathSimulator(new PassthroughPolygonUnion()).Run(initVehicle, initPath, new SweptPathOptions { StepLength = 0.5 });
            double maxHeading = 0;
            double maxLateral = 0;
            // Only the first six steps are inspected, or fewer if the run is shorter. The worst
            // heading and lateral offset are taken across every unit.
            int firstSteps = Math.Min(6, initResult.Poses.Count);
            for (int s = 0; s < firstSteps; s++) {
                foreach (VehiclePose pose in initResult.Poses[s]) {
                    maxHeading = Math.Max(maxHeading, Math.Abs(pose.Heading));
                    maxLateral = Math.Max(maxLateral, Math.Abs(pose.RearAxle.y));
                }
            }
            Check("init: no heading articulation in first steps", maxHeading < 1e-9, $"maxHeading={maxHeading:R}");
            Check("init: all units seated colinearly on the path (y=0)", maxLateral < 1e-9, $"maxLateral={maxLateral:R}");

            // Polygon union.
            Clipper2PolygonUnion union = new Clipper2PolygonUnion();
            // [0,1]×[0,1] and [0.5,1.5]×[0,1] overlap in a 0.5 × 1 strip, so the union area is 1 +
            // 1 − 0.5 = 1.5.
            Geometry.Curve sqA = Square(0, 0, 1, 1);
            Geometry.Curve sqB = Square(0.5, 0, 1.5, 1);
            double unionArea = NetArea(union.Union(new List<Geometry.Curve> { sqA, sqB }, 0));
            Check("union: two unit squares offset 0.5 → area 1.5", Approx(unionArea, 1.5, 0.001), $"got {unionArea:R}");
            // The second Union argument is the clearance. With δ = 0.1, a unit square gains a
            // strip of width 0.1 along its perimeter of 4, plus four quarter-circle corners that
            // together make one circle of radius 0.1.
            double inflatedArea = NetArea(union.Union(new List<Geometry.Curve> { Square(0, 0, 1, 1) }, 0.1));
            // 1 + 0.4 + π·0.01 ≈ 1.4314.
            double expectedInflated = 1 + 4 * 0.1 + Math.PI * 0.1 * 0.1;
            Check("union: clearance inflate grows the envelope (1 + Pδ + πδ²)", Approx(inflatedArea, expectedInflated, 0.02), $"got {inflatedArea:R}, expected {expectedInflated:R}");

            // Library JSON round-trip.
            Vehicle seed = VehicleLibrary.DesignVehicleSeeds()["SR"];
            // Tracking lengths and coupling offsets must match to 1e-12; outlines are compared
            // only by vertex count.
            Vehicle roundTrip = VehicleLibrary.FromJson(VehicleLibrary.ToJson(seed));
            Check("library: unit count round-trips", roundTrip.Units.Count == seed.Units.Count);
            // unitsMatch starts false when the counts differ, which also keeps the loop from
            // indexing past the shorter list.
            bool unitsMatch = roundTrip.Units.Count == seed.Units.Count;
            for (int u = 0; unitsMatch && u < seed.Units.Count; u++) {
                if (!Approx(roundTrip.Units[u].TrackingLength, seed.Units[u].TrackingLength, 1e-12)) unitsMatch = false;
                if (!Approx(roundTrip.Units[u].CouplingOffset, seed.Units[u].CouplingOffset, 1e-12)) unitsMatch = false;
                if (roundTrip.Units[u].BodyOutline.Count != seed.Units[u].BodyOutline.Count) unitsMatch = false;
            }
            Check("library: tracking lengths / outlines round-trip", unitsMatch);

            // Library file.
            string libraryJson = @"{ ""schemaVersion"":""1.0"", ""standard"":""DNIT"", ""lengthUnit"":""meters"",
                  ""vehicles"":[
                    { ""code"":""VP"", ""name"":""Passenger car"",
                      ""units"":[ { ""trackingLength"":3.4, ""bodyOutline"":[[-1,-1],[4,-1],[4,1],[-1,1]] } ] },
                    { ""code"":""SR"",
                      ""units"":[ { ""trackingLength"":4.0, ""couplingOffset"":0.2 }, { ""trackingLength"":8.0 } ] }
                  ] }";
            VehicleLibrary.VehicleCatalog catalog = VehicleLibrary.LoadLibrary(libraryJson);
            Check("library file: 2 vehicles parsed", catalog.Vehicles.Count == 2 && catalog.Codes.Count == 2);
            Check("library file: keyed by code", catalog.Vehicles.ContainsKey("VP") && catalog.Vehicles.ContainsKey("SR"));
            Check("library file: metadata read", catalog.Standard == "DNIT" && catalog.LengthUnit == "meters");
            Check("library file: SR has 2 units", catalog.Vehicles["SR"].Units.Count == 2);
            // This document's only unit has trackingLength 0. The check passes only if LoadLibrary
            // throws, and any exception type counts.
            bool rejected = false;
            try {
                VehicleLibrary.LoadLibrary(@"{ ""schemaVersion"":""1.0"", ""lengthUnit"":""meters"",
                            ""vehicles"":[ { ""code"":""X"", ""units"":[ { ""trackingLength"":0 } ] } ] }");
            } catch (Exception) {
                rejected = true;
            }
            Check("library file: trackingLength<=0 rejected", rejected);

            // Vehicle source (dimension dataset).
            string sourceJson = @"{ ""schemaVersion"":""1.0"", ""lengthUnit"":""metre"", ""vehicles"":[
                    { ""code"":""CO"", ""dataStatus"":""complete"", ""overall"":{""width"":2.6,""length"":9.1},
                      ""units"":[ { ""role"":""rigid"", ""width"":2.6, ""wheelbase"":6.1, ""frontOverhang"":1.2, ""rearOverhang"":1.8 } ] },
                    { ""code"":""VP"", ""dataStatus"":""incomplete"", ""overall"":{""width"":2.1,""length"":5.8},
                      ""units"":[ { ""role"":""rigid"", ""width"":2.1, ""wheelbase"":null, ""frontOverhang"":null, ""rearOverhang"":null } ] }
                  ] }";
            // CO's wheelbase 6.1 and overhangs of 1.2 front and 1.8 rear span x from −1.8 to 7.3,
            // a 9.1 m body that matches overall.length. VP has a null wheelbase and null
            // overhangs, so it must stay incomplete.
            VehicleSource.VehicleSourceCatalog source = VehicleSource.LoadSource(sourceJson);
            VehicleSource.VehicleSourceEntry co = source.ByCode("CO");
            Check("source: complete rigid derived", co != null && co.IsComplete && co.Vehicle != null);
            Check("source: L = wheelbase", co.Vehicle.Units[0].TrackingLength == 6.1);
            // Body length is the x extent of the outline, the same measure VehicleSource uses for
            // its overall-length check.
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            foreach (Geometry.Point p in co.Vehicle.Units[0].BodyOutline) {
                if (p.x < minX) minX = p.x;
                if (p.x > maxX) maxX = p.x;
            }
            double bodyLength = maxX - minX;
            Check("source: derived body length = overall 9.1", Approx(bodyLength, 9.1, 1e-9));
            VehicleSource.VehicleSourceEntry vp = source.ByCode("VP");
            Check("source: incomplete vehicle has null Vehicle", vp != null && !vp.IsComplete && vp.Vehicle == null);
            // VP also lacks rearOverhang, but only two of its missing names are asserted.
            Check("source: missing fields named", vp.MissingFields.Contains("units[0].wheelbase") && vp.MissingFields.Contains("units[0].frontOverhang"));

            // The tractor is not last, so it needs the kingpin offset and gets k = 0.3. The last
            // semitrailer takes L = 9.0 and k = 0. overall.length 16.8 is never compared, because
            // the length check applies only to single-unit vehicles.
            string articJson = @"{ ""schemaVersion"":""1.0"", ""lengthUnit"":""metre"", ""vehicles"":[
                    { ""code"":""SR"", ""dataStatus"":""complete"", ""overall"":{""width"":2.6,""length"":16.8},
                      ""units"":[
                        { ""role"":""tractor"", ""width"":2.6, ""wheelbase"":3.8, ""frontOverhang"":1.4, ""rearOverhang"":0.8, ""kingpinOffsetFromRearAxle"":0.3 },
                        { ""role"":""semitrailer"", ""width"":2.6, ""kingpinToRearAxle"":9.0, ""frontToKingpin"":1.5, ""rearOverhang"":3.0 }
                      ] } ] }";
            VehicleSource.VehicleSourceEntry sr = VehicleSource.LoadSource(articJson).ByCode("SR");
            Check("source: articulated complete (2 units)", sr.IsComplete && sr.Vehicle.Units.Count == 2);
            Check("source: tractor L=wheelbase, k=kingpinOffset", sr.Vehicle.Units[0].TrackingLength == 3.8 && sr.Vehicle.Units[0].CouplingOffset == 0.3);
            Check("source: semitrailer L=kingpinToRearAxle, k=0", sr.Vehicle.Units[1].TrackingLength == 9 && sr.Vehicle.Units[1].CouplingOffset == 0);
            bool mismatchRejected = false;
            try {
                // The unit dimensions are the same as CO's (a 9.1 m body), but overall.length is
                // 10.0. The 0.9 m gap exceeds the 0.05 m tolerance, so LoadSource must throw.
                VehicleSource.LoadSource(@"{ ""schemaVersion"":""1.0"", ""lengthUnit"":""metre"", ""vehicles"":[
                        { ""code"":""BAD"", ""overall"":{""width"":2.6,""length"":10.0},
                          ""units"":[ { ""role"":""rigid"", ""width"":2.6, ""wheelbase"":6.1, ""frontOverhang"":1.2, ""rearOverhang"":1.8 } ] } ] }");
            } catch (Exception) {
                mismatchRejected = true;
            }
            Check("source: body-length/overall-length mismatch rejected", mismatchRejected);

            // Assigned last, after every check has updated fail.
            allPassed = fail == 0;
            lines.Add($"---- {pass} passed, {fail} failed ----");
            return lines;
        }

        /// <summary>
        /// The tolerance is absolute and inclusive, with no relative scaling, so tol must suit the
        /// magnitude being compared.
        /// </summary>
        static bool Approx(double a, double b, double tol) => Math.Abs(a - b) <= tol;

        /// <summary>
        /// A single-unit vehicle with zero coupling and no outline or wheels.
        /// </summary>
        static Vehicle Rigid(double wheelbase) => new Vehicle("rigid", new List<VehicleUnit> { new VehicleUnit(wheelbase, 0, null, null, "rigid") }, 0);

        /// <summary>
        /// Samples the angles 0, dTheta, 2·dTheta and so on up to turns·2π. Accumulated
        /// floating-point error in t can keep or drop the final sample, so the exact endpoint is
        /// not guaranteed.
        /// </summary>
        static List<Geometry.Point> Circle(double r, double turns, double dTheta) {
            List<Geometry.Point> pts = new List<Geometry.Point>();
            double total = turns * 2 * Math.PI;
            for (double t = 0; t <= total; t += dTheta) pts.Add(new Geometry.Point(r * Math.Cos(t), r * Math.Sin(t)));
            return pts;
        }

        /// <summary>
        /// fromEnd counts steps back from the last pose; an index before the first step clamps to
        /// step 0. The result is the rear axle's distance from the origin.
        /// </summary>
        static double RadiusOf(SweptPathResult res, int unit, int fromEnd = 0) {
            int idx = res.Poses.Count - 1 - fromEnd;
            if (idx < 0) idx = 0;
            Geometry.Point p = res.Poses[idx][unit].RearAxle;
            return Math.Sqrt(p.x * p.x + p.y * p.y);
        }

        /// <summary>
        /// Sums each ring's SignedArea and takes the absolute value only at the end. The result
        /// therefore ignores the overall winding direction, while rings of opposite winding
        /// subtract from each other.
        /// </summary>
        static double NetArea(Geometry.Curve cv) {
            double sum = 0;
            foreach (Geometry.CurveElement ce in cv.CurveElements) sum += ce.SignedArea();
            return Math.Abs(sum);
        }

        /// <summary>
        /// Builds a single ring, counter-clockwise when x0 &lt; x1 and y0 &lt; y1, with the first
        /// vertex repeated at the end to close it. Every vertex passes 0 as the third AppendVertXYB
        /// argument.
        /// </summary>
        static Geometry.Curve Square(double x0, double y0, double x1, double y1) {
            Geometry.CurveElement ring = new Geometry.CurveElement();
            ring.AppendVertXYB(x0, y0, 0);
            ring.AppendVertXYB(x1, y0, 0);
            ring.AppendVertXYB(x1, y1, 0);
            ring.AppendVertXYB(x0, y1, 0);
            ring.AppendVertXYB(x0, y0, 0);
            Geometry.Curve curve = new Geometry.Curve();
            curve.AddCurveElement(ring);
            return curve;
        }
    }
}
