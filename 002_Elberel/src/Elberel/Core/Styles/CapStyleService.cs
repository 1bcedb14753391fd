/*
 * Converts CapStyle objects to and from JSON text and .style files, and validates them at each
 * boundary. Reading runs from Load, which checks and reads the file, into LoadFromJson.
 * LoadFromJson deserialises with the shared settings, fills in LayerDomains when it is absent and
 * ends in Validate. Writing runs from Save or SaveAs, which validate first, into WriteToFile,
 * while ToJson does the same serialise step without touching disk. Those three paths serialise,
 * reparse the text and drop every property whose name ends in an underscore. Missing files, bad
 * JSON and validation errors come back as ServiceResult messages, whereas SerializeToJson skips
 * validation and stripping and lets exceptions through.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElbeRel.Core.Styles
{
    /// <summary>
    /// Application service for CapStyle lifecycle operations.
    /// Caller supplies raw JSON strings or file paths;
    /// the service returns deserialised and validated CapStyle instances.
    /// </summary>
    public class CapStyleService
    {
        // ------------------------------------------------------------------
        // Fields
        // ------------------------------------------------------------------

        private readonly CapStyleValidator _validator = new CapStyleValidator();

        // Serialiser settings used for Load/Save/ToJson operations:
        //   Indented format — suitable for direct file writing
        //   Null values omitted
        //   Default values omitted
        private static readonly JsonSerializerSettings SerialiserSettings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore,
            Converters = new List<JsonConverter>() { new CapStyleConverter() }
        };

        // ------------------------------------------------------------------
        // Public API
        // ------------------------------------------------------------------

        /// <summary>
        /// Load and validate a .style file from the specified path.
        /// </summary>
        public ServiceResult<CapStyle> Load(string filePath)
        {
            // Null, empty and whitespace-only paths are rejected first, so File.Exists and
            // File.ReadAllText never receive them and the caller gets one readable message.
            if (string.IsNullOrWhiteSpace(filePath))
                return ServiceResult<CapStyle>.Fail("File path must not be empty.");

            // File.Exists also returns false when the path is malformed or cannot be checked, so
            // those paths end with this "not found" message too.
            if (!File.Exists(filePath))
                return ServiceResult<CapStyle>.Fail(
                    $"File not found: {filePath}");

            string rawJson;
            // Any exception while reading becomes a failed result instead of escaping to the
            // caller, for example a file that is locked or deleted after the existence check.
            try
            {
                rawJson = File.ReadAllText(filePath);
            }
            catch (System.Exception ex)
            {
                // Only the exception message is kept, so the caller does not get the exception
                // type or stack.
                return ServiceResult<CapStyle>.Fail(
                    $"Could not read file: {ex.Message}");
            }

            // Parsing, the LayerDomains fallback and validation all live in LoadFromJson, so text
            // from a file and text passed in directly go through identical rules.
            return LoadFromJson(rawJson);
        }

        /// <summary>
        /// Create a new CapStyle instance with all dictionaries, lists,
        /// and nested objects fully initialised with safe defaults.
        /// The returned object is ready to serialise — no null collections.
        /// </summary>
        public CapStyle CreateNew(string layerPrefix = "ELBEREL_")
        {
            // Every collection is assigned, so the object can be edited or serialised without null
            // checks. Flag-like settings such as SheetUseMcinModel are strings holding "false",
            // not booleans. Each Reports entry repeats its dictionary key in Key and starts with
            // no columns and StartLine 2. Each Layers entry gets a fresh Guid as Id, so ids differ
            // from one call to the next, and each reuses its Name as CapVar. In LayerDomains,
            // specific patterns such as SINA_HOR_BR*MAN come before the broader SINA_HOR_BR* with
            // the same prefix.
            var style = new CapStyle
            {
                Name = "new.style",
                DecimalSeparator = "Comma",
                KmFormat = "0+000",
                LayerPrefix = layerPrefix,
                FormatoModelspaceUnits = "meters",
                FormatoPaperspaceUnits = "millimeters",
                FormatoVpGapBetween = "0",
                FormatoScaleDefault = "1:1000",
                SheetSplit = "none",
                SheetGroup = "none",
                SheetNumbering = "global",
                SheetUseMcinModel = "false",
                SheetUseMcinPaper = "false",
                SheetUseWipeOuts = "false",
                SheetUseMatchlinesModel = "false",
                SheetUseMatchlinesPaper = "false",
                MultipleTitleFramesPerLayout = "false",
                OneTitleFramePerLayout = "false",

                // --- Initialised collections (no nulls) ---
                CtbFiles = new List<string>(),
                Formato = new Dictionary<string, FormatoEntry>(),
                TitleBlockAttributes = new Dictionary<string, TitleBlockAttribute>(),
                SheetDisciplines = new List<SheetDiscipline>(),
                SheetUsualScales = new List<int> { 500, 1000, 2000 },

                // Reference lists of allowed values
                DataTypes = new Dictionary<string, List<string>>
                {
                    { "Placa.Estilo", new List<string>
                        { "ParalelaAoEixo_LinhaSuporteQuebrada",
                          "ParalelaAoEixo_LinhaSuporteDireta",
                          "PerpendicularAoEixo" }
                    },
                    { "PosicaoPlacaRemover", new List<string>
                        { "Detect", "AtLeft", "AtRigth", "Below", "Above" }
                    }
                },

                // --- Scalar defaults ---
                PlacaEstilo = "ParalelaAoEixo_LinhaSuporteQuebrada",
                PosicaoPlacaRemover = "Detect",
                PlacaImplantarStyle = "Normal",
                PlacaRemoverStyle = "XShapedGray",
                PlacaManterStyle = "GrayShaded",
                PlacaAttributeHeight = 1.5,

                PlacaAttributes = new List<PlacaAttribute>(),
                PlacaAttributesInvisible = new List<PlacaAttribute>(),
                PropertySets = new List<PropertySet>(),

                // --- Reports — standard report keys ---
                Reports = new Dictionary<string, ReportDefinition>
                {
                    { "Vertical.Aplicação", new ReportDefinition
                        { Key = "Vertical.Aplicação", Columns = new List<string>(), StartLine = 2 }
                    },
                    { "Vertical.Cadastro", new ReportDefinition
                        { Key = "Vertical.Cadastro", Columns = new List<string>(), StartLine = 2 }
                    },
                    { "Vertical.Completa", new ReportDefinition
                        { Key = "Vertical.Completa", Columns = new List<string>(), StartLine = 2 }
                    },
                    { "Horizontal", new ReportDefinition
                        { Key = "Horizontal", Columns = new List<string>(), StartLine = 2 }
                    },
                    { "HorizontalManual", new ReportDefinition
                        { Key = "HorizontalManual", Columns = new List<string>(), StartLine = 2 }
                    },
                    { "Segurança", new ReportDefinition
                        { Key = "Segurança", Columns = new List<string>(), StartLine = 2 }
                    },
                    { "Tachas", new ReportDefinition
                        { Key = "Tachas", Columns = new List<string>(), StartLine = 2 }
                    },
                    { "Porticos", new ReportDefinition
                        { Key = "Porticos", Columns = new List<string>(), StartLine = 2 }
                    },
                    { "CurvasTratamento", new ReportDefinition
                        { Key = "CurvasTratamento", Columns = new List<string>(), StartLine = 2 }
                    }
                },

                LayerDomains = new List<LayerDomain>
                {
                    new LayerDomain { Pattern = "SINA_HOR_BR*IMP*",  Color = "255", Name = "Horiz. Branca Implantar"   },
                    new LayerDomain { Pattern = "SINA_HOR_BR*MAN",   Color = "253", Name = "Horiz. Branca Manter"      },
                    new LayerDomain { Pattern = "SINA_HOR_BR*REM",   Color = "10",  Name = "Horiz. Branca Remoção"     },
                    new LayerDomain { Pattern = "SINA_HOR_BR*REV",   Color = "3",   Name = "Horiz. Branca Revitalizar" },
                    new LayerDomain { Pattern = "SINA_HOR_BR*",      Color = "255", Name = "Horiz. Branca"             },
                    new LayerDomain { Pattern = "SINA_HOR_AM*IMP*",  Color = "40",  Name = "Horiz. Amarela Implantar"  },
                    new LayerDomain { Pattern = "SINA_HOR_AM*MAN",   Color = "253", Name = "Horiz. Amarela Manter"     },
                    new LayerDomain { Pattern = "SINA_HOR_AM*REM",   Color = "6",   Name = "Horiz. Amarela Remoção"    },
                    new LayerDomain { Pattern = "SINA_HOR_AM*REV",   Color = "4",   Name = "Horiz. Amarela Revitalizar"},
                    new LayerDomain { Pattern = "SINA_HOR_AM*",      Color = "40",  Name = "Horiz. Amarela"            },
                    new LayerDomain { Pattern = "SINA_VERT*",        Color = "7",   Name = "Sinalização Vertical"      },
                    new LayerDomain { Pattern = "DEF_IMP*",          Color = "7",   Name = "Defensa Implantar"         },
                    new LayerDomain { Pattern = "DEF_MAN",           Color = "43",  Name = "Defensa Manter"            }
                },

                Layers = new List<LayerEntry>
                {
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "SINA_HOR_BR_MANUAL", ColorRaw = 255, Plotable = true,  Linetype = "Continuous", Description = "Sinalização horizontal: branca, execução manual", CapVar = "SINA_HOR_BR_MANUAL" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "SINA_HOR_AM_MANUAL", ColorRaw = 40,  Plotable = true,  Linetype = "Continuous", Description = "Sinalização horizontal: amarela, execução manual", CapVar = "SINA_HOR_AM_MANUAL" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "SINA_VERT_IMP",    ColorRaw = 5,   Plotable = true,  Linetype = "Continuous", Description = "Sinalização vertical implantar", CapVar = "SINA_VERT_IMP" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "SINA_VERT_MAN",    ColorRaw = 2,   Plotable = true,  Linetype = "Continuous", Description = "Sinalização vertical manter", CapVar = "SINA_VERT_MAN" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "SINA_VERT_REM",    ColorRaw = 1,   Plotable = true,  Linetype = "Continuous", Description = "Sinalização vertical remover", CapVar = "SINA_VERT_REM" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "INFO",              ColorRaw = 2,   Plotable = true,  Linetype = "Continuous", Description = "Informação", CapVar = "INFO" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "TALUDE",            ColorRaw = 45,  Plotable = true,  Linetype = "Continuous", Description = "Talude", CapVar = "TALUDE" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "EIXO",              ColorRaw = 6,   Plotable = false, Linetype = "Continuous", Description = "Eixo", CapVar = "EIXO" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "VP",                ColorRaw = 6,   Plotable = false, Linetype = "Continuous", Description = "Elementos plotáveis: viewport", CapVar = "VP" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "VIEWPORT",          ColorRaw = 6,   Plotable = false, Linetype = "Continuous", Description = "Elementos plotáveis: viewport", CapVar = "VIEWPORT" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "FOLHA",             ColorRaw = 6,   Plotable = false, Linetype = "Continuous", Description = "Representação formato em model space", CapVar = "FOLHA" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "ESTACA",            ColorRaw = 5,   Plotable = true,  Linetype = "Continuous", Description = "Estaca", CapVar = "ESTACA" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "FORMATO",           ColorRaw = 6,   Plotable = true,  Linetype = "Continuous", Description = "Formato em paper space", CapVar = "FORMATO" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "CANTEIRO",          ColorRaw = 97,  Plotable = true,  Linetype = "Continuous", Description = "Canteiro central", CapVar = "CANTEIRO" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "DEF_IMP",           ColorRaw = 150, Plotable = true,  Linetype = "DEFENSA", Description = "Defensa a implantar", CapVar = "DEF_IMP" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "DEF_MAN",           ColorRaw = 2,   Plotable = true,  Linetype = "DEFENSA", Description = "Defensa a manter", CapVar = "DEF_MAN" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "DEF_REM",           ColorRaw = 10,  Plotable = true,  Linetype = "DEFENSA", Description = "Defensa a remover", CapVar = "DEF_REM" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "PISTA",             ColorRaw = 252, Plotable = true,  Linetype = "Continuous", Description = "Leito carroçável", CapVar = "PISTA" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "PONTE",             ColorRaw = 251, Plotable = true,  Linetype = "Continuous", Description = "Elementos de via: ponte genérica", CapVar = "PONTE" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "PONTE_ASFALTADA",   ColorRaw = 251, Plotable = true,  Linetype = "Continuous", Description = "Elementos de via: ponte asfaltada", CapVar = "PONTE_ASFALTADA" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "BARREIRA_IMP",      ColorRaw = 150, Plotable = true,  Linetype = "BARREIRA", Description = "Barreira a implantar", CapVar = "BARREIRA_IMP" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "BARREIRA_MAN",      ColorRaw = 2,   Plotable = true,  Linetype = "BARREIRA", Description = "Barreira a manter", CapVar = "BARREIRA_MAN" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "BARREIRA_REM",      ColorRaw = 10,  Plotable = true,  Linetype = "BARREIRA", Description = "Barreira a remover", CapVar = "BARREIRA_REM" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "ACOSTA",            ColorRaw = 253, Plotable = true,  Linetype = "Continuous", Description = "Acostamento", CapVar = "ACOSTA" },
                    new LayerEntry { Id = System.Guid.NewGuid().ToString(), Name = "CONCRETO",          ColorRaw = 253, Plotable = true,  Linetype = "Continuous", Description = "Elementos em concreto", CapVar = "CONCRETO" }
                }
            };

            // The new style is returned without going through Validate. Save, SaveAs and ToJson
            // validate it before it is written.
            return style;
        }

        /// <summary>
        /// Deserialise and validate a style from its JSON content.
        /// </summary>
        public ServiceResult<CapStyle> LoadFromJson(string json)
        {
            // Blank text fails here, before Json.NET would have to handle an empty document.
            if (string.IsNullOrWhiteSpace(json))
                return ServiceResult<CapStyle>.Fail("JSON content is empty.");

            CapStyle style;
            // Only JsonException is caught, which covers malformed text and mismatches that
            // Json.NET reports. Any other exception raised while deserialising, including one from
            // CapStyleConverter, goes to the caller.
            try
            {
                // Reading uses the same settings object as writing, so CapStyleConverter is
                // registered for both directions.
                style = JsonConvert.DeserializeObject<CapStyle>(json, SerialiserSettings);
            }
            catch (JsonException ex)
            {
                return ServiceResult<CapStyle>.Fail($"JSON parse error: {ex.Message}");
            }

            // A document consisting of just the literal null deserialises without error to a null
            // object. It is stopped here, before the LayerDomains fallback would dereference it.
            if (style == null)
                return ServiceResult<CapStyle>.Fail("Deserialised style is null.");

            // Post-load: apply LayerDomain defaults for older style files that lack the field
            if (style.LayerDomains == null)
            {
                // The fallback has eight entries, covering only SINA_HOR_BR and SINA_HOR_AM
                // patterns, fewer than CreateNew supplies. A file that has LayerDomains keeps its
                // own value, even if it is an empty list, because only null triggers this.
                style.LayerDomains = new List<LayerDomain>
                {
                    new LayerDomain { Pattern = "SINA_HOR_BR*MAN",   Color = "253", Name = "Horiz. Branca Manter"      },
                    new LayerDomain { Pattern = "SINA_HOR_BR*REM",   Color = "10",  Name = "Horiz. Branca Remoção"     },
                    new LayerDomain { Pattern = "SINA_HOR_BR*REV",   Color = "3",   Name = "Horiz. Branca Revitalizar" },
                    new LayerDomain { Pattern = "SINA_HOR_BR*",      Color = "255", Name = "Horiz. Branca"             },
                    new LayerDomain { Pattern = "SINA_HOR_AM*MAN",   Color = "253", Name = "Horiz. Amarela Manter"     },
                    new LayerDomain { Pattern = "SINA_HOR_AM*REM",   Color = "6",   Name = "Horiz. Amarela Remoção"    },
                    new LayerDomain { Pattern = "SINA_HOR_AM*REV",   Color = "4",   Name = "Horiz. Amarela Revitalizar"},
                    new LayerDomain { Pattern = "SINA_HOR_AM*",      Color = "40",  Name = "Horiz. Amarela"            }
                };
            }

            // Validation runs after the fallback, so the validator sees LayerDomains already
            // filled in for files that lacked it.
            return Validate(style);
        }

        /// <summary>
        /// Run the validation pass on an already-deserialised style.
        /// </summary>
        public ServiceResult<CapStyle> Validate(CapStyle style)
        {
            // Save, SaveAs and ToJson all route caller-supplied styles through this method, so
            // this null check covers them as well.
            if (style == null)
                return ServiceResult<CapStyle>.Fail("Style must not be null.");

            // The validator returns its findings as a collection. An empty collection means the
            // style passed, and otherwise every message, not just the first, goes into the failed
            // result.
            var errors = _validator.Validate(style);
            if (errors.Any())
                return ServiceResult<CapStyle>.Fail(errors);

            return ServiceResult<CapStyle>.Ok(style);
        }

        /// <summary>
        /// Serialise the style and write it to the specified file path.
        /// Validates before writing — invalid styles are rejected.
        /// </summary>
        public ServiceResult Save(CapStyle style, string filePath)
        {
            // Save does not check the path itself. An empty or invalid path, or a folder that does
            // not exist, comes back as a write failure from WriteToFile, because Save does not
            // create folders the way SaveAs does.
            var validation = Validate(style);
            if (!validation.Success)
                return ServiceResult.Fail(validation.Errors);

            return WriteToFile(style, filePath);
        }

        /// <summary>
        /// Save to a new file path. Ensures the target directory exists
        /// before writing. Validates before writing.
        /// </summary>
        public ServiceResult SaveAs(CapStyle style, string newFilePath)
        {
            // The path is checked before validation, so an empty target fails with this message
            // even when the style is also invalid.
            if (string.IsNullOrWhiteSpace(newFilePath))
                return ServiceResult.Fail("Target file path must not be empty.");

            // Validation runs before any folder is created, so an invalid style leaves the file
            // system untouched.
            var validation = Validate(style);
            if (!validation.Success)
                return ServiceResult.Fail(validation.Errors);

            // Ensure target directory exists
            string directory = Path.GetDirectoryName(newFilePath);
            // GetDirectoryName returns an empty string for a bare name such as a.style, so
            // creation is skipped and the write goes to the current directory. For
            // out/styles/a.style it returns out/styles, which is created here along with any
            // missing parent folders.
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                try
                {
                    Directory.CreateDirectory(directory);
                }
                catch (System.Exception ex)
                {
                    // A failure such as missing permissions is returned with the exception
                    // message, and no write is attempted.
                    return ServiceResult.Fail(
                        $"Could not create directory: {ex.Message}");
                }
            }

            return WriteToFile(style, newFilePath);
        }

        /// <summary>
        /// Serialise the style to a JSON string without writing to disk.
        /// </summary>
        public ServiceResult<string> ToJson(CapStyle style)
        {
            // ToJson applies the same validation as Save, so an invalid style returns errors
            // rather than text.
            var validation = Validate(style);
            if (!validation.Success)
                return ServiceResult<string>.Fail(validation.Errors);

            try
            {
                // The shared settings ask for indented output and leave out null and
                // default-valued members, such as numeric zero or false.
                string rawJson = JsonConvert.SerializeObject(style, SerialiserSettings);
                // The text is then reparsed and cleared of underscore-suffixed keys, so the result
                // matches what WriteToFile puts on disk.
                string cleanJson = StripAlternateKeys(rawJson);
                return ServiceResult<string>.Ok(cleanJson);
            }
            catch (System.Exception ex)
            {
                // Exceptions from the serialiser or converter become a failed result. Failures
                // inside the stripping step never reach this catch, because StripAlternateKeys
                // handles its own and returns the text unchanged.
                return ServiceResult<string>.Fail($"Serialisation error: {ex.Message}");
            }
        }

        /// <summary>
        /// Serialise the style to indented JSON without validation,
        /// keeping default values and alternate keys.
        /// </summary>
        public string SerializeToJson(CapStyle style)
        {
            // Unlike ToJson, nothing is validated and underscore-suffixed keys are kept.
            // Default-valued members are written, because DefaultValueHandling stays at its
            // Include default. Any serialisation exception goes to the caller.
            return JsonConvert.SerializeObject(style, new JsonSerializerSettings
            {
                Converters = new List<JsonConverter>() { new CapStyleConverter() },
                Formatting = Formatting.Indented,
                NullValueHandling = NullValueHandling.Ignore
            });
        }

        // ------------------------------------------------------------------
        // Private helpers
        // ------------------------------------------------------------------

        private ServiceResult WriteToFile(CapStyle style, string filePath)
        {
            try
            {
                // The style is serialised and cleaned entirely in memory before File.WriteAllText
                // runs, so a serialisation error leaves any existing file unchanged.
                string rawJson = JsonConvert.SerializeObject(style, SerialiserSettings);
                string cleanJson = StripAlternateKeys(rawJson);
                // File.WriteAllText replaces an existing file's whole content. It throws when the
                // folder is missing or the path is empty, and the catch below turns that into a
                // failed result.
                File.WriteAllText(filePath, cleanJson);
                return ServiceResult.Ok();
            }
            catch (System.Exception ex)
            {
                return ServiceResult.Fail($"Could not write file: {ex.Message}");
            }
        }

        /// <summary>
        /// Walk the JSON tree and remove all properties whose name ends with an
        /// underscore. These are alternate serialisation keys that must not
        /// appear in .style files.
        /// </summary>
        private static string StripAlternateKeys(string json)
        {
            try
            {
                // JObject.Parse needs an object at the root and rereads the whole text, so every
                // save serialises, parses and serialises again. Root values that are not objects
                // fall through to the catch below.
                var root = JObject.Parse(json);
                StripAlternateKeysFromObject(root);
                // The tree is written back indented regardless of how the input was formatted,
                // matching the formatting in SerialiserSettings.
                return root.ToString(Formatting.Indented);
            }
            catch
            {
                // If the JSON is malformed for any reason, return it unchanged
                // rather than losing the serialised content silently.
                return json;
            }
        }

        /// <summary>
        /// Removes underscore-suffixed properties from obj in place, then descends into the values
        /// that remain. For example, {"a_":1,"b":{"c_":2,"d":3}} becomes {"b":{"d":3}}.
        /// </summary>
        private static void StripAlternateKeysFromObject(JObject obj)
        {
            // Names are collected into a list first, because removing properties while enumerating
            // obj.Properties() would change the sequence being iterated and throw.
            var keysToRemove = obj.Properties()
                                  .Where(p => p.Name.EndsWith("_"))
                                  .Select(p => p.Name)
                                  .ToList();

            // Removal happens before the recursion below, so removed values are dropped together
            // with everything nested inside them and are never visited.
            foreach (var key in keysToRemove)
                obj.Remove(key);

            // Recurse into nested objects and arrays
            foreach (var prop in obj.Properties())
            {
                // Only object and array values are descended into. Strings, numbers and other
                // primitives cannot hold properties.
                if (prop.Value is JObject childObj)
                    StripAlternateKeysFromObject(childObj);
                else if (prop.Value is JArray arr)
                    StripAlternateKeysFromArray(arr);
            }
        }

        /// <summary>
        /// Only object items are cleaned, through the object walker. Primitive items and arrays
        /// nested directly inside an array are left as they are.
        /// </summary>
        private static void StripAlternateKeysFromArray(JArray arr)
        {
            foreach (var item in arr)
            {
                if (item is JObject itemObj)
                    StripAlternateKeysFromObject(itemObj);
            }
        }
    }
}
