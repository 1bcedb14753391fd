namespace ElbeRel.Core.Profiles
{
    /// <summary>
    /// Perfil de uma "cultura" de CAD: chave, nome exibido, direção do tráfego,
    /// arquivo de menus e grupo de menus.
    /// </summary>
    public sealed class CultureProfile
    {
        public CultureProfile(string key, string displayName,
                              bool driveLeft = false, string cuixFile = "", string menuGroup = "")
        {
            Key = key;
            DisplayName = displayName;
            DriveLeft = driveLeft;
            CuixFile = cuixFile;
            MenuGroup = menuGroup;
        }

        /// <summary>Chave estável da cultura.</summary>
        public string Key { get; }

        /// <summary>Nome exibido.</summary>
        public string DisplayName { get; }

        /// <summary>Direção do tráfego da cultura: true = left-hand traffic.</summary>
        public bool DriveLeft { get; }

        /// <summary>Sufixo do arquivo de menus da cultura (vazio = padrão).</summary>
        public string CuixFile { get; }

        /// <summary>Grupo de menus dentro do arquivo (vazio = sem overlay).</summary>
        public string MenuGroup { get; }

        public override string ToString() => DisplayName;
    }
}
