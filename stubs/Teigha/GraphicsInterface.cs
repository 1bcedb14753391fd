// Stand-in for the ARES (Teigha) .NET API: Teigha.GraphicsInterface (transient graphics are only recorded).
using System.Collections.Generic;
using Teigha.Geometry;

namespace Teigha.GraphicsInterface
{
    /// <summary>Anything that can be drawn; base of every database object.</summary>
    public abstract class Drawable { }

    public enum TransientDrawingMode { DirectShortTerm, DirectTopmost, Highlight, Main }

    /// <summary>Keeps the list of transient drawables shown over the drawing.</summary>
    public sealed class TransientManager
    {
        public static TransientManager CurrentTransientManager { get; } = new TransientManager();

        /// <summary>The drawables currently shown (stand-in: read by the host and tests).</summary>
        public List<Drawable> Transients { get; } = new List<Drawable>();

        public bool AddTransient(Drawable d, TransientDrawingMode mode, int subDrawingMode, IntegerCollection viewportNumbers)
        {
            if (!Transients.Contains(d)) Transients.Add(d);
            return true;
        }

        public void UpdateTransient(Drawable d, IntegerCollection viewportNumbers) { }

        public bool EraseTransient(Drawable d, IntegerCollection viewportNumbers) => Transients.Remove(d);
    }
}
