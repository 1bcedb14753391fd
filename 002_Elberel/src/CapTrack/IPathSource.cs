namespace CapTrack;

// Caminho amostrável por estaca.
public interface IPathSource
{
    double Length { get; }
    PathSample SampleAt(double station);
}
