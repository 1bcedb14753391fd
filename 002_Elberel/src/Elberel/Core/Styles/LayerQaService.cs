/*
 * Compares the layers a CapStyle declares with a snapshot of the active drawing's layers and
 * reports the differences as Issue records. Compare indexes the drawing layers by name ignoring
 * case, looks up each declared layer first with the style's LayerPrefix prepended and then without
 * it, and passes each match to CompareLayer for colour, linetype and plot-flag checks. The names
 * it matches are collected so a second pass can flag prefixed drawing layers that the style does
 * not declare. A null style or an empty drawing ends the comparison early with a single issue.
 */
using System;
using System.Collections.Generic;
using ElbeRel.Core.Styles;

namespace ElbeRel.Core.Styles
{
    /// <summary>
    /// Snapshot of one layer as it currently exists in the active drawing.
    /// </summary>
    public class DrawingLayerInfo
    {
        public string Name { get; set; }
        public string Color { get; set; }      // AutoCAD colour index as string e.g. "4" / "7"
        public string Linetype { get; set; }   // e.g. "BYLAYER", "Continuous", ...
        public bool Plottable { get; set; }
    }

    /// <summary>
    /// Layer-QA logic: diffs a CapStyle's expected layers against a snapshot of the
    /// drawing's layers and produces a structured issue list.
    /// </summary>
    public class LayerQaService
    {
        /// <summary>
        /// Declared from least to most serious; an Issue whose Severity is never set is Info.
        /// </summary>
        public enum Severity { Info, Warning, Error }

        public class Issue
        {
            public Severity Severity { get; set; }

            /// <summary>"Style" | "Drawing" | "Missing" | "Color" | "Linetype" | "Plottable" | "Extra"</summary>
            public string Category { get; set; }

            /// <summary>The layer (or other item) the issue refers to.</summary>
            public string Subject { get; set; }

            public string Message { get; set; }

            /// <summary>Optional fix hint — e.g. "Run Atualizar DWG to push the style's colour."</summary>
            public string Suggestion { get; set; }
        }

        /// <summary>
        /// An empty result means no declared layer is missing or different and no undeclared
        /// prefixed layer was found.
        /// </summary>
        public List<Issue> Compare(CapStyle style, IReadOnlyList<DrawingLayerInfo> drawingLayers)
        {
            var issues = new List<Issue>();

            if (style == null)
            {
                issues.Add(new Issue
                {
                    Severity = Severity.Error,
                    Category = "Style",
                    Subject = "(none)",
                    Message = "No style loaded.",
                });
                return issues;
            }

            // A null snapshot is treated as empty, so it takes the informational early return
            // below.
            drawingLayers = drawingLayers ?? new List<DrawingLayerInfo>();

            if (drawingLayers.Count == 0)
            {
                issues.Add(new Issue
                {
                    Severity = Severity.Info,
                    Category = "Drawing",
                    Subject = "(drawing)",
                    Message = "The active drawing reported no layers (or there is no active drawing).",
                    Suggestion = "Open the target drawing in CAD before running QA.",
                });
                return issues;
            }

            string prefix = style.LayerPrefix ?? "";

            // Drawings may have layers with the prefix already, or not — try both.
            var drawingByName = new Dictionary<string, DrawingLayerInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (var l in drawingLayers)
            {
                // Null or unnamed entries are skipped; when two layers differ only in case, the
                // later one replaces the earlier in the map.
                if (l == null || string.IsNullOrWhiteSpace(l.Name)) continue;
                drawingByName[l.Name] = l;
            }

            // Holds the drawing names actually matched, so the extra-layer pass does not report
            // them.
            var matchedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // 1) For each expected layer, find the drawing layer + compare props.
            foreach (var expected in style.Layers ?? new List<LayerEntry>())
            {
                if (expected == null || string.IsNullOrWhiteSpace(expected.Name)) continue;
                string expectedName = prefix + expected.Name;

                DrawingLayerInfo found;
                // The prefixed name wins: with prefix 'X_' and declared 'Road', 'X_Road' is tried
                // first and 'Road' only if that is absent; with an empty prefix both lookups use
                // the same name.
                if (!drawingByName.TryGetValue(expectedName, out found))
                    drawingByName.TryGetValue(expected.Name, out found);

                if (found == null)
                {
                    issues.Add(new Issue
                    {
                        Severity = Severity.Warning,
                        Category = "Missing",
                        Subject = expected.Name,
                        Message = string.IsNullOrEmpty(prefix)
                            ? $"Style declares layer '{expected.Name}' but the drawing doesn't have it."
                            : $"Style declares layer '{expected.Name}' (expected '{expectedName}') but the drawing doesn't have it.",
                        Suggestion = "Run \"Atualizar DWG\" to rebuild the drawing's layers from this style.",
                    });
                    continue;
                }

                // found.Name is recorded rather than expectedName, so a layer matched by its
                // unprefixed name is also left out of the extra-layer pass.
                matchedNames.Add(found.Name);
                CompareLayer(expected, found, issues);
            }

            // 2) Drawing layers with the style's prefix that the style doesn't know about.
            if (!string.IsNullOrEmpty(prefix))
            {
                // Runs only with a non-empty prefix, because every name starts with an empty
                // prefix and all unmatched layers would otherwise be reported.
                foreach (var dwLayer in drawingLayers)
                {
                    if (dwLayer == null || string.IsNullOrWhiteSpace(dwLayer.Name)) continue;
                    if (matchedNames.Contains(dwLayer.Name)) continue;
                    // The prefix test ignores case, matching the case-insensitive lookups above.
                    if (!dwLayer.Name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) continue;

                    issues.Add(new Issue
                    {
                        Severity = Severity.Info,
                        Category = "Extra",
                        Subject = dwLayer.Name,
                        Message = "Drawing has this prefixed layer but the style doesn't declare it.",
                        Suggestion = "Add it to the style, or purge it from the drawing if it's stale.",
                    });
                }
            }

            return issues;
        }

