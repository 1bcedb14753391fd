// Stand-in for the ARES (Teigha) .NET API: Teigha.Runtime (command registration attribute).
using System;

namespace Teigha.Runtime
{
    /// <summary>How a command runs; the host stand-in treats both the same.</summary>
    [Flags]
    public enum CommandFlags { Modal = 0, Session = 2 }

    /// <summary>Marks a method as a command the host registers under <see cref="GlobalName"/>.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public CommandMethodAttribute(string globalName, CommandFlags flags) { GlobalName = globalName; Flags = flags; }
        public string GlobalName { get; }
        public CommandFlags Flags { get; }
    }
}

namespace Teigha.Runtime
{
    /// <summary>A plug-in's start and end hooks; the host calls Initialize after loading the assembly.</summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }
}
