using ElbeRel.Core.Projects;
using Teigha.Runtime;
using App = Teigha.ApplicationServices.Application;

namespace ElbeRel.Ares
{
    /// <summary>
    /// Project commands over the active drawing's project settings: the project items window
    /// (CCPROJECTITEMS) and the project manager (ELBEREL_PROJECT_CONFIG).
    /// </summary>
    public class AresProjectCommands
    {
        /// <summary>Project of the active drawing (settings kept in the drawing).</summary>
        public static Project ForActiveDrawing() => new Project(new AresProjectHost());

        [CommandMethod("CCPROJECTITEMS", CommandFlags.Modal | CommandFlags.Session)]
        public void ShowProjectItems()
        {
            if (!AresLicense.Allow("CCPROJECTITEMS")) return;
            var form = new ProjectItemsForm(ForActiveDrawing());
            App.ShowModelessDialog(null, form, false);
        }

        [CommandMethod("ELBEREL_PROJECT_CONFIG", CommandFlags.Modal | CommandFlags.Session)]
        public void ProjectConfig()
        {
            if (!AresLicense.Allow("ELBEREL_PROJECT_CONFIG")) return;
            using (var form = new ProjectManagerForm(ForActiveDrawing()))
                App.ShowModalDialog(form);
        }
    }
}
