/*
 * Draws one direction arrow as a transient polyline and keeps it in step with a position and a
 * compass heading. The polyline is shown on screen but not added to the drawing database. ShowAt
 * replaces any earlier arrow and must run first. MoveTo and UpdateHeading change the shared static
 * state, redraw through Rebuild, and do nothing while no arrow is shown. Erase removes the arrow.
 */
using System;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.GraphicsInterface;
using Teigha.Runtime;
using Application = Teigha.ApplicationServices.Core.Application;

namespace ElbeRel
{
    public static class StreetViewArrow
    {
        const double ArrowLength = 10.0;
        const double ArrowHead = 3.0;
        const short ArrowColor = 2;

        /// <summary>
        /// State for the single arrow: _arrow is null whenever no transient is registered, and
        /// _visible gates MoveTo and UpdateHeading.
        /// </summary>
        static Point3d _anchor;
        static double _headingRadians;
        static Polyline _arrow;
        static bool _visible;

        public static void ShowAt(Point3d anchor)
        {
            EraseInternal();
            _anchor = anchor;
            // PI/2 points the arrow along +Y, the same result UpdateHeading(0) gives.
            _headingRadians = Math.PI / 2;

            _arrow = new Polyline();
            // Rebuild only moves existing vertices with SetPointAt, so all five placeholder
            // vertices must exist before the first redraw.
            for (int i = 0; i < 5; i++)
                _arrow.AddVertexAt(i, new Point2d(0, 0), 0, 0, 0);
            _arrow.ColorIndex = ArrowColor;
            _arrow.LineWeight = LineWeight.LineWeight030;

            TransientManager.CurrentTransientManager.AddTransient(
                _arrow, TransientDrawingMode.DirectShortTerm,
                128, new IntegerCollection());

            _visible = true;
            Rebuild();
        }

        public static void MoveTo(Point3d anchor)
        {
            if (!_visible) return;
            _anchor = anchor;

            Rebuild();
        }

        public static void UpdateHeading(double googleHeading)
        {
            if (!_visible) return;
            // Converts degrees clockwise from north into radians counterclockwise from +X: 90
            // gives 0 (along +X), and 180 gives -PI/2 (along -Y).
            _headingRadians = (90.0 - googleHeading) * Math.PI / 180.0;
            Rebuild();
        }

        static void Rebuild()
        {
            if (_arrow == null) return;

            // The shape points along +X with its tail at the origin. The path tip, barb, tip, barb
            // lets one open polyline draw both barbs.
            Point2d[] verts = {
                new Point2d(0, 0),
                new Point2d(ArrowLength, 0),
                new Point2d(ArrowLength - ArrowHead, ArrowHead * 0.25),
                new Point2d(ArrowLength, 0),
        new Point2d(ArrowLength - ArrowHead, -ArrowHead * 0.25),
    };

            double cosTheta = Math.Cos(_headingRadians);
            double sinTheta = Math.Sin(_headingRadians);
            // Each vertex is rotated about the origin, then shifted to the anchor, so the tail
            // stays on the anchor. With heading PI/2, tip (10,0) lands at anchor plus (0,10).
            for (int i = 0; i < verts.Length; i++)
            {
                double rx = verts[i].X * cosTheta - verts[i].Y * sinTheta;
                double ry = verts[i].X * sinTheta + verts[i].Y * cosTheta;
                _arrow.SetPointAt(i,
                    new Point2d(_anchor.X + rx, _anchor.Y + ry));
            }

            TransientManager.CurrentTransientManager.UpdateTransient(
                _arrow, new IntegerCollection());
            Application.DocumentManager.MdiActiveDocument?.Editor.UpdateScreen();
        }

        public static void Erase()
        {
            EraseInternal();
        }

        static void EraseInternal()
        {
            if (_arrow != null)
            {
                // Errors while removing or disposing are swallowed, so the state below is always
                // reset.
                try
                {
                    TransientManager.CurrentTransientManager.EraseTransient(
                        _arrow, new IntegerCollection());
                    _arrow.Dispose();
                }
                catch
                {
                }
                _arrow = null;
            }
            _visible = false;
        }

        static Point2d RotateAround(Point3d center, Point2d p, double radians)
        {
            double rdx = p.X - center.X;
            double rdy = p.Y - center.Y;
            double cosTheta = Math.Cos(radians);
            double sinTheta = Math.Sin(radians);
            return new Point2d(
           center.X + rdx * cosTheta - rdy * sinTheta,
                center.Y + rdx * sinTheta + rdy * cosTheta);
        }
    }
}
