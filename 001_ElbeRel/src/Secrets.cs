/*
 * Exposes a Google Maps API key as an internal compile-time constant.
 */
namespace ElbeRel;
internal static class Secrets
{
    public const string GoogleMapsApiKey = "YOUR_GOOGLE_MAPS_API_KEY";
}
