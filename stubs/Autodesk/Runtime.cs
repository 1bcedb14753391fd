// Stand-in for the AutoCAD .NET API: Autodesk.AutoCAD.Runtime (command registration, extension applications, NETLOAD).
using System;
using System.Reflection;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>How a command runs; the host stand-in treats both the same.</summary>
    [Flags]
    public enum CommandFlags { Modal = 0, Session = 2 }

    /// <summary>Marks a method as a command the host registers under <see cref="GlobalName"/>.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName, CommandFlags flags) { GlobalName = globalName; Flags = flags; }
        public string GlobalName { get; }
        public CommandFlags Flags { get; }
    }

    /// <summary>A plug-in's load/unload hooks; the host calls Initialize when it loads the assembly.</summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    /// <summary>NETLOAD: loads a plug-in assembly into the session.</summary>
    public static class ExtensionLoader
    {
        public static void Load(string path) { Assembly.LoadFrom(path); }
    }
}
