// Stand-in for the AutoCAD COM automation objects that 003 reaches late-bound through InvokeMember:
// plain .NET objects with public instance members (MenuGroups.Item is a method, as InvokeMember calls it).
using System;
using System.Collections.Generic;
using System.IO;

namespace Autodesk.AutoCAD.Interop
{
    /// <summary>COM AcadApplication: name, menu groups, options, VBA projects.</summary>
    public sealed class AcadApplication
    {
        private readonly List<string> _dvbs = new List<string>();

        public string Name { get; set; } = "AutoCAD";
        public AcadMenuGroups MenuGroups { get; } = new AcadMenuGroups();
        public AcadPreferences Preferences { get; } = new AcadPreferences();

        public void LoadDVB(string path)
        {
            if (!File.Exists(path)) throw new FileNotFoundException("VBA project not found", path);
            if (!_dvbs.Contains(path)) _dvbs.Add(path);
        }

        public void UnloadDVB(string path)
        {
            if (!_dvbs.Remove(path)) throw new InvalidOperationException("VBA project not loaded: " + path);
        }

        /// <summary>Redraws the application window: nothing to do without a window.</summary>
        public void Update() { }
    }

    /// <summary>COM AcadMenuGroups: the loaded menu files.</summary>
    public sealed class AcadMenuGroups
    {
        private readonly List<AcadMenuGroup> _groups = new List<AcadMenuGroup>();

        public int Count => _groups.Count;

        public AcadMenuGroup Item(int index) => _groups[index];

        /// <summary>Loads a menu file; its group is named after the file (a .cuix holds its MENUGROUP name, which this stand-in does not read).</summary>
        public AcadMenuGroup Load(string menuFileName)
        {
            if (!File.Exists(menuFileName)) throw new FileNotFoundException("menu file not found", menuFileName);
            var group = new AcadMenuGroup(this, Path.GetFileNameWithoutExtension(menuFileName).ToUpperInvariant(), menuFileName);
            _groups.Add(group);
            return group;
        }

        internal void Remove(AcadMenuGroup group) { _groups.Remove(group); }
    }

    /// <summary>COM AcadMenuGroup: one loaded menu file.</summary>
    public sealed class AcadMenuGroup
    {
        private readonly AcadMenuGroups _owner;
        internal AcadMenuGroup(AcadMenuGroups owner, string name, string file) { _owner = owner; Name = name; MenuFileName = file; }
        public string Name { get; }
        public string MenuFileName { get; }
        public void Unload() { _owner.Remove(this); }
    }

    /// <summary>COM AcadPreferences: only the Files tab is used.</summary>
    public sealed class AcadPreferences
    {
        public AcadPreferencesFiles Files { get; } = new AcadPreferencesFiles();
    }

    /// <summary>COM AcadPreferencesFiles: the support file search path.</summary>
    public sealed class AcadPreferencesFiles
    {
        public string SupportPath { get; set; } = "";
    }
}
