using System.Drawing;
using System.IO;
using Teigha.DatabaseServices;

namespace ElbeRel.Ares
{
    /// <summary>The preview image stored in a .dwg file; null when it has none or cannot be read.</summary>
    public static class AresDwgThumbnail
    {
        public static Image? Get(string dwgPath)
        {
            try
            {
                using (Database db = new Database(false, true))
                {
                    db.ReadDwgFile(dwgPath, FileShare.Read, true, "");
                    return db.ThumbnailBitmap;
                }
            }
            catch
            {
                return null;
            }
        }
    }
}
