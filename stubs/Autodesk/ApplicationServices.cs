// Stand-in for the AutoCAD .NET API: Autodesk.AutoCAD.ApplicationServices (the session, its system variables and documents).
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Interop;

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>The session: the COM application object, the options and the system variables.</summary>
    public static class Application
    {
        /// <summary>The late-bound COM application (a plain object here).</summary>
        public static object AcadApplication { get; } = new AcadApplication();

        /// <summary>The options dialog's object (COM AcadPreferences).</summary>
        public static object Preferences => ((AcadApplication)AcadApplication).Preferences;

        public static object GetSystemVariable(string name) => Core.Application.GetSystemVariable(name);
    }

    /// <summary>The open drawings; one is active.</summary>
    public sealed class DocumentCollection
    {
        public Document MdiActiveDocument { get; set; } = new Document();
    }

    /// <summary>An open drawing with its command line.</summary>
    public sealed class Document
    {
        public Editor Editor { get; } = new Editor();
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    /// <summary>System variables (a dictionary seeded with the values 003 reads) and the documents.</summary>
    public static class Application
    {
        private static readonly Dictionary<string, object> Vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "ACADVER", "25.0s (LMS Tech)" },
            { "LOGINNAME", Environment.UserName },
            { "TRUSTEDPATHS", "" },
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static object GetSystemVariable(string name)
        {
            lock (Vars)
            {
                if (Vars.TryGetValue(name, out var v)) return v;
                throw new ArgumentException("Unknown system variable: " + name);
            }
        }

        public static void SetSystemVariable(string name, object value)
        {
            lock (Vars) Vars[name] = value;
        }
    }
}
