/*
 * Connects the ARES host to the shared core at load time: Initialize installs the licence check,
 * the modal dialog display, the CAD user name lookup and the environment text used in error
 * reports, and Log appends timestamped lines to a temp file.
 */
using System;
using System.IO;
using ElbeRel.Core.Diagnostics;
using ElbeRel.Core.Styles;
using ElbeRel.Licensing;
using Teigha.Runtime;
using Application = Teigha.ApplicationServices.Core.Application;

namespace ElbeRel
{
    /// <summary>The ARES plug-in's start class: the host calls Initialize on load, which wires the plug-in-wide hooks of the core.</summary>
    public sealed class ElbeRelPlugin : IExtensionApplication
    {
        /// <summary>Diagnostics appended to %TEMP%/elberel.ares.log.</summary>
        public static void Log(string msg)
        {
            // Errors while writing the log are swallowed so that logging never throws into a
            // command.
            try { File.AppendAllText(Path.Combine(Path.GetTempPath(), "elberel.ares.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "  " + msg + "\r\n"); } catch { }
        }

        public void Initialize()
        {
            LicenseService.ChecksBeforeInserting = Ares.AresLicense.ChecksBeforeInserting;
            ElbeRelDialog.ModalShower = form => { Teigha.ApplicationServices.Application.ShowModalDialog(form); return true; };
            ElberelLicenseForm.GetCadOnlineUserName = () => Application.GetSystemVariable("LOGINNAME") as string;
            ElbeRelError.EnvironmentProvider = Environment;
            Log("ElbeRel for ARES loaded");
        }

        public void Terminate() { }

        private static string Environment()
        {
            // Yields "cad=ARES acadver=… dwg=…", or an empty string if reading a variable throws.
            try { return "cad=ARES acadver=" + Application.GetSystemVariable("ACADVER") + " dwg=" + Application.GetSystemVariable("DWGNAME"); }
            catch { return ""; }
        }
    }
}
