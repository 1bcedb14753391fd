/*
 * Registers two AutoCAD commands that both call Initializer.RunInteractive and differ only in the
 * force flag.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using elberel.ini;

namespace elberel.ini.acad
{

	public sealed class UpdateCommands
	{
		/// <summary>
		/// CommandFlags.Session runs the command in the application context instead of one
		/// document's.
		/// </summary>
		[CommandMethod("ELBEREL_UPDATE", CommandFlags.Session)]
		public void CheckUpdate()
			=> Initializer.RunInteractive(force: false);

		[CommandMethod("ELBEREL_FORCE_UPDATE", CommandFlags.Session)]
		public void ForceUpdate()
			=> Initializer.RunInteractive(force: true);
	}
}
