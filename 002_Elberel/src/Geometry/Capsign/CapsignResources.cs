/*
 * Reads a text asset embedded in this assembly by file name and decodes it as UTF-8. It first
 * tries the exact manifest name under the ElbeRel.Capsign.Data prefix, then falls back to a
 * manifest name that ends with the file name.
 */
using System;
using System.IO;
using System.Text;

namespace Geometry.Capsign
{
    /// <summary>Reads bundled resources from the ElbeRel.Capsign assembly manifest.</summary>
    internal static class CapsignResources
    {
        public static string ReadText(string fileName)
        {
            System.Reflection.Assembly asm = typeof(CapsignResources).Assembly;
            string resName = "ElbeRel.Capsign.Data." + fileName;
            string[] names = asm.GetManifestResourceNames();
            if (Array.IndexOf(names, resName) < 0)
            {
                resName = null;
                foreach (string n in names)
                {
                    // Matching ignores case, and the first name in manifest order that ends with
                    // the file name is used; if no name matches, a FileNotFoundException is
                    // thrown.
                    if (n.EndsWith("." + fileName, StringComparison.OrdinalIgnoreCase) ||
                        n.EndsWith(fileName, StringComparison.OrdinalIgnoreCase))
                    {
                        resName = n;
                        break;
                    }
                }
                if (resName == null)
                    throw new FileNotFoundException("Embedded Capsign asset not found: " + fileName);
            }

            using (Stream s = asm.GetManifestResourceStream(resName))
            using (StreamReader r = new StreamReader(s, Encoding.UTF8))
            {
                return r.ReadToEnd();
            }
        }
    }
}
