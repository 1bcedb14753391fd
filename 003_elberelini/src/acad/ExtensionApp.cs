using Autodesk.AutoCAD.Runtime;

namespace elberel.ini.acad
{
    /// <summary>The extension application AutoCAD calls when it loads elberel.ini.dll: runs the loader.</summary>
    public sealed class ExtensionApp : IExtensionApplication
    {
        public void Initialize() => Initializer.Initialize();

        public void Terminate() { }
    }
}
