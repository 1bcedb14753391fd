using System.Collections.Generic;
using System.Linq;
using P = Geometry.Point;

namespace CapTrack
{
	/// <summary>A vehicle: its units in towing order (unit 0 leads) and the steer-axle-to-front distance.</summary>
	public sealed class Vehicle
	{
		public string Name { get; }
		public IReadOnlyList<VehicleUnit> Units { get; }
		public double SteerAxleToFront { get; }

		public Vehicle(string name, List<VehicleUnit> units, double steerAxleToFront)
		{
			Name = name;
			Units = units ?? new List<VehicleUnit>();
			SteerAxleToFront = steerAxleToFront;
		}

		/// <summary>Shortest tracking length of the units (sets the automatic step).</summary>
		public double MinTrackingLength => Units.Count == 0 ? 0.0 : Units.Min(u => u.TrackingLength);
	}

	/// <summary>One rigid unit in its local frame (rear-axle origin, heading 0 = +x): tracking length
	/// (rear axle to leader point), coupling offset (rear axle to the next unit's leader), body ring
	/// and wheel points.</summary>
	public sealed class VehicleUnit
	{
		public double TrackingLength { get; }
		public double CouplingOffset { get; }
		public IReadOnlyList<P> BodyOutline { get; }
		public IReadOnlyList<P> AxlePoints { get; }
		public string Label { get; }

		public VehicleUnit(double trackingLength, double couplingOffset, IReadOnlyList<P> bodyOutline, IReadOnlyList<P> axlePoints, string label)
		{
			TrackingLength = trackingLength;
			CouplingOffset = couplingOffset;
			BodyOutline = bodyOutline ?? new List<P>();
			AxlePoints = axlePoints ?? new List<P>();
			Label = label;
		}
	}

	/// <summary>One unit at one step: rear axle, heading (radians) and the world body ring.</summary>
	public sealed class VehiclePose
	{
		public P RearAxle { get; }
		public double Heading { get; }
		public IReadOnlyList<P> Outline { get; }

		public VehiclePose(P rearAxle, double heading, IReadOnlyList<P> outline)
		{
			RearAxle = rearAxle;
			Heading = heading;
			Outline = outline;
		}
	}
}
