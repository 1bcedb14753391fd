// Stand-in for the ARES (Teigha) .NET API: the pieces the ARES adapters use beyond the core drawing
// (DWG preview reading, point entities, application preferences).
using System;
using System.Drawing;
using System.IO;
using Teigha.Geometry;

namespace Teigha.DatabaseServices
{
    /// <summary>Reads the preview image section a .dwg file points to at offset 0x0D.</summary>
    internal static class DwgPreview
    {
        public static Bitmap Read(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return null;
            try
            {
                using (var r = new BinaryReader(File.OpenRead(path)))
                {
                    r.BaseStream.Position = 0x0D;
                    long at = r.ReadInt32();
                    r.BaseStream.Position = at + 16 + 4;           // sentinel, overall size
                    int count = r.ReadByte();
                    for (int i = 0; i < count; i++)
                    {
                        byte code = r.ReadByte();
                        int start = r.ReadInt32(), size = r.ReadInt32();
                        if (code != 2 && code != 6) continue;        // 2 = BMP (no file header), 6 = PNG
                        r.BaseStream.Position = start;
                        byte[] data = r.ReadBytes(size);
                        if (code == 2)
                        {
                            var bmp = new MemoryStream();
                            var w = new BinaryWriter(bmp);
                            int palette = BitConverter.ToInt16(data, 14) <= 8 ? 4 << BitConverter.ToInt16(data, 14) : 0;
                            w.Write((byte)'B'); w.Write((byte)'M'); w.Write(14 + size); w.Write(0); w.Write(14 + BitConverter.ToInt32(data, 0) + palette);
                            w.Write(data);
                            bmp.Position = 0;
                            return new Bitmap(bmp);
                        }
                        return new Bitmap(new MemoryStream(data));
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ArgumentException || e is IndexOutOfRangeException) { }
            return null;
        }
    }

    /// <summary>A point entity.</summary>
    public sealed class DBPoint : Entity
    {
        public DBPoint() { }
        public DBPoint(Point3d position) { Position = position; }
        public Point3d Position { get; set; }
        public override string DxfName => "POINT";
        public override void TransformBy(Matrix3d m) { Position = Position.TransformBy(m); }
    }
}

namespace Teigha.ApplicationServices
{
    /// <summary>The options object behind Application.Preferences: Files.SupportPath only.</summary>
    public sealed class PreferencesStandIn
    {
        public FilesStandIn Files { get; } = new FilesStandIn();

        public sealed class FilesStandIn
        {
            public string SupportPath { get; set; } = "";
        }
    }
}