        private static void CompareLayer(LayerEntry style, DrawingLayerInfo dwg, List<Issue> issues)
        {
            // Colour: compared case-insensitively; an empty style colour skips the check.
            string expColor = (style.Color ?? "").Trim();
            // When the style sets a colour, a drawing layer that reports no colour counts as
            // different.
            string actColor = (dwg.Color ?? "").Trim();
            if (!string.IsNullOrEmpty(expColor) && !string.Equals(expColor, actColor, StringComparison.OrdinalIgnoreCase))
            {
                issues.Add(new Issue
                {
                    Severity = Severity.Warning,
                    Category = "Color",
                    Subject = dwg.Name,
                    Message = $"Colour differs — style '{expColor}', drawing '{actColor}'.",
                    Suggestion = "Run \"Atualizar DWG\" to push the style's colour to the drawing.",
                });
            }

            string expLt = (style.Linetype ?? "").Trim();
            string actLt = (dwg.Linetype ?? "").Trim();
            // Same rule as colour: an empty style linetype skips the check; otherwise trimmed
            // names are compared ignoring case, so 'continuous' matches 'Continuous'.
            if (!string.IsNullOrEmpty(expLt) && !string.Equals(expLt, actLt, StringComparison.OrdinalIgnoreCase))
            {
                issues.Add(new Issue
                {
                    Severity = Severity.Warning,
                    Category = "Linetype",
                    Subject = dwg.Name,
                    Message = $"Linetype differs — style '{expLt}', drawing '{actLt}'.",
                    Suggestion = "Run \"Atualizar DWG\", and confirm the linetype is loaded in the drawing.",
                });
            }

            // The plot flag has no skip case and is compared on every matched layer.
            if (style.Plotable != dwg.Plottable)
            {
                issues.Add(new Issue
                {
                    Severity = Severity.Warning,
                    Category = "Plottable",
                    Subject = dwg.Name,
                    Message = $"Plottable differs — style '{style.Plotable}', drawing '{dwg.Plottable}'.",
                    Suggestion = "Run \"Atualizar DWG\" to align the plot flag.",
                });
            }
        }
    }
}
