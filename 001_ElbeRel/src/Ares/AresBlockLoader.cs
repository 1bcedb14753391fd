using System;
using System.IO;
using System.Linq;
using ElbeRel.Core.Projects;
using Teigha.DatabaseServices;

namespace ElbeRel.Ares
{
    /// <summary>Finds a block definition: in the drawing, else &lt;name&gt;.dwg in the project
    /// library (with subfolders), else in the Support folders; a file found is inserted as a block.</summary>
    public static class AresBlockLoader
    {
        /// <summary>The block's id, or ObjectId.Null when none has it; <paramref name="note"/> says where it came from.</summary>
        public static ObjectId EnsureLoaded(Database db, Transaction tr, string blockName, Project project, out string? note)
        {
            note = null;
            var bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
            if (bt.Has(blockName))
            {
                note = "drawing";
                return bt[blockName];
            }
            string? file = FindFile(blockName, project);
            if (file == null) return ObjectId.Null;
            using (Database source = new Database(false, true))
            {
                source.ReadDwgFile(file, FileShare.Read, true, "");
                ObjectId id = db.Insert(blockName, source, true);
                note = file;
                return id;
            }
        }

        /// <summary>&lt;name&gt;.dwg in the project library, then in Support and Support/dwg.</summary>
        public static string? FindFile(string blockName, Project? project)
        {
            string file = blockName + ".dwg";
            string root = Path.GetDirectoryName(ElbeRel.Core.UserPreferences.ConfigPath) ?? "";
            string[] folders =
            {
                project?.PastaBibliotecaProject ?? "",
                Path.Combine(root, "Support"),
                Path.Combine(root, "Support", "dwg"),
            };
            foreach (string folder in folders)
            {
                if (folder == "" || !Directory.Exists(folder)) continue;
                string? hit = Directory.EnumerateFiles(folder, "*.dwg", SearchOption.AllDirectories)
                    .FirstOrDefault(f => string.Equals(Path.GetFileName(f), file, StringComparison.OrdinalIgnoreCase));
                if (hit != null) return hit;
            }
            return null;
        }
    }
}
