/*
 * Decides whether a command may run and prepares the active drawing before content is inserted.
 * Allow returns true when enforcement is switched off, when the command is exempt, or when
 * anything throws; otherwise it returns the tier check result. ChecksBeforeInserting needs an
 * active document. It silences proxy notices, unlocks the current layer, and, unless the profile
 * is United States, aligns the insertion-unit variables. Each of these three steps has its own try
 * block, so a failure in one still lets the later ones run.
 */
using System;
using ElbeRel.Licensing;
using Teigha.ApplicationServices;
using Teigha.DatabaseServices;
using Application = Teigha.ApplicationServices.Core.Application;

namespace ElbeRel.Ares
{
    /// <summary>
    /// ARES's front-door license gate: exempt commands are not tier-checked; everything else is
    /// tier-checked via <see cref="LicenseService.CheckLicenseCmd"/>. Fails open on errors.
    /// </summary>
    public static class AresLicense
    {
        /// <summary>
        /// Public, static and writable; while it is false, Allow returns true for every command
        /// without consulting the registry.
        /// </summary>
        public static bool EnforceLicensing = true;

        public static bool Allow(string commandName)
        {
            try
            {
                if (!EnforceLicensing)
                    return true;
                if (CommandLicenseRegistry.IsExempt(commandName))
                    return true;
                return LicenseService.CheckLicenseCmd(commandName, true, CommandLicenseRegistry.Tier(commandName), false);
            }
            catch
            {
                return true;
            }
        }

        public static void ChecksBeforeInserting()
        {
            Document activeDocument = Application.DocumentManager.MdiActiveDocument;
            // With no active document nothing is changed, not even the system variables.
            if (activeDocument == null) return;
            Database database = activeDocument.Database;
            try
            {
                Application.SetSystemVariable("PROXYNOTICE", 0);
                Application.SetSystemVariable("PROXYSHOW", 0);
            }
            catch { }
            try
            {
                using (Transaction transaction = database.TransactionManager.StartTransaction())
                {
                    // The layer is opened for read and upgraded only when it is locked, so an
                    // unlocked layer is never opened for write. Commit runs in both cases.
                    LayerTableRecord record = (LayerTableRecord)transaction.GetObject(database.Clayer, OpenMode.ForRead);
                    if (record.IsLocked)
                    {
                        record.UpgradeOpen();
                        record.IsLocked = false;
                        activeDocument.Editor.WriteMessage("\nCurrent layer was locked and has been unlocked.\n");
                    }
                    transaction.Commit();
                }
            }
            catch { }
            try
            {
                // Every profile except United States forces millimetre insertion units.
                // subprofile wins over LastUsedProfile.
                string profile = ElbeRel.Core.UserPreferences.Read("subprofile",
                    ElbeRel.Core.UserPreferences.Read("LastUsedProfile", ""));
                // The profile is trimmed and compared ignoring case, so " united states " also
                // skips the unit step. An empty profile goes on to the unit step.
                if (profile.Trim().Equals("United States", StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                int insunits = Convert.ToInt32(Application.GetSystemVariable("INSUNITS"));
                int sourceUnits = Convert.ToInt32(Application.GetSystemVariable("INSUNITSDEFSOURCE"));
                // Both values arrive as objects and are converted. If either differs from 6, all
                // three variables are written, including INSUNITSDEFTARGET, which is never read.
                // Example: INSUNITS 6 with INSUNITSDEFSOURCE 4 leads to all three being set to 6.
                if (insunits != 6 || sourceUnits != 6)
                {
                    Application.SetSystemVariable("INSUNITS", 6);
                    Application.SetSystemVariable("INSUNITSDEFSOURCE", 6);
                    Application.SetSystemVariable("INSUNITSDEFTARGET", 6);
                }
            }
            catch { }
        }
    }
}
