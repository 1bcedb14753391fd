using Geometry;

namespace ElbeRel.Core.Coordinates;

public interface ICadPointPicker
{
    // Interactive-command hook: prompts the user to pick a point.
    (double X, double Y)? PickPoint(string prompt);
}
