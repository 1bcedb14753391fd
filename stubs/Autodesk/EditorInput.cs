// Stand-in for the AutoCAD .NET API: Autodesk.AutoCAD.EditorInput (the command line, written to standard output).
using System;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>The command line of a document.</summary>
    public sealed class Editor
    {
        /// <summary>Where the command line is written (stand-in: the host sets its transcript).</summary>
        public static System.IO.TextWriter Output { get; set; } = Console.Out;

        public void WriteMessage(string message) { Output.Write(message); }
    }
}
