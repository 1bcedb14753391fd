/*
 * Both commands follow the same path: the license check, then a new form, a controller that joins
 * the form to a new AresCadHost, and a modeless display. A refused license returns before any form
 * is built.
 */
using ElbeRel.Cad;
using ElbeRel.Hatching;   // HatchForm
using ElbeRel.Marking;    // ZigzagForm
using Teigha.Runtime;
using Application = Teigha.ApplicationServices.Application;

namespace ElbeRel.Ares
{
    /// <summary>
    /// Markings command surface: ELBEREL_ZIGZAG / ELBEREL_ZEBRADO_AREA open the shared
    /// <c>ElbeRel.Marking</c> / <c>ElbeRel.Hatching</c> dialogs with their controllers.
    /// </summary>
    public class AresMarkingCommands
    {
        [CommandMethod("ELBEREL_ZIGZAG", CommandFlags.Modal | CommandFlags.Session)]
        public void Zigzag()
        {
            if (!AresLicense.Allow("ELBEREL_ZIGZAG")) return;
            var form = new ZigzagForm();
            // The controller is not stored in a variable; only the form reference is used
            // afterwards.
            new ZigzagController(new AresCadHost(), form);
            // The dialog is modeless, so the command returns while the form stays open.
            Application.ShowModelessDialog(null, form, false);
        }

        [CommandMethod("ELBEREL_ZEBRADO_AREA", CommandFlags.Modal | CommandFlags.Session)]
        public void AreaZebrada()
        {
            if (!AresLicense.Allow("ELBEREL_ZEBRADO_AREA")) return;
            var form = new HatchForm();
            // Defaults are loaded into the form before the controller is attached to it.
            form.LoadDefaults("SINA_HOR_AM_ZPA");
            new HatchController(new AresCadHost(), form);
            Application.ShowModelessDialog(null, form, false);
        }
    }
}
