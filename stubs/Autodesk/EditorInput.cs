// Stand-in for the AutoCAD .NET API: Autodesk.AutoCAD.EditorInput (the command line, written to standard output).
using System;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>The command line of a document.</summary>
    public sealed class Editor
    {
        public void WriteMessage(string message) { Console.Write(message); }
    }
}
