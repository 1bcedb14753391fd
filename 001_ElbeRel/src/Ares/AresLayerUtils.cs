using System.Text;
using Teigha.Colors;
using Teigha.DatabaseServices;

namespace ElbeRel.Ares;

/// <summary>
/// Utilidades para layers de DWG.
/// </summary>
public static class AresLayers
{
    private const string InvalidChars = "<>/\\\":;?*|,=`";

    /// <summary>Sanitiza un nombre de layer (',' -> '.', quita caracteres inválidos o devuelve layer "0").</summary>
    public static string Sanitize(string lay)
    {
        if (string.IsNullOrEmpty(lay)) return "0";

        // Reemplazar comas decimales por puntos si las hubiera
        lay = lay.Trim().Replace(',', '.');

        var sb = new StringBuilder(lay.Length);
        foreach (var ch in lay)
            if (InvalidChars.IndexOf(ch) < 0)
                sb.Append(ch);

        var result = sb.ToString().Trim();
        return result.Length == 0 ? "0" : result;
    }

    /// <summary>Asegura que el layer existe, con el color ACI indicado (0 = default del layer).</summary>
    public static string EnsureLayer(Database db, Transaction tr, string name, short aci = 0)
    {
        var lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
        if (lt.Has(name))
        {
            var existing = (LayerTableRecord)tr.GetObject(lt[name], OpenMode.ForRead);
            // Asegurarnos de que el layer esté visible y descongelado
            if (existing.IsFrozen || existing.IsOff)
            {
                existing.UpgradeOpen();
                if (existing.IsFrozen) existing.IsFrozen = false;
                if (existing.IsOff)    existing.IsOff    = false;
            }
            return name;
        }

        lt.UpgradeOpen();
        var ltr = new LayerTableRecord { Name = name };
        if (aci > 0)
            ltr.Color = Teigha.Colors.Color.FromColorIndex(Teigha.Colors.ColorMethod.ByAci, aci);

        lt.Add(ltr);
        tr.AddNewlyCreatedDBObject(ltr, true);
        return name;
    }

    /// <summary>Ensures the sanitized layer (new: ACI colour and lineweight) and returns its name.</summary>
    public static string Ensure(Database db, Transaction tr, string name, int aci,
                                LineWeight lineWeight = LineWeight.ByLineWeightDefault)
    {
        string layer = Sanitize(name);
        var lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
        bool isNew = !lt.Has(layer);
        EnsureLayer(db, tr, layer, (short)aci);
        if (isNew)
            ((LayerTableRecord)tr.GetObject(lt[layer], OpenMode.ForWrite)).LineWeight = lineWeight;
        return layer;
    }
}
