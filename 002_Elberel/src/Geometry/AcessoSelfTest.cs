/*
 * Runs a fixed sequence of pass/fail checks on acesso flows and returns one report line per check,
 * with a tally line first. The two-flow set built in the capjson section is reused by the mirror
 * section, so those two sections must stay in this order. The local Check helper shares the pass
 * and fail counters and the output list with Run. allPassed is true only when no check failed.
 */
namespace Geometry;

using Geometry.Alignment;

public static class AcessoSelfTest
{
    public static IReadOnlyList<string> Run(out bool allPassed)
    {
        var lines = new List<string>();
        int pass = 0, fail = 0;
        void Check(string name, bool ok, string detail = "")
        {
            if (ok) pass++; else fail++;
            lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}{(detail == "" ? "" : "  " + detail)}");
        }

        // ---- 1. junction + direction → cap geometry ----

        // A horizontal host through (0,0) along +X, angle = 0 (heading east).
        var eastJunction = new Point(50.0, 0.0);

        // North leg: OUT → tail at junction, tip at +Y.
        var out1 = new AcessoFlow(eastJunction, Math.PI / 2.0,
                                   AcessoDirection.Out, legLength: 15.0);
        // With angle π/2 and legLength 15, the far point is (50 + 15·cos 90°, 0 + 15·sin 90°) =
        // (50, 15). OUT puts the junction first; IN, below, puts it last.
        var oc = out1.ToCurveElement();
        Check("OUT: tail (V0) is the junction",
              Near(oc.Vertices[0].X, 50.0) && Near(oc.Vertices[0].Y, 0.0));
        Check("OUT: tip (V1) is far (50,15)",
              Near(oc.Vertices[1].X, 50.0) && Near(oc.Vertices[1].Y, 15.0));

        // Same cap, direction flipped: IN → tip at junction, tail far.
        var in1 = new AcessoFlow(eastJunction, Math.PI / 2.0,
                                  AcessoDirection.In, legLength: 15.0);
        var ic = in1.ToCurveElement();
        Check("IN: tip (V_last) is the junction",
              Near(ic.LastVertex.X, 50.0) && Near(ic.LastVertex.Y, 0.0));
        Check("IN: tail (V0) is far (50,15)",
              Near(ic.Vertices[0].X, 50.0) && Near(ic.Vertices[0].Y, 15.0));

        // ---- 2. CurveElement → AcessoFlow round-trip preserves the canonical fields ----
        var sample = new AcessoFlow(new Point(12.5, -3.0), 0.73, AcessoDirection.In, 18.0)
        {
            Name = "Rua A", Road = "Rua A", Highway = "residential",
            Oneway = "yes", Station = 1234.5
        };
        var ce = sample.ToCurveElement();
        // Rebuilds the flow from the element alone, so every field checked below must have
        // travelled through the element.
        var back = AcessoFlow.FromCurveElement(ce);
        Check("round-trip: not null", back != null);
        // If the result is null, only the single not-null FAIL is reported and the field checks
        // are neither run nor counted.
        if (back != null)
        {
            Check("round-trip: direction", back.Direction == AcessoDirection.In);
            Check("round-trip: junction", Near(back.Junction.x, 12.5) && Near(back.Junction.y, -3.0));
            Check("round-trip: angle", Near(back.Angle, 0.73),
                  back.Angle.ToString());
            Check("round-trip: legLength", Near(back.LegLength, 18.0));
            Check("round-trip: name", back.Name == "Rua A");
            Check("round-trip: station", Near(back.Station, 1234.5));
            Check("round-trip: oneway", back.Oneway == "yes");
        }

        // ---- 3. Flip(OUT→IN, IN→OUT) round-trip ----
        var fl = new AcessoFlow(new Point(0, 0), 0.0, AcessoDirection.Out, 10);
        fl.Flip();
        Check("flip: OUT→IN", fl.Direction == AcessoDirection.In);
        fl.Flip();
        Check("flip: IN→OUT", fl.Direction == AcessoDirection.Out);

        // ---- 4. Feeder fixture: horizontal host (0,0)→(100,0) with three crossing
        //          curves (T-junction, crossing-fwd, crossing-rev) + one near-parallel.
        var signalizadas = new MultiCurve();
        // The host lies on y = 0, so each station equals X. The T leg stops at y = 1 without
        // touching the host, so it can only be found through the 15-unit JunctionThreshold. With
        // no oneway tag it is expected to default to OUT.
        signalizadas.AddCurve(MakeCurve("T",
            new[] { 50.0, 30.0,  50.0, 1.0 }, oneway: null));          // perp-ish → "T" (OUT)
        signalizadas.AddCurve(MakeCurve("Xfwd",
            new[] { 30.0, -20.0,  30.0, 20.0 }, oneway: "yes"));        // fwd orig=(30,-20)→dest=(30,20); at (30,0)=OUT
        // oneway "-1" means travel runs against the drawn order (-20 to 20), so at the host the
        // expected direction is IN, the mirror of Xfwd.
        signalizadas.AddCurve(MakeCurve("Xrev",
            new[] { 70.0, -20.0,  70.0, 20.0 }, oneway: "-1"));         // at (70,0)=IN
        // Runs 0.5 above the host for most of its length. It is expected to be dropped and
        // reported in the Log, not to become a fourth acesso.
        signalizadas.AddCurve(MakeCurve("Par",
            new[] { 10.0, 0.5,   90.0, 0.5 }, oneway: null));           // near-parallel, dropped

        var feeded = AcessoFeeder.Feed(TestHost(), signalizadas,
            new AcessoFeederOptions { JunctionThreshold = 15.0, LegLength = 15.0 });
        Check("feeder: 3 acessos (parallel dropped)", feeded.Count == 3, $"got {feeded.Count}");

