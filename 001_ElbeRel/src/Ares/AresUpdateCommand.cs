using System;
using System.Linq;
using System.Reflection;
using ElbeRel.Core.Styles;

namespace ElbeRel.Ares
{
    public class AresUpdateCommand
    {
        [Teigha.Runtime.CommandMethodAttribute("ELBEREL_UPDATE", Teigha.Runtime.CommandFlags.Session)]
        public void CheckUpdate() => RunIniUpdate("CheckUpdateInteractive", "ELBEREL_UPDATE");

        [Teigha.Runtime.CommandMethodAttribute("ELBEREL_FORCE_UPDATE", Teigha.Runtime.CommandFlags.Session)]
        public void ForceUpdate() => RunIniUpdate("ForceUpdateInteractive", "ELBEREL_FORCE_UPDATE");

        // elberel.ini.ares.Initializer lives in the elberel.ini bootstrap assembly, already loaded into the current AppDomain.
        // Resolve it lazily via reflection so this plugin still compiles/loads (with a friendly error) on an older bootstrap that lacks the ARES path.
        private static void RunIniUpdate(string methodName, string commandName)
        {
            try
            {
                var asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => string.Equals(a.GetName().Name, "elberel.ini", StringComparison.OrdinalIgnoreCase));
                if (asm is null) { ElbeRelDialog.ShowOk("The ElbeRel bootstrap (elberel.ini) is not loaded — reinstall ElbeRel for ARES.", "ElbeRel", ElbeRelDialog.DialogType.Info); return; }
                var update = asm.GetType("elberel.ini.ares.Initializer")?.GetMethod(methodName);
                if (update is null) { ElbeRelDialog.ShowOk("This ElbeRel bootstrap is older than the plugin — run the ElbeRel for ARES installer once to update it.", "ElbeRel", ElbeRelDialog.DialogType.Info); return; }
                update.Invoke(null, null);
            }
            catch (Exception ex) { try { ElbeRelDialog.ShowOk(commandName + " failed: " + ex.Message, "ElbeRel", ElbeRelDialog.DialogType.Info); } catch { } }
        }
    }
}
