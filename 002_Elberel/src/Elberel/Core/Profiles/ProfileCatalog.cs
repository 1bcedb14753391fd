namespace ElbeRel.Core.Profiles
{
    /// <summary>
    /// Catálogo das culturas: a lista dos perfis, as buscas por chave / nome / valor gravado
    /// nas preferências e os filtros por região do diálogo de perfis.
    /// </summary>
    public static class ProfileCatalog
    {
        private static CultureProfile P(string key, string name, string menuGroup, bool driveLeft = false)
            => new CultureProfile(key, name, driveLeft, menuGroup: menuGroup);

        private static readonly string[] Generic = { "generic", "aero", "latam" };
        private static readonly string[] SpanishAmerica =
            { "mexico", "colombia", "venezuela", "ecuador", "peru", "bolivia", "chile", "argentina", "paraguay", "uruguay" };
        private static readonly string[] PortugueseSpeaker = { "brazil", "portugal", "angola", "mozambique" };
        private static readonly string[] Europe = { "uk", "portugal", "spain", "serbia" };
        private static readonly string[] Africa = { "angola", "mozambique", "uganda" };
        private static readonly string[] Asia = { "india" };

        /// <summary>Os 23 perfis.</summary>
        public static IReadOnlyList<CultureProfile> All { get; } = new List<CultureProfile>
        {
            P("generic", "Generic", "ELBEREL"),
            P("aero", "Aero", "ELBEREL-AERO"),
            P("latam", "Latinoamérica general", "ELBEREL-LA"),
            P("brazil", "Brasil", "ELBEREL-BR"),
            P("usa", "United States", "ELBEREL"),
            P("mexico", "Mexico", "ELBEREL-LA"),
            P("colombia", "Colombia", "ELBEREL-LA"),
            P("venezuela", "Venezuela", "ELBEREL-LA"),
            P("ecuador", "Ecuador", "ELBEREL-LA"),
            P("peru", "Peru", "ELBEREL-LA"),
            P("bolivia", "Bolivia", "ELBEREL-LA"),
            P("chile", "Chile", "ELBEREL-LA"),
            P("argentina", "Argentina", "ELBEREL-LA"),
            P("paraguay", "Paraguay", "ELBEREL-LA"),
            P("uruguay", "Uruguay", "ELBEREL-LA"),
            P("uk", "United Kingdom", "ELBEREL-UK", driveLeft: true),
            P("portugal", "Portugal", "ELBEREL"),
            P("spain", "Spain", "ELBEREL"),
            P("serbia", "Serbia", "ELBEREL"),
            P("angola", "Angola", "ELBEREL"),
            P("mozambique", "Mozambique", "ELBEREL", driveLeft: true),
            P("uganda", "Uganda", "ELBEREL", driveLeft: true),
            P("india", "India", "ELBEREL", driveLeft: true),
        };

        /// <summary>Perfil pela chave (sem diferenciar maiúsculas); null se desconhecida.</summary>
        public static CultureProfile ByKey(string key)
            => All.FirstOrDefault(p => string.Equals(p.Key, key?.Trim(), StringComparison.OrdinalIgnoreCase));

        /// <summary>Perfil pelo nome exibido; null se desconhecido.</summary>
        public static CultureProfile ByDisplayName(string name)
            => All.FirstOrDefault(p => string.Equals(p.DisplayName, name?.Trim(), StringComparison.OrdinalIgnoreCase));

        /// <summary>Perfil pelo valor gravado nas preferências ("subprofile"): nome exibido ou chave.</summary>
        public static CultureProfile ByConfigValue(string value) => ByDisplayName(value) ?? ByKey(value);

        /// <summary>Perfis de um filtro do diálogo; filtro vazio, "All" ou desconhecido = todos.</summary>
        public static IReadOnlyList<CultureProfile> Filter(string preset)
        {
            string[] keys = (preset ?? "").Trim() switch
            {
                "Generic ones" => Generic,
                "Spanish America" => SpanishAmerica,
                "Americas" => SpanishAmerica.Concat(new[] { "usa", "brazil" }).ToArray(),
                "Portuguese Speaker" => PortugueseSpeaker,
                "Europe" => Europe,
                "Africa" => Africa,
                "Asia" => Asia,
                "Oceania" => new string[0],
                _ => null,
            };
            return keys == null ? All : All.Where(p => keys.Contains(p.Key)).ToList();
        }
    }
}
