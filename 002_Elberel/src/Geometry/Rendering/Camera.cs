using System;
using System.Drawing;

namespace Geometry.Rendering
{
    /// <summary>
    /// 2D viewport camera: maps world (X,Y) to screen pixels with a uniform zoom scale
    /// (pixels per world unit) and a world-space center point. Screen Y is flipped so
    /// world-Y increases upward.
    /// </summary>
    public class Camera
    {
        public double WorldCenterX { get; set; } = 0;
        public double WorldCenterY { get; set; } = 0;
        public double Scale { get; set; } = 1.0; // pixels per world unit

        private int _viewportW = 100;
        private int _viewportH = 100;

        public int ViewportWidth => _viewportW;
        public int ViewportHeight => _viewportH;

        public void SetViewportSize(int width, int height)
        {
            _viewportW = Math.Max(1, width);
            _viewportH = Math.Max(1, height);
        }

        public PointF WorldToScreen(double wx, double wy)
        {
            float sx = (float)((wx - WorldCenterX) * Scale + _viewportW * 0.5);
            float sy = (float)(-(wy - WorldCenterY) * Scale + _viewportH * 0.5);
            return new PointF(sx, sy);
        }

        public void ScreenToWorld(int sx, int sy, out double wx, out double wy)
        {
            wx = (sx - _viewportW * 0.5) / Scale + WorldCenterX;
            wy = -(sy - _viewportH * 0.5) / Scale + WorldCenterY;
        }

        /// <summary>
        /// Converts a world-space length into screen pixels.
        /// </summary>
        public float WorldScalarToScreen(double wValue) => (float)(wValue * Scale);

        public void PanByScreenPixels(int dxScreen, int dyScreen)
        {
            WorldCenterX -= dxScreen / Scale;
            WorldCenterY += dyScreen / Scale;
        }

        public void ZoomBy(double factor, int pivotScreenX, int pivotScreenY)
        {
            if (factor <= 0) return;
            // World point under the pivot before zooming, to keep it fixed afterwards
            ScreenToWorld(pivotScreenX, pivotScreenY, out double pivotWx, out double pivotWy);
            double newScale = Scale * factor;
            if (newScale < 1e-12) newScale = 1e-12;
            if (newScale > 1e12) newScale = 1e12;
            Scale = newScale;
            // Re-anchor so the pivot world point stays under the same screen pixel
            PointF after = WorldToScreen(pivotWx, pivotWy);
            int dxScreen = pivotScreenX - (int)after.X;
            int dyScreen = pivotScreenY - (int)after.Y;
            PanByScreenPixels(dxScreen, dyScreen);
        }

        public void Fit(double xmin, double xmax, double ymin, double ymax, double margin = 0.05)
        {
            double wWidth = xmax - xmin;
            double wHeight = ymax - ymin;
            if (wWidth < 1e-12 && wHeight < 1e-12)
            {
                WorldCenterX = xmin;
                WorldCenterY = ymin;
                if (Scale < 1e-6) Scale = 1;
                return;
            }
            if (wWidth < 1e-12) wWidth = 1e-12;
            if (wHeight < 1e-12) wHeight = 1e-12;
            double mw = wWidth * margin;
            double mh = wHeight * margin;
            double sx = _viewportW / (wWidth + 2 * mw);
            double sy = _viewportH / (wHeight + 2 * mh);
            Scale = Math.Min(sx, sy);
            WorldCenterX = (xmin + xmax) * 0.5;
            WorldCenterY = (ymin + ymax) * 0.5;
        }
    }
}
