using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Geometry.Alignment
{
    /// <summary>
    /// An ordered list of (station, value) breakpoints describing how an
    /// attribute varies along an alignment. Each breakpoint means the value
    /// is constant from its station up to (but not including) the next
    /// breakpoint's station.
    /// </summary>
    public class StationSeries
    {
        public struct Breakpoint
        {
            public double Station;
            public string Value;

            public Breakpoint(double station, string value)
            {
                Station = station;
                Value   = value;
            }
        }

        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        private readonly List<Breakpoint> _points = new List<Breakpoint>();

        public IReadOnlyList<Breakpoint> Breakpoints => _points;
        public int Count => _points.Count;

        public StationSeries AddBreakpoint(double station, string value,
                                           double prec = 1e-9)
        {
            // If a breakpoint with the same station exists, replace.
            for (int k = 0; k < _points.Count; k++)
            {
                if (Math.Abs(_points[k].Station - station) <= prec)
                {
                    _points[k] = new Breakpoint(station, value);
                    return this;
                }
                if (station < _points[k].Station)
                {
                    _points.Insert(k, new Breakpoint(station, value));
                    return this;
                }
            }
            _points.Add(new Breakpoint(station, value));
            return this;
        }

        /// <summary>Numeric overload — formats with InvariantCulture.</summary>
        public StationSeries AddBreakpoint(double station, double value)
        {
            return AddBreakpoint(station, value.ToString(Inv), prec: 1e-9);
        }

        public void Clear() => _points.Clear();

        /// <summary>
        /// Return the value that applies at the given station. Before-first
        /// returns empty string (no value). At or past-last returns the
        /// last value. `found` reports whether the station is covered.
        /// </summary>
        public string ValueAt(double station, out bool found)
        {
            found = false;
            if (_points.Count == 0) return "";
            if (station < _points[0].Station) return "";
            if (station >= _points[_points.Count - 1].Station)
            {
                found = true;
                return _points[_points.Count - 1].Value;
            }
            for (int k = 0; k < _points.Count - 1; k++)
            {
                if (station >= _points[k].Station && station < _points[k + 1].Station)
                {
                    found = true;
                    return _points[k].Value;
                }
            }
            return "";
        }

        public string ValueAt(double station)
        {
            bool f;
            return ValueAt(station, out f);
        }

        public double ValueAtDouble(double station)
        {
            string s;
            bool ok;
            s = ValueAt(station, out ok);
            double d;
            return ok && double.TryParse(s, NumberStyles.Float, Inv, out d) ? d : 0.0;
        }

        // ---------- CSV I/O -----------

        /// <summary>Parse a `station,value` CSV text value into a series.</summary>
        public static StationSeries FromCsv(object csvValue)
        {
            if (!CsvLookup.IsCsvText(csvValue, true))
                return null;

            string text = CsvLookup.ExtractDataString(csvValue);
            if (text == null) return null;

            var s = new StationSeries();
            string[] lines = text.Replace("\r\n", "\n").Trim().Split(
                new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string line in lines)
            {
                string[] f = line.Split(',');
                if (f.Length < 2) continue;
                double st;
                if (!double.TryParse(f[0].Trim(), NumberStyles.Float, Inv, out st))
                    continue;
                s.AddBreakpoint(st, f[1].Trim(), prec: 1e-9);
            }
            return s.Count > 0 ? s : null;
        }

        /// <summary>
        /// Serialise back to the `key,value\nkey,value\n...` form.
        /// </summary>
        public string ToCsv(string lineSep = "\n")
        {
            var sb = new StringBuilder();
            foreach (Breakpoint p in _points)
                sb.Append(p.Station.ToString(Inv)).Append(',').Append(p.Value)
                  .Append(lineSep);
            return sb.ToString();
        }

        /// <summary>Shallow copy — breakpoints are value structs.</summary>
        public StationSeries Clone()
        {
            var c = new StationSeries();
            c._points.AddRange(_points);
            return c;
        }
    }
}
