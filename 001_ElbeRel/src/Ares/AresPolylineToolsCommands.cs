using System;
using ElbeRel.Cad;
using ElbeRel.Tools;      // CurveUtilitiesForm / CurveUtilitiesRunner
using Teigha.Runtime;
using Application = Teigha.ApplicationServices.Application;

namespace ElbeRel.Ares
{
    /// <summary>
    /// Polyline Tools: ELBEREL_POLYLINE_TOOLS opens the shared <c>CurveUtilitiesForm</c>;
    /// ELBEREL_SPLIT / ELBEREL_SPLIT_2_PTS split a polyline at one or two picked points.
    /// </summary>
    public class AresPolylineToolsCommands
    {
        [CommandMethod("ELBEREL_POLYLINE_TOOLS", CommandFlags.Modal | CommandFlags.Session)]
        public void OpenPolylineTools()
        {
            if (!AresLicense.Allow("ELBEREL_POLYLINE_TOOLS")) return;
            using (var form = new CurveUtilitiesForm(new AresCadHost()))
                Application.ShowModalDialog(form);
        }

        // split with one picked point (ELBEREL_SPLIT) or two picked points (ELBEREL_SPLIT_2_PTS)
        [CommandMethod("ELBEREL_SPLIT")]
        public void Split1()
        {
            if (!AresLicense.Allow("ELBEREL_SPLIT")) return;
            CurveUtilitiesRunner.Split(new AresCadHost(), 1);
        }

        [CommandMethod("ELBEREL_SPLIT_2_PTS")]
        public void Split2()
        {
            if (!AresLicense.Allow("ELBEREL_SPLIT_2_PTS")) return;
            CurveUtilitiesRunner.Split(new AresCadHost(), 2);
        }
    }
}
