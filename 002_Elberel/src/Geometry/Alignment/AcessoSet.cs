using System.Collections.Generic;

namespace Geometry.Alignment
{
    /// <summary>Os acessos de um eixo, com leitura/gravação CAP-JSON e espelho como série pontual "Acesso".</summary>
    public class AcessoSet
    {
        internal const string PointSeriesName = "Acesso";

        public List<AcessoFlow> Acessos { get; } = new List<AcessoFlow>();

        public int Count => Acessos.Count;

        public void Add(AcessoFlow flow)
        {
            if (flow != null) Acessos.Add(flow);
        }

        /// <summary>Uma Curve com um traço por acesso.</summary>
        public Curve ToCurve()
        {
            var cv = new Curve();
            foreach (AcessoFlow f in Acessos) cv.AddCurveElement(f.ToCurveElement());
            return cv;
        }

        public string ToCapJson(bool pretty = true) => ToCurve().ToCapJson(pretty);

        /// <summary>Lê o CAP-JSON de <see cref="ToCapJson"/>; elementos que não são acessos são ignorados.</summary>
        public static AcessoSet FromCapJson(string json)
        {
            var set = new AcessoSet();
            var cv = new Curve();
            if (!cv.FromCapJson(json)) return set;
            foreach (CurveElement ce in cv.CurveElements) set.Add(AcessoFlow.FromCurveElement(ce));
            return set;
        }

        /// <summary>Substitui a série pontual "Acesso" do eixo por um marco por acesso; as séries lineares ficam.</summary>
        public void MirrorToEixo(EixoProperties eixo)
        {
            if (eixo == null) return;
            var series = new StationSeries();
            foreach (AcessoFlow f in Acessos)
                series.AddBreakpoint(f.Station, string.IsNullOrEmpty(f.Name) ? f.Direction.ToString() : f.Name + " (" + f.Direction + ")");
            eixo.Points[PointSeriesName] = series;
        }
    }
}
