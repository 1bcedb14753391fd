/*
 * Runs a fixed sequence of checks on DcCatalog's URL builder, listing parser, local folder-tree
 * reader and favorite parser, recording a PASS or FAIL line for each. The local-tree checks build
 * a small two-level tree of .txt files under a uniquely named temp folder, read it back through
 * the list and load methods, then delete it in a finally block. The method returns the report
 * lines, with the pass/fail summary last, and sets allPassed only when no check failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ElbeRel.LinearSet;

namespace Geometry;

/// <summary>
/// DRO catalog (DcCatalog): listing-JSON parser, URL builder, the folder-tree browser's
/// LOCAL backend and favorite parsing.
/// </summary>
public static class DcCatalogSelfTest
{
	public static IReadOnlyList<string> Run(out bool allPassed)
	{
		var lines = new List<string>();
		int pass = 0, fail = 0;
		// Local function that captures pass, fail and lines; the optional detail is appended after
		// "--" only on failure, so passing lines stay short.
		void Check(string name, bool ok, string? detail = null)
		{
			if (ok) { pass++; lines.Add("[PASS] " + name); } else { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); }
		}

		// ---- url ----
		Check("root listing URL", DcCatalog.BuildUrl("", "") == "https://catalogapi.example/dc?", DcCatalog.BuildUrl("", ""));
		// The expected value shows spaces encoded as %20 with hyphens kept, and an empty file
		// argument adds no file parameter.
		Check("folder listing URL", DcCatalog.BuildUrl("CURVAS - somente vertical", "")
			== "https://catalogapi.example/dc?folder=CURVAS%20-%20somente%20vertical", DcCatalog.BuildUrl("CURVAS - somente vertical", ""));
		// Only the suffix is compared, so this holds whatever base address BuildUrl uses; folder
		// must come before file.
		Check("fetch URL has both params", DcCatalog.BuildUrl("F", "ITEM.txt").EndsWith("dc?folder=F&file=ITEM.txt"));

		// ---- listing parser (a JSON array of names OR an object) ----
		var a1 = DcCatalog.ParseListing("[\"A\", \"B\", \"C\"]");
		Check("array listing → 3", a1.Count == 3 && a1[0] == "A");
		// For an object, the listing is its keys in document order, and the values are ignored.
		var a2 = DcCatalog.ParseListing("{\"X\": 1, \"Y\": 2}");
		Check("object listing → keys", a2.Count == 2 && a2[0] == "X" && a2[1] == "Y");
		// Unparseable or empty text must yield an empty list, not an exception.
		Check("garbage → empty", DcCatalog.ParseListing("nope").Count == 0);
		Check("empty → empty", DcCatalog.ParseListing("").Count == 0);

		// ---- local tree: build a two-level DRO tree on disk and read it back ----
		string tmp = Path.Combine(Path.GetTempPath(), "dccat_" + Guid.NewGuid().ToString("N").Substring(0, 8));
		// The random 8-hex-digit suffix keeps separate runs from sharing a folder; the finally
		// block deletes the tree recursively and ignores any delete failure.
		try
		{
			Directory.CreateDirectory(Path.Combine(tmp, "FAIXAS"));
			File.WriteAllText(Path.Combine(tmp, "ROOT_ITEM.txt"), "f,L1,0,0.1");
			File.WriteAllText(Path.Combine(tmp, "FAIXAS", "EIXO_DUPLO.txt"), "var w = 3.5\r\nf,SINA_HOR,w/2,0.15");

			var folders = DcCatalog.ListLocalFolders(tmp);
			// The folder list begins with ".." standing for the root, followed by the subfolder
			// names.
			Check("local folders: .. + FAIXAS", folders.Count == 2 && folders[0] == ".." && folders[1] == "FAIXAS", string.Join(",", folders));
			var rootFiles = DcCatalog.ListLocalFiles(tmp, "..");
			// ".." selects files lying directly in the root, and names come back without the .txt
			// extension.
			Check("'..' lists the root items", rootFiles.Count == 1 && rootFiles[0] == "ROOT_ITEM");
			var faixaFiles = DcCatalog.ListLocalFiles(tmp, "FAIXAS");
			Check("subfolder items", faixaFiles.Count == 1 && faixaFiles[0] == "EIXO_DUPLO");

			Check("LoadLocal reads the dctext", DcCatalog.LoadLocal(tmp, "FAIXAS", "EIXO_DUPLO").Contains("var w = 3.5"));
			Check("LoadLocal missing → empty", DcCatalog.LoadLocal(tmp, "FAIXAS", "NOPE") == "");
			Check("missing root → empty lists", DcCatalog.ListLocalFolders(Path.Combine(tmp, "ghost")).Count == 0);
		}
		finally { try { Directory.Delete(tmp, recursive: true); } catch { /* ignore */ } }

		// ---- favorites ----
		bool local; string folder, item;
		// Without a leading backslash the favorite is treated as a cloud entry, split into folder
		// and item at the backslash.
		Check("cloud favorite parses", DcCatalog.TryParseFavorite("FAIXAS\\EIXO_DUPLO", out local, out folder, out item)
			&& !local && folder == "FAIXAS" && item == "EIXO_DUPLO");
		Check("local favorite parses (leading backslash)", DcCatalog.TryParseFavorite("\\FAIXAS\\EIXO_DUPLO", out local, out folder, out item)
			&& local && folder == "FAIXAS" && item == "EIXO_DUPLO");
		// A favorite with no backslash, or an empty string, must be rejected.
		Check("malformed favorite rejected", !DcCatalog.TryParseFavorite("NOPATH", out local, out item, out folder)
			&& !DcCatalog.TryParseFavorite("", out local, out item, out folder));

		allPassed = fail == 0;
		lines.Add($"\n=== DcCatalog: {pass} passed, {fail} failed ===");
		return lines;
	}
}
