using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ElbeRel.Core.Projects;

namespace ElbeRel.Vertical
{
    /// <summary>
    /// Finds a sign by name: in the conventional, then common, then proposed sign folders of the
    /// project (each with its subfolders), then among the drawing's blocks; a name such as "A2"
    /// that is not found is tried again as "A-2".
    /// </summary>
    public static class PlacaResolver
    {
        public static ResolvedPlaca Resolve(Project project, IVerticalHost host, string name, string ext)
        {
            name = (name ?? "").Trim();
            if (name == "") return new ResolvedPlaca { Message = "No sign name given." };
            ResolvedPlaca r = TryName(project, host, name, ext);
            if (r.Found) return r;
            string hyphen = Regex.Replace(name, @"^([A-Za-z]+)(\d.*)$", "$1-$2");
            if (hyphen != name) r = TryName(project, host, hyphen, ext);
            if (!r.Found)
                r.Message = "Sign '" + name + "' not found in the conventional, common or proposed sign folders nor among the drawing's blocks.";
            return r;
        }

        private static ResolvedPlaca TryName(Project project, IVerticalHost host, string name, string ext)
        {
            string file = name + "." + (ext ?? "dwg").TrimStart('.');
            if (project != null)
            {
                var folders = new[]
                {
                    (project.PlacasConvencionais(), true),
                    (project.PlacasComuns(), false),
                    (project.PlacasPropostas(), false),
                };
                foreach (var (folder, conv) in folders)
                {
                    string hit = Find(folder, file);
                    if (hit != null)
                        return new ResolvedPlaca { Found = true, IsConvencional = conv, Name = name, FilePath = hit };
                }
            }
            if (host != null && host.BlockExistsInDrawing(name))
                return new ResolvedPlaca { Found = true, InDrawing = true, Name = name };
            return new ResolvedPlaca { Name = name };
        }

        // The file in the folder itself first, then in its subfolders.
        private static string Find(string folder, string file)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return null;
            string direct = Path.Combine(folder, file);
            if (File.Exists(direct)) return direct;
            return Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories)
                .FirstOrDefault(f => string.Equals(Path.GetFileName(f), file, StringComparison.OrdinalIgnoreCase));
        }
    }
}
