using System;
using System.Collections.Generic;
using P = Geometry.Point;
using Cur = Geometry.Curve;
using CE = Geometry.CurveElement;

namespace CapTrack
{
	/// <summary>
	/// Substepped, gauge-preserving swept-path kinematics for multi-unit vehicles on a path.
	/// Per step the units are processed in order: each unit's rear axle is pulled to exactly
	/// its own tracking length behind the leader point Q, its heading turned to look at Q,
	/// and the next unit's leader point is this unit's coupling point.
	///
	/// Body footprints live in each unit's local frame (rear-axle origin, heading 0 = +x)
	/// and are rigid-transformed per pose; the footprints of all poses are merged through
	/// the supplied <see cref="IPolygonUnion"/>.
	/// </summary>
	public sealed class SweptPathSimulator
	{
		private readonly IPolygonUnion _union;

		public SweptPathSimulator(IPolygonUnion union)
		{
			if (union == null)
				throw new ArgumentNullException("union");
			_union = union;
		}

		public SweptPathResult Run(Vehicle vehicle, IPathSource path, SweptPathOptions options)
		{
			if (vehicle == null)
				throw new ArgumentNullException("vehicle");
			if (path == null)
				throw new ArgumentNullException("path");
			options = options ?? new SweptPathOptions();
			int nU = vehicle.Units.Count;
			double step = ResolveStep(vehicle, options);
			int nSteps = Math.Max(1, (int)Math.Ceiling(path.Length / step));

			// init: Q = path start, theta0 = the path's departure heading; each unit's
			// coupling point becomes the next unit's leader point.
			P[] R = new P[nU];
			double[] theta = new double[nU];
			P[] coupleQ = new P[nU];
			PathSample start = path.SampleAt(0.0);
			P Q = new P(start.Position.x, start.Position.y);
			P tangent0 = V.Norm(start.Tangent);
			double theta0 = V.Angle(tangent0);
			for (int k = 0; k < nU; k++)
			{
				VehicleUnit u = vehicle.Units[k];
				R[k] = V.Sub(Q, V.Scale(tangent0, u.TrackingLength));
				theta[k] = theta0;
				coupleQ[k] = V.Add(R[k], V.Scale(V.Dir(theta[k]), u.CouplingOffset));
				Q = coupleQ[k];
			}

			List<IReadOnlyList<VehiclePose>> poses = new List<IReadOnlyList<VehiclePose>>();
			List<Cur> footprints = new List<Cur>();
			List<List<List<P>>> traces = new List<List<List<P>>>(nU); // [unit][axle][pose]
			for (int k = 0; k < nU; k++)
			{
				List<List<P>> perAxle = new List<List<P>>();
				for (int a = 0; a < vehicle.Units[k].AxlePoints.Count; a++)
					perAxle.Add(new List<P>());
				traces.Add(perAxle);
			}
			EmitPose(vehicle, R, theta, poses, footprints, traces);

			for (int s = 1; s <= nSteps; s++)
			{
				double pathPos = Math.Min(s * step, path.Length);
				P Qprev = path.SampleAt(pathPos).Position;
				for (int k = 0; k < nU; k++)
				{
					VehicleUnit u = vehicle.Units[k];
					// The rear axle sits exactly one tracking length behind Q along the
					// heading; aim the nose at Q.
					P back = V.Norm(V.Sub(R[k], Qprev));
					if (V.Len(back) < 1e-12)
						back = V.Dir(theta[k]);
					P newR = V.Add(Qprev, V.Scale(back, u.TrackingLength));
					theta[k] = V.Angle(V.Sub(Qprev, newR)); // minimal rotation, no jump guard
					R[k] = newR;
					coupleQ[k] = V.Add(R[k], V.Scale(V.Dir(theta[k]), u.CouplingOffset));
					Qprev = coupleQ[k];
				}
				EmitPose(vehicle, R, theta, poses, footprints, traces);
			}

			// trajectories: per unit per axle, in declared axle order
			Cur trajectories = new Cur();
			for (int k = 0; k < nU; k++)
			{
				VehicleUnit u = vehicle.Units[k];
				for (int a = 0; a < u.AxlePoints.Count; a++)
				{
					CE ce = new CE();
					foreach (P pt in traces[k][a])
						ce.AppendVertXYB(pt.x, pt.y, 0.0);
					if (ce.Vertices.Count < 2)
						continue;
					ce.Properties["Unit"] = u.Label;
					ce.Properties["Axle"] = a;
					trajectories.AddCurveElement(ce);
				}
			}

			Cur sweep = footprints.Count > 0
				? _union.Union(footprints, options.ClearanceInflate)
				: new Cur();

			return new SweptPathResult(trajectories, sweep, poses);
		}

		private static double ResolveStep(Vehicle vehicle, SweptPathOptions o)
		{
			double s = o.StepLength > 0.0 ? o.StepLength : vehicle.MinTrackingLength / 20.0;
			if (s < o.MinStepLength)
				s = o.MinStepLength;
			if (s > o.MaxStepLength)
				s = o.MaxStepLength;
			return s;
		}

		/// <summary>Body ring (vehicle-local) → world footprint at pose
		/// (rear axle, theta = heading): rotate then translate, applied once per pose to the
		/// untouched local ring.</summary>
		private static IReadOnlyList<P> TransformOutline(IReadOnlyList<P> local, P rearAxle, double theta)
		{
			List<P> world = new List<P>(local.Count);
			foreach (P p in local)
				world.Add(V.Add(rearAxle, V.Rotate(p, theta)));
			return world;
		}

		/// <summary>One element per unit footprint (closed ring, first vertex repeated
		/// when the outline is not already closed), unioned by the caller.</summary>
		private static Cur RingToCurve(IReadOnlyList<P> outline)
		{
			CE ce = new CE();
			foreach (P p in outline)
				ce.AppendVertXYB(p.x, p.y, 0.0);
			P first = outline[0];
			P last = outline[outline.Count - 1];
			if (first.x != last.x || first.y != last.y)
				ce.AppendVertXYB(first.x, first.y, 0.0);
			Cur ring = new Cur();
			ring.AddCurveElement(ce);
			return ring;
		}

		/// <summary>Computes the world footprints and axle positions for every unit at the
		/// current (R, theta) and appends one pose block.</summary>
		private static void EmitPose(Vehicle vehicle, P[] R, double[] theta, List<IReadOnlyList<VehiclePose>> poses, List<Cur> footprints, List<List<List<P>>> traces)
		{
			int nU = vehicle.Units.Count;
			VehiclePose[] block = new VehiclePose[nU];
			for (int k = 0; k < nU; k++)
			{
				VehicleUnit u = vehicle.Units[k];
				IReadOnlyList<P> world = TransformOutline(u.BodyOutline, R[k], theta[k]);
				block[k] = new VehiclePose(new P(R[k].x, R[k].y), theta[k], world);
				if (world.Count >= 3)
					footprints.Add(RingToCurve(world));
				for (int a = 0; a < u.AxlePoints.Count; a++)
					traces[k][a].Add(V.Add(R[k], V.Rotate(u.AxlePoints[a], theta[k])));
			}
			poses.Add(block);
		}
	}
}
