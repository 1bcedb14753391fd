using System;
using System.Collections.Generic;
using P = Geometry.Point;

namespace CapTrack
{
	/// <summary>Position and unit tangent of a path at a station.</summary>
	public sealed class PathSample
	{
		public P Position { get; }
		public P Tangent { get; }
		public PathSample(P position, P tangent) { Position = position; Tangent = tangent; }
	}

	/// <summary>Step control of the simulation (metres). StepLength 0 = MinTrackingLength / 20,
	/// clamped to [MinStepLength, MaxStepLength]; ClearanceInflate grows the envelope.</summary>
	public sealed class SweptPathOptions
	{
		public double StepLength { get; set; }
		public double MinStepLength { get; set; } = 0.01;
		public double MaxStepLength { get; set; } = 1.0;
		public double ClearanceInflate { get; set; }
	}

	/// <summary>Wheel traces (one element per unit axle point), the swept envelope and every pose block.</summary>
	public sealed class SweptPathResult
	{
		public Geometry.Curve WheelPaths { get; }
		public Geometry.Curve Envelope { get; }
		public IReadOnlyList<IReadOnlyList<VehiclePose>> Poses { get; }

		public SweptPathResult(Geometry.Curve wheelPaths, Geometry.Curve envelope, List<IReadOnlyList<VehiclePose>> poses)
		{
			WheelPaths = wheelPaths;
			Envelope = envelope;
			Poses = poses;
		}
	}

	/// <summary>A polyline path sampled by station (arc length from its first point).</summary>
	public sealed class PolylinePathSource : IPathSource
	{
		private readonly List<P> _pts = new List<P>();
		private readonly List<double> _cum = new List<double>();

		public PolylinePathSource(List<P> points)
		{
			foreach (P p in points ?? new List<P>())
			{
				if (_pts.Count > 0 && V.Len(V.Sub(p, _pts[_pts.Count - 1])) < 1e-12) continue;
				_cum.Add(_pts.Count == 0 ? 0.0 : _cum[_cum.Count - 1] + V.Len(V.Sub(p, _pts[_pts.Count - 1])));
				_pts.Add(p);
			}
			if (_pts.Count < 2) throw new ArgumentException("A path needs two distinct points.", "points");
		}

		public double Length => _cum[_cum.Count - 1];

		public PathSample SampleAt(double station)
		{
			double s = Math.Max(0.0, Math.Min(station, Length));
			int i = _cum.BinarySearch(s);
			if (i < 0) i = ~i - 1;
			if (i >= _pts.Count - 1) i = _pts.Count - 2;
			P a = _pts[i], b = _pts[i + 1];
			double seg = _cum[i + 1] - _cum[i];
			P dir = V.Scale(V.Sub(b, a), 1.0 / seg);
			return new PathSample(V.Add(a, V.Scale(dir, s - _cum[i])), dir);
		}
	}

	/// <summary>Returns the parts as they are (no boolean union), for kinematic-only runs.</summary>
	public sealed class PassthroughPolygonUnion : IPolygonUnion
	{
		public Geometry.Curve Union(IEnumerable<Geometry.Curve> parts, double inflate = 0d)
		{
			var result = new Geometry.Curve();
			if (parts != null)
				foreach (Geometry.Curve c in parts)
					if (c != null)
						foreach (Geometry.CurveElement ce in c.CurveElements) result.AddCurveElement(ce);
			return result;
		}
	}

	/// <summary>2D vector helpers on Geometry.Point (x, y).</summary>
	public static class V
	{
		public static P Add(P a, P b) => new P(a.x + b.x, a.y + b.y);
		public static P Sub(P a, P b) => new P(a.x - b.x, a.y - b.y);
		public static P Scale(P a, double k) => new P(a.x * k, a.y * k);
		public static double Len(P a) => Math.Sqrt(a.x * a.x + a.y * a.y);
		public static P Norm(P a) { double l = Len(a); return l < 1e-12 ? new P(0, 0) : new P(a.x / l, a.y / l); }
		public static double Angle(P a) => Math.Atan2(a.y, a.x);
		public static P Dir(double angle) => new P(Math.Cos(angle), Math.Sin(angle));
		public static P Rotate(P a, double angle)
		{
			double c = Math.Cos(angle), s = Math.Sin(angle);
			return new P(a.x * c - a.y * s, a.x * s + a.y * c);
		}
	}
}
