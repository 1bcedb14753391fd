using System;
using System.Collections.Generic;
using ElbeRel.Licensing;

namespace ElbeRel.Ares
{
    /// <summary>
    /// Which licence a command needs. Exempt are only the commands that the plug-in runs without the gate
    /// (update, licence manager, style editor, Street View); every gated command needs the paid licence.
    /// </summary>
    public static class CommandLicenseRegistry
    {
        private static readonly HashSet<string> Exempt = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "ELBEREL_UPDATE", "ELBEREL_FORCE_UPDATE", "ELBEREL_LICENSE_MANAGER", "ELBEREL_CAPSTYLE_EDITOR",
            "CCSTREETVIEW_PICK", "CCSTREETVIEW_DRIVE_BEGIN", "CCSTREETVIEW_DRIVE_END", "CCSTREETVIEW_DRIVE_TO",
            "CCSTREETVIEWNAVIGATE", "CCSTREETVIEW_MOVEARROW",
        };

        public static bool IsExempt(string cmd) => Exempt.Contains(cmd ?? "");

        public static ElberelLicenseType Tier(string cmd) =>
            IsExempt(cmd) ? ElberelLicenseType.Free_Elberel : ElberelLicenseType.Rodoviario_Elberel;
    }
}
