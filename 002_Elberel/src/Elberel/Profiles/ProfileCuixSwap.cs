using ElbeRel.Core.Profiles;

namespace ElbeRel.Profiles
{
    /// <summary>The menu swap of a culture profile: the menu group it loads, that group's menu file name, and every
    /// ElbeRel menu group a swap unloads first.</summary>
    public static class ProfileCuixSwap
    {
        public const string GenericMenuGroup = "ELBEREL";

        /// <summary>The ElbeRel menu groups a culture can load (the generic one and the culture overlays).</summary>
        public static readonly string[] KnownMenuGroups = { "ELBEREL", "ELBEREL-BR", "ELBEREL-UK", "ELBEREL-AERO", "ELBEREL-LA" };

        /// <summary>The profile's menu group; the generic group when it names none.</summary>
        public static string EffectiveMenuGroup(CultureProfile profile) =>
            profile == null || string.IsNullOrWhiteSpace(profile.MenuGroup) ? GenericMenuGroup : profile.MenuGroup.Trim();

        /// <summary>The menu file's name without extension: the group's own name.</summary>
        public static string CuixBaseName(string menuGroup) =>
            string.IsNullOrWhiteSpace(menuGroup) ? GenericMenuGroup : menuGroup.Trim();
    }
}