        // Sorted by station along the host.
        Check("feeder: sorted by station",
              feeded.Count == 3
              && feeded.Acessos[0].Station < feeded.Acessos[1].Station
              && feeded.Acessos[1].Station < feeded.Acessos[2].Station);

        // FindAt matches within 2 station units, so the T leg is found at x = 50 even if its
        // computed station is slightly off.
        var t = FindAt(feeded, 50.0);
        Check("feeder: T-junction found @50", t != null);
        Check("feeder: T two-way defaults OUT",
              t != null && t.Direction == AcessoDirection.Out);
        // The T leg leaves the host heading +Y.
        Check("feeder: T heads away (≈+90°)",
              t != null && Near(t.Angle, Math.PI / 2.0, 0.2), t == null ? "" : Deg(t.Angle));

        var fwd = FindAt(feeded, 30.0);
        Check("feeder: crossing fwd OUT (flows away)",
              fwd != null && fwd.Direction == AcessoDirection.Out);

        var rev = FindAt(feeded, 70.0);
        Check("feeder: crossing rev IN (flows toward)",
              rev != null && rev.Direction == AcessoDirection.In);

        // Near-parallel curves are dropped, and the drop is recorded in the Log.
        bool droppedLogged = false;
        // Any log entry containing "near-parallel" counts. The whole Log is attached as detail, so
        // a failure shows what was recorded.
        foreach (var l in feeded.Log)
            if (l.Contains("near-parallel")) droppedLogged = true;
        Check("feeder: parallel road logged, not silent", droppedLogged,
              string.Join(" / ", feeded.Log));

        // ---- 5. AcessoSet I/O: capjson round-trip ----
        var aset = new AcessoSet();
        aset.Add(new AcessoFlow(new Point(10, 0), Math.PI / 2.0, AcessoDirection.Out, 12)
        { Name = "Acesso 1", Station = 10.0 });
        aset.Add(new AcessoFlow(new Point(60, 0), -Math.PI / 2.0, AcessoDirection.In, 12)
        { Name = "Acesso 2", Station = 60.0 });

        var txt = aset.ToCapJson(pretty: false);
        var setBack = AcessoSet.FromCapJson(txt);
        Check("set: capjson round-trip count", setBack.Count == 2, $"got {setBack.Count}");
        Check("set: round-trip preserves direction",
              setBack.Count == 2
              && setBack.Acessos[0].Direction == AcessoDirection.Out
              && setBack.Acessos[1].Direction == AcessoDirection.In);
        Check("set: round-trip preserves name",
              setBack.Count == 2 && setBack.Acessos[1].Name == "Acesso 2");

        // ---- 6. MirrorToEixo writes 'Acesso' point series idempotently ----
        var props = new Geometry.Alignment.EixoProperties();
        // The pre-existing linear series shows that mirroring adds only point data and leaves
        // Series at one entry.
        props.Set("VelocidadeDiretriz", 0, "100");    // pre-existing LINEAR series
        aset.MirrorToEixo(props);                     // adds 'Acesso' POINT series
        // Linear series untouched.
        Check("mirror: linear prop untouched", props.Series.Count == 1);
        // 'Acesso' point series has 2 pins.
        Check("mirror: 'Acesso' point series has 2 pins",
              props.GetPointSeries("Acesso")?.Count == 2);
        // Idempotent — re-mirror produces the same count.
        aset.MirrorToEixo(props);
        // A second mirror of the same two flows must still give two pins, so the 'Acesso' pins are
        // expected to be replaced, not appended.
        Check("mirror: idempotent (still 2 pins)",
              props.GetPointSeries("Acesso")?.Count == 2);

        allPassed = fail == 0;
        // Inserted at index 0 after every check has run, so the tally comes first and counts them
        // all.
        lines.Insert(0, $"AcessoSelfTest: {pass} passed, {fail} failed");
        return lines;
    }

    /// <summary>
    /// Strict comparison against an absolute tolerance. The default 1e-6 suits exact coordinates;
    /// the T heading check passes 0.2 rad, about 11.5°.
    /// </summary>
    internal static bool Near(double a, double b, double tol = 1e-6) =>
        Math.Abs(a - b) < tol;

    // Host from (0,0) to (100,0), heading +X.
    internal static CurveElement TestHost()
    {
        // Two vertices with bulge 0 make one straight 100-unit segment from (0,0) to (100,0).
        var h = new CurveElement();
        h.AppendVertXYB(0, 0, 0);
        h.AppendVertXYB(100, 0, 0);
        return h;
    }

    internal static Curve MakeCurve(string name, double[] xy, string? oneway)
    {
        var c = new Curve();
        c.Properties["name"] = name;
        c.Properties["highway"] = "residential";
        // A null oneway leaves the key absent rather than storing null. The T and Par fixtures
        // rely on this for untagged roads.
        if (oneway != null) c.Properties["oneway"] = oneway;
        var el = new CurveElement();
        // Reads xy as x,y pairs. The k + 1 < Length bound drops an odd trailing value, and bulge 0
        // keeps every segment straight.
        for (int k = 0; k + 1 < xy.Length; k += 2)
            el.AppendVertXYB(xy[k], xy[k + 1], 0);
        c.AddCurveElement(el);
        return c;
    }

    internal static AcessoFlow? FindAt(AcessoFeederResult r, double station)
    {
        // Returns the first acesso within 2 units of the station, or null when none is that close.
        foreach (var a in r.Acessos)
            if (Math.Abs(a.Station - station) < 2.0) return a;
        return null;
    }

    /// <summary>
    /// Converts radians to whole degrees for failure details, e.g. π/2 → "90°".
    /// </summary>
    internal static string Deg(double r) => (r * 180.0 / Math.PI).ToString("0") + "°";
}
