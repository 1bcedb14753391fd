/*
 * Prepares editable grids for batch input and reads them back as string rows. Setup gives a grid
 * lettered columns A–D and hooks Ctrl+V to PasteClipboard, which grows the grid through
 * EnsureColumns. ReadRows collects the rows, while LetterToIndex, CellAt and TryNum turn column
 * letters and cell text into indices and numbers.
 */
using System.Globalization;
using System.Windows.Forms;

namespace ElbeRel.Batch;

/// <summary>Shared DataGridView setup + clipboard paste logic for batch grids.</summary>
public static class BatchGridHelper
{
    /// <summary>
    /// Ctrl+V appends pasted rows below existing ones instead of replacing them, and the key is
    /// marked handled after pasting.
    /// </summary>
    public static void Setup(DataGridView g)
    {
        g.AllowUserToAddRows = true;
        g.AllowUserToDeleteRows = true;
        g.RowHeadersWidth = 30;
        g.EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
        EnsureColumns(g, 4);
        g.KeyDown += (_, e) =>
        {
            // Ctrl+V -> paste clipboard into grid
            if (e.Control && e.KeyCode == Keys.V)
            {
                PasteClipboard(g, replace: false);
                e.Handled = true;
            }
        };
    }

    /// <summary>
    /// This is base 26 with no zero digit, using divide then subtract one, so 25 gives Z and 26
    /// gives AA: 26 % 26 is A, n becomes 0, which adds another A, then -1 ends the loop.
    /// </summary>
    public static string ColumnLetter(int index0)
    {
        var s = "";
        var n = index0;
        do
        {
            s = (char)('A' + (n % 26)) + s;
            n = n / 26 - 1;
        } while (n >= 0);
        return s;
    }

    /// <summary>
    /// Reverses ColumnLetter by counting A as 1, so AA is 1*26+1 = 27, returned as 26; empty or
    /// non-letter text gives -1.
    /// </summary>
    public static int LetterToIndex(string? letter)
    {
        letter = (letter ?? "").Trim().ToUpperInvariant();
        if (letter.Length == 0) return -1;
        var r = 0;
        foreach (var c in letter)
        {
            if (c < 'A' || c > 'Z') return -1;
            r = r * 26 + (c - 'A' + 1);
        }
        return r - 1;
    }

    public static void EnsureColumns(DataGridView g, int count)
    {
        while (g.Columns.Count < count)
        {
            var i = g.Columns.Count;
            g.Columns.Add("col" + i, ColumnLetter(i));
            g.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
            g.Columns[i].Width = 90;
        }
    }

    /// <summary>Parse clipboard text (TSV) into the grid.</summary>
    public static void PasteClipboard(DataGridView g, bool replace)
    {
        string text;
        try { text = Clipboard.GetText(); }
        catch { return; }
        if (string.IsNullOrEmpty(text)) return;

        if (replace) g.Rows.Clear();
        // Lines are split on LF with any trailing CR trimmed, so CRLF text pastes the same;
        // whitespace-only lines add no row, and the columns grow to fit the widest line.
        var lines = text.Split('\n');
        foreach (var raw in lines)
        {
            var line = raw.TrimEnd('\r');
            if (line.Trim().Length == 0) continue;
            var parts = line.Split('\t');
            EnsureColumns(g, parts.Length);
            var r = g.Rows.Add();
            for (var i = 0; i < parts.Length; i++)
                g.Rows[r].Cells[i].Value = parts[i];
        }
    }

    /// <summary>Visit every non-empty data row: each cell's text in column order.</summary>
    public static List<string[]> ReadRows(DataGridView g)
    {
        var rows = new List<string[]>();
        foreach (DataGridViewRow row in g.Rows)
        {
            if (row.IsNewRow) continue;
            // Each array spans every column, null cells become empty strings, and rows whose cells
            // are all blank are dropped.
            var vals = new string[g.Columns.Count];
            var any = false;
            for (var c = 0; c < g.Columns.Count; c++)
            {
                vals[c] = row.Cells[c].Value?.ToString() ?? "";
                if (vals[c].Trim().Length > 0) any = true;
            }
            if (any) rows.Add(vals);
        }
        return rows;
    }

    public static void FillLetterCombo(ComboBox combo, DataGridView g)
    {
        var current = combo.Text;
        combo.Items.Clear();
        combo.Items.Add("");
        for (var i = 0; i < g.Columns.Count; i++)
            combo.Items.Add(ColumnLetter(i));
        combo.Text = current;
    }

    public static string CellAt(string[] row, int index) =>
        (index >= 0 && index < row.Length) ? (row[index] ?? "").Trim() : "";

    public static bool TryNum(string s, out double v)
    {
        // A comma is read as the decimal point, so 1,5 parses as 1.5.
        s = (s ?? "").Trim().Replace(',', '.');
        return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
    }
}
