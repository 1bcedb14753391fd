using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace ElbeRel.CapBoxes
{
    /// <summary>
    /// Phase 1 (CV) and Phase 3 (refine) of the Cap-box-detection pipeline.
    /// No ML dependency — pure C# + System.Drawing on .NET 8.
    /// </summary>
    public static class CapBoxesCv
    {
        /// <summary>
        /// A box detected in a CAP card image, with its normalized position in
        /// [0,1] coordinates (relative to the source image's width/height).
        /// All CAP documents (CAP file + cards) live in this normalized space.
        /// </summary>
        public sealed class Box
        {
            public string Id;
            // Normalized 0..1 rectangle. X/Y = top-left corner, Width/Height = full size.
            public double X, Y, Width, Height;
            public string Role;   // optional hint
            public string Text;   // optional text
        }

        public sealed class Document
        {
            public double CanvasWidth = 1.0;   // normalized canvas is always 1.0
            public double CanvasHeight;        // = source height / width
            public List<Box> Boxes = new List<Box>();
        }

        private struct Rect { public int X, Y, W, H, Area; }

        public enum BoxMode
        {
            /// <summary>Emit one box per connected component (raw blobs).</summary>
            RawBlobs,
            /// <summary>Group blobs into horizontal table rows (CAP cards).</summary>
            RowGrouped,
            /// <summary>
            /// Cluster by spatial proximity (single-linkage). Diagrams: boxes
            /// stacked in a column end up with one broad bounding box, while
            /// distant rows stay separate.
            /// </summary>
            Grouped,
        }

        /// <summary>
        /// Phase 1: detect blobs and cluster them per <paramref name="mode"/>.
        /// </summary>
        public static Document Measure(string imagePath, BoxMode mode,
            int thresh = 150, int borderRing = 2, int minArea = 20,
            double frameCoverFrac = 0.9, double rowOverlapFrac = 0.4,
            double tolerance = 0.4)
        {
            int w, h;
            bool[] fg = LoadForeground(imagePath, thresh, borderRing, out w, out h);
            List<Rect> comps = DetectComponents(fg, w, h, minArea, frameCoverFrac);

            var doc = new Document { CanvasWidth = 1.0, CanvasHeight = Round((double)h / w) };
            switch (mode)
            {
                case BoxMode.RawBlobs:
                    // Stable order: top-to-bottom, then left-to-right.
                    comps.Sort((a, b) => a.Y != b.Y ? a.Y.CompareTo(b.Y) : a.X.CompareTo(b.X));
                    int i0 = 1;
                    foreach (var r in comps)
                        doc.Boxes.Add(MakeBox("box" + (i0++), r, null, null, w, h));
                    break;
                case BoxMode.Grouped:
                    List<Rect> groups = GroupByProximity(comps, tolerance);
                    int i1 = 1;
                    foreach (var r in groups)
                        doc.Boxes.Add(MakeBox("grp" + (i1++), r, null, null, w, h));
                    break;
                default:
                    List<Rect> rows = GroupRows(comps, rowOverlapFrac);
                    int i2 = 1;
                    foreach (var r in rows)
                        doc.Boxes.Add(MakeBox("line" + (i2++), r, null, null, w, h));
                    break;
            }
            return doc;
        }

        /// <summary>
        /// Phase 3: given approximate AI-guessed boxes (in normalized
        /// coordinates), take padded regions around them and return refined
        /// boxes: the merged extent of the detected components whose centers
        /// fall inside the padded approximation. A guess with no such
        /// component is kept as it is.
        ///
        /// <paramref name="margin"/> grows each supplied box by a uniform
        /// fraction-of-size on all four sides before re-detection.
        /// </summary>
        public static Document Refine(string imagePath, IEnumerable<Box> aiBoxes,
            double margin = 0.05, int thresh = 150, int borderRing = 2,
            int minArea = 20, double frameCoverFrac = 0.9)
        {
            int w, h;
            bool[] fg = LoadForeground(imagePath, thresh, borderRing, out w, out h);
            List<Rect> comps = DetectComponents(fg, w, h, minArea, frameCoverFrac);

            var doc = new Document { CanvasWidth = 1.0, CanvasHeight = Round((double)h / w) };

            foreach (Box ai in aiBoxes)
            {
                // Approx extent in pixels, padded by `margin` of its size.
                double ax0 = (ai.X - margin * ai.Width) * w;
                double ay0 = (ai.Y - margin * ai.Height) * h;
                double ax1 = (ai.X + ai.Width + margin * ai.Width) * w;
                double ay1 = (ai.Y + ai.Height + margin * ai.Height) * h;

                var inside = new List<Rect>();
                foreach (var r in comps)
                {
                    double cx = r.X + r.W / 2.0, cy = r.Y + r.H / 2.0;
                    if (cx >= ax0 && cx <= ax1 && cy >= ay0 && cy <= ay1) inside.Add(r);
                }
                if (inside.Count == 0)
                {
                    // Keep the AI guess as-is.
                    doc.Boxes.Add(new Box { Id = ai.Id, Role = ai.Role, Text = ai.Text,
                        X = Round(ai.X), Y = Round(ai.Y), Width = Round(ai.Width), Height = Round(ai.Height) });
                    continue;
                }
                Rect merged = Merge(inside);
                doc.Boxes.Add(MakeBox(ai.Id, merged, ai.Role, ai.Text, w, h));
            }
            return doc;
        }

        /// <summary>Serialize the document to a small JSON string (no library dep).</summary>
        public static string ToJson(Document d)
        {
            var sb = new StringBuilder();
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            sb.Append("{\n  \"canvas\": { \"width\": ").Append(d.CanvasWidth.ToString(inv))
              .Append(", \"height\": ").Append(d.CanvasHeight.ToString(inv)).Append(" },\n  \"boxes\": [\n");
            for (int i = 0; i < d.Boxes.Count; i++)
            {
                var b = d.Boxes[i];
                sb.Append("    { \"id\": \"").Append(JsonEscape(b.Id)).Append("\", ")
                  .Append("\"x\": ").Append(b.X.ToString(inv)).Append(", ")
                  .Append("\"y\": ").Append(b.Y.ToString(inv)).Append(", ")
                  .Append("\"width\": ").Append(b.Width.ToString(inv)).Append(", ")
                  .Append("\"height\": ").Append(b.Height.ToString(inv));
                if (b.Role != null) sb.Append(", \"role\": \"").Append(JsonEscape(b.Role)).Append("\"");
                if (b.Text != null) sb.Append(", \"text\": \"").Append(JsonEscape(b.Text)).Append("\"");
                sb.Append(" }").Append(i < d.Boxes.Count - 1 ? "," : "").Append('\n');
            }
            sb.Append("  ]\n}");
            return sb.ToString();
        }

        private static string JsonEscape(string s)
        {
            if (s == null) return s;
            var sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Convert a normalized box back into the absolute pixel rectangle for
        /// the given image dimensions.
        /// </summary>
        public static Rectangle ToPixelRect(Box b, int imageWidth, int imageHeight)
        {
            int x = (int)Math.Round(b.X * imageWidth);
            int y = (int)Math.Round(b.Y * imageHeight);
            int width = (int)Math.Round(b.Width * imageWidth);
            int height = (int)Math.Round(b.Height * imageHeight);
            return new Rectangle(x, y, width, height);
        }

        private static Box MakeBox(string id, Rect r, string role, string text, int w, int h)
        {
            return new Box {
                Id = id, Role = role, Text = text,
                X = Round((double)r.X / w), Y = Round((double)r.Y / h),
                Width = Round((double)r.W / w), Height = Round((double)r.H / h),
            };
        }

        /// <summary>
        /// Contract: <paramref name="g"/> must be non-empty (<c>.Min()</c>/<c>.Max()</c> throw <c>InvalidOperationException</c> on empty).
        /// </summary>
        private static Rect Merge(List<Rect> g)
        {
            int x0 = g.Min(r => r.X), y0 = g.Min(r => r.Y);
            int x1 = g.Max(r => r.X + r.W), y1 = g.Max(r => r.Y + r.H);
            return new Rect { X = x0, Y = y0, W = x1 - x0, H = y1 - y0 };
        }

        private static double Round(double v) => Math.Round(v, 4);

        /// <summary>Group components into horizontal rows; merge each row's bbox.</summary>
        private static List<Rect> GroupRows(List<Rect> comps, double rowOverlapFrac)
        {
            var sorted = comps.OrderBy(c => c.Y).ToList();
            var rows = new List<List<Rect>>();
            foreach (var c in sorted)
            {
                int y0 = c.Y, y1 = c.Y + c.H;
                bool placed = false;
                foreach (var row in rows)
                {
                    int ry0 = row.Min(r => r.Y), ry1 = row.Max(r => r.Y + r.H);
                    if (Math.Min(y1, ry1) - Math.Max(y0, ry0) > rowOverlapFrac * c.H)
                    { row.Add(c); placed = true; break; }
                }
                if (!placed) rows.Add(new List<Rect> { c });
            }
            rows.Sort((a, b) => a.Min(r => r.Y).CompareTo(b.Min(r => r.Y)));
            // Every row holds at least its seed rect, so Merge never sees an empty list.
            return rows.Select(Merge).ToList();
        }

        /// <summary>
        /// Single-linkage proximity clustering: two rects are in the same group
        /// iff they are connected through a chain of pairs each with x-gap
        /// and y-gap both ≤ <c>tolerance × median(heights)</c>.
        /// Negative gaps (i.e. boxes overlapping horizontally or vertically)
        /// are clamped to zero. Result: one bounding box per cluster, sorted
        /// top-to-bottom (left-to-right on ties).
        /// </summary>
        private static List<Rect> GroupByProximity(List<Rect> comps, double tolerance)
        {
            int n = comps.Count;
            if (n == 0) return new List<Rect>();

            var heights = comps.Select(c => c.H).OrderBy(v => v).ToList();
            double yMedian = heights[heights.Count / 2];
            if (yMedian <= 0) yMedian = 1.0;
            double thr = tolerance * yMedian;

            int[] p = Enumerable.Range(0, n).ToArray();
            void Union(int a, int b)
            {
                int ra = FindS(a), rb = FindS(b);
                if (ra != rb) p[Math.Max(ra, rb)] = Math.Min(ra, rb);
            }
            int FindS(int x)
            {
                while (p[x] != x) { p[x] = p[p[x]]; x = p[x]; }
                return x;
            }

            for (int i = 0; i < n; i++)
            {
                var a = comps[i];
                for (int j = i + 1; j < n; j++)
                {
                    var c = comps[j];
                    double gapX = IntervalGap(a.X, a.X + a.W, c.X, c.X + c.W);
                    double gapY = IntervalGap(a.Y, a.Y + a.H, c.Y, c.Y + c.H);
                    if (gapX <= thr && gapY <= thr) Union(i, j);
                }
            }

            // Collect clusters; merge each into one bounding rect.
            var buckets = new Dictionary<int, List<Rect>>();
            for (int i = 0; i < n; i++)
            {
                int r = FindS(i);
                if (!buckets.TryGetValue(r, out var bucket)) { bucket = new List<Rect>(); buckets[r] = bucket; }
                bucket.Add(comps[i]);
            }
            var result = buckets.Values.Select(Merge).ToList();
            result.Sort((a, b) => a.Y != b.Y ? a.Y.CompareTo(b.Y) : a.X.CompareTo(b.X));
            return result;
        }

        /// <summary>
        /// Edge-to-edge 1-D gap: 0 if the intervals overlap or touch,
        /// else the distance between the nearer edges.
        /// </summary>
        private static double IntervalGap(int a0, int a1, int b0, int b1)
        {
            if (a0 <= b1 && b0 <= a1) return 0;
            return a0 > b1 ? a0 - b1 : b0 - a1;
        }

        // ----------------------- foreground + components -----------------------

        private static bool[] LoadForeground(string path, int thresh, int ring, out int w, out int h)
        {
            using (var bitmap = new Bitmap(path))
            {
                w = bitmap.Width; h = bitmap.Height;
                bool[] fg = new bool[w * h];
                var rect = new Rectangle(0, 0, w, h);
                BitmapData bd = bitmap.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                try
                {
                    int stride = bd.Stride;
                    byte[] row = new byte[stride];
                    IntPtr p = bd.Scan0;
                    for (int y = 0; y < h; y++)
                    {
                        Marshal.Copy(p + y * stride, row, 0, stride);
                        for (int x = 0; x < w; x++)
                        {
                            int o = x * 3; // BGR
                            int lum = (row[o + 2] * 299 + row[o + 1] * 587 + row[o] * 114) / 1000;
                            bool inside = lum > thresh;
                            if (x < ring || x >= w - ring || y < ring || y >= h - ring) inside = false;
                            fg[y * w + x] = inside;
                        }
                    }
                }
                finally { bitmap.UnlockBits(bd); }
                return fg;
            }
        }

        // One blob per connected component; drops tiny ones and whole-frame frames.
        private static List<Rect> DetectComponents(bool[] fg, int w, int h, int minArea, double frameCoverFrac)
        {
            int[] lab = new int[w * h];
            var parent = new List<int> { 0 };
            int next = 1;
            int[] dy = { 0, -1, -1, -1 };
            int[] dx = { -1, -1, 0, 1 };
            var nlab = new List<int>(4);

            // DSU helpers (path-halving).
            int Find(int a)
            {
                while (parent[a] != a) { parent[a] = parent[parent[a]]; a = parent[a]; }
                return a;
            }
            void Union(int a, int b)
            {
                int ra = Find(a), rb = Find(b);
                if (ra != rb) parent[Math.Max(ra, rb)] = Math.Min(ra, rb);
            }

            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    if (!fg[y * w + x]) continue;
                    nlab.Clear();
                    for (int i = 0; i < 4; i++)
                    {
                        int ny = y + dy[i], nx = x + dx[i];
                        if (ny < 0 || ny >= h || nx < 0 || nx >= w) continue;
                        int v = lab[ny * w + nx];
                        if (v > 0) nlab.Add(v);
                    }
                    if (nlab.Count == 0)
                    {
                        lab[y * w + x] = next;
                        parent.Add(next);
                        next++;
                    }
                    else
                    {
                        int m = nlab.Min();
                        lab[y * w + x] = m;
                        foreach (int q in nlab) Union(m, q);
                    }
                }

            // Collect per-component bounding boxes.
            var gx0 = new Dictionary<int, int>(); var gy0 = new Dictionary<int, int>();
            var gx1 = new Dictionary<int, int>(); var gy1 = new Dictionary<int, int>();
            var garea = new Dictionary<int, int>();
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int l = lab[y * w + x];
                    if (l == 0) continue;
                    int r = Find(l);
                    if (!garea.ContainsKey(r))
                    {
                        gx0[r] = x; gy0[r] = y; gx1[r] = x; gy1[r] = y; garea[r] = 0;
                    }
                    if (x < gx0[r]) gx0[r] = x; if (y < gy0[r]) gy0[r] = y;
                    if (x > gx1[r]) gx1[r] = x; if (y > gy1[r]) gy1[r] = y;
                    garea[r]++;
                }

            var comps = new List<Rect>();
            foreach (int r in garea.Keys)
            {
                if (garea[r] < minArea) continue;
                int W = gx1[r] - gx0[r] + 1, H = gy1[r] - gy0[r] + 1;
                if (W >= frameCoverFrac * w && H >= frameCoverFrac * h) continue; // image frame
                comps.Add(new Rect { X = gx0[r], Y = gy0[r], W = W, H = H, Area = garea[r] });
            }
            return comps;
        }
    }
}
