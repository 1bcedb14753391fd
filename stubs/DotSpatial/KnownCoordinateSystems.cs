// Stand-in for DotSpatial.Projections' catalogue of known systems: Projected has one property per
// category, and each category holds its systems as public ProjectionInfo fields (read by reflection
// in elberel.core's KnownSystems). Only the national-grid categories CoordinateSystemRegistry names.
namespace DotSpatial.Projections
{
    public static class KnownCoordinateSystems
    {
        private static ProjectedCategories _projected;

        /// <summary>
        /// Only Projected is offered, with seven categories; DotSpatial's class also has a
        /// Geographic catalogue and many more projected categories.
        /// </summary>
        public static ProjectedCategories Projected => _projected ??= new ProjectedCategories();

        /// <summary>
        /// Each field here comes from FromEpsgCode, so a code missing from EpsgDefinitions makes
        /// its category's constructor, and so Projected, throw; DotSpatial builds its fields from
        /// proj4 strings.
        /// </summary>
        internal static ProjectionInfo Epsg(int code) => ProjectionInfo.FromEpsgCode(code);
    }

    public class ProjectedCategories
    {
        public NationalGridsAustralia NationalGridsAustralia { get; } = new NationalGridsAustralia();
        public NationalGridsCanada NationalGridsCanada { get; } = new NationalGridsCanada();
        public NationalGridsIndia NationalGridsIndia { get; } = new NationalGridsIndia();
        public NationalGridsJapan NationalGridsJapan { get; } = new NationalGridsJapan();
        public NationalGridsNewZealand NationalGridsNewZealand { get; } = new NationalGridsNewZealand();
        public NationalGridsNorway NationalGridsNorway { get; } = new NationalGridsNorway();
        public NationalGridsSweden NationalGridsSweden { get; } = new NationalGridsSweden();
    }

    public class NationalGridsAustralia
    {
        public readonly ProjectionInfo GDA1994MGAZone49 = KnownCoordinateSystems.Epsg(28349), GDA1994MGAZone50 = KnownCoordinateSystems.Epsg(28350),
            GDA1994MGAZone51 = KnownCoordinateSystems.Epsg(28351), GDA1994MGAZone52 = KnownCoordinateSystems.Epsg(28352),
            GDA1994MGAZone53 = KnownCoordinateSystems.Epsg(28353), GDA1994MGAZone54 = KnownCoordinateSystems.Epsg(28354),
            GDA1994MGAZone55 = KnownCoordinateSystems.Epsg(28355), GDA1994MGAZone56 = KnownCoordinateSystems.Epsg(28356);
    }

    public class NationalGridsCanada
    {
        public readonly ProjectionInfo NAD1983CanadaAtlasLambert = KnownCoordinateSystems.Epsg(3978),
            NAD1983StatisticsCanadaLambert = KnownCoordinateSystems.Epsg(3347),
            NAD1983MTM3 = KnownCoordinateSystems.Epsg(32183), NAD1983MTM4 = KnownCoordinateSystems.Epsg(32184),
            NAD1983MTM5 = KnownCoordinateSystems.Epsg(32185), NAD1983MTM6 = KnownCoordinateSystems.Epsg(32186),
            NAD1983MTM7 = KnownCoordinateSystems.Epsg(32187), NAD1983MTM8 = KnownCoordinateSystems.Epsg(32188),
            NAD1983MTM9 = KnownCoordinateSystems.Epsg(32189), NAD1983MTM10 = KnownCoordinateSystems.Epsg(32190);
    }

    public class NationalGridsIndia
    {
        public readonly ProjectionInfo WGS1984IndiaNSFLCC = KnownCoordinateSystems.Epsg(7755);
    }

    public class NationalGridsJapan
    {
        public readonly ProjectionInfo JGD2000PlaneI = KnownCoordinateSystems.Epsg(2443), JGD2000PlaneII = KnownCoordinateSystems.Epsg(2444),
            JGD2000PlaneIII = KnownCoordinateSystems.Epsg(2445), JGD2000PlaneIV = KnownCoordinateSystems.Epsg(2446),
            JGD2000PlaneV = KnownCoordinateSystems.Epsg(2447), JGD2000PlaneVI = KnownCoordinateSystems.Epsg(2448),
            JGD2000PlaneVII = KnownCoordinateSystems.Epsg(2449), JGD2000PlaneVIII = KnownCoordinateSystems.Epsg(2450),
            JGD2000PlaneIX = KnownCoordinateSystems.Epsg(2451), JGD2000PlaneX = KnownCoordinateSystems.Epsg(2452),
            JGD2000PlaneXI = KnownCoordinateSystems.Epsg(2453), JGD2000PlaneXII = KnownCoordinateSystems.Epsg(2454),
            JGD2000PlaneXIII = KnownCoordinateSystems.Epsg(2455), JGD2000PlaneXIV = KnownCoordinateSystems.Epsg(2456),
            JGD2000PlaneXV = KnownCoordinateSystems.Epsg(2457), JGD2000PlaneXVI = KnownCoordinateSystems.Epsg(2458),
            JGD2000PlaneXVII = KnownCoordinateSystems.Epsg(2459), JGD2000PlaneXVIII = KnownCoordinateSystems.Epsg(2460),
            JGD2000PlaneXIX = KnownCoordinateSystems.Epsg(2461);
    }

    public class NationalGridsNewZealand
    {
        public readonly ProjectionInfo NZGD2000NewZealandTM = KnownCoordinateSystems.Epsg(2193);
    }

    public class NationalGridsNorway
    {
        public readonly ProjectionInfo ETRS1989UTMZone32N = KnownCoordinateSystems.Epsg(25832), ETRS1989UTMZone33N = KnownCoordinateSystems.Epsg(25833),
            ETRS1989UTMZone35N = KnownCoordinateSystems.Epsg(25835), ETRS1989NTMZone10 = KnownCoordinateSystems.Epsg(5110);
    }

    public class NationalGridsSweden
    {
        public readonly ProjectionInfo SWEREF99TM = KnownCoordinateSystems.Epsg(3006), SWEREF991200 = KnownCoordinateSystems.Epsg(3007),
            SWEREF991800 = KnownCoordinateSystems.Epsg(3011);
    }
}
