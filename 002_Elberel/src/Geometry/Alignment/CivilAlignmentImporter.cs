using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Geometry.Alignment;

/// <summary>
/// Velocidade diretriz amarrada ao stationing do Civil 3D: a velocidade vale de uma estação em diante até a próxima.
/// </summary>
public struct DesignSpeedEntry
{
    public double Station;
    /// <summary>Km/h.</summary>
    public double Speed;
    public DesignSpeedEntry(double station, double speed) { Station = station; Speed = speed; }
}

/// <summary>
/// Tipo de segmento do alinhamento no stationing do Civil 3D: o tipo vale de uma estação em diante até a próxima.
/// </summary>
public struct SegmentTag
{
    public double Station;
    public string Type;
    public SegmentTag(double station, string type) { Station = station; Type = type; }
}

/// <summary>
/// Um alinhamento como vem do Civil 3D: nome, vértices (com a estação em B), velocidades diretrizes e tipos de
/// segmento.
/// </summary>
public sealed class CivilAlignmentData
{
    public string Name = "";
    public List<Vertex> Vertices = new List<Vertex>();
    public List<DesignSpeedEntry> DesignSpeeds = new List<DesignSpeedEntry>();
    public List<SegmentTag> Segments = new List<SegmentTag>();
}

/// <summary>
/// Ponto de entrada da importação: dos dados do Civil 3D à CurveElement. Os vértices formam o eixo; o nome, as
/// velocidades diretrizes e os tipos de segmento vão para as Properties do elemento, como linhas "estação,valor".
/// </summary>
public static class CivilAlignmentImporter
{
    public const string K_SegmentTypes = "C3dSegmentTypes";
    public const string K_Name = "Name";

    private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>Monta o eixo em alinhamento a partir dos dados: nome, velocidades e tipos de segmento nas Properties.</summary>
    public static CurveElement Build(CivilAlignmentData data)
    {
        CurveElement eixo = new CurveElement();
        if (data == null) return eixo;
        foreach (Vertex v in data.Vertices) eixo.AppendVertXYB(v.X, v.Y, v.B);
        eixo.RemoveDuplicateVertices();
        if (data.DesignSpeeds != null && data.DesignSpeeds.Count > 0)
            eixo.Properties["VelocidadeDiretriz"] = FormatStations(data.DesignSpeeds.Select(d => (d.Station, d.Speed.ToString(Inv))));
        if (data.Segments != null && data.Segments.Count > 0)
            eixo.Properties[K_SegmentTypes] = FormatStations(data.Segments.Select(s => (s.Station, s.Type ?? "")));
        if (!string.IsNullOrEmpty(data.Name)) eixo.Properties[K_Name] = data.Name;
        return eixo;
    }

    private static string FormatStations(IEnumerable<(double station, string value)> rows)
    {
        StringBuilder sb = new StringBuilder();
        foreach ((double station, string value) in rows.OrderBy(r => r.station)) sb.Append(station.ToString(Inv)).Append(',').Append(value).Append('\n');
        return sb.ToString();
    }
}
