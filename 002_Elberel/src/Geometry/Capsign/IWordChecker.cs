namespace Geometry.Capsign;

// Classifica um token do texto da placa.
public interface IWordChecker
{
    WordResult Check(string token);
}
