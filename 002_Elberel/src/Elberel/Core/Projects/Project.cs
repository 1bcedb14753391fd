using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Geometry;
using ElbeRel.Core.Coordinates;
using ElbeRel.Core.Styles;

namespace ElbeRel.Core.Projects
{
    /// <summary>
    /// Project context façade.
    /// <para>
    /// Stores project-level settings (coordinate system, folders, alignment, signs library, …)
    /// inside a <c>project.config</c> JSON file located at the project root folder. DWG-dictionary
    /// values are still read as a fallback when an item is not in the config file. All host
    /// (drawing / UI) coupling goes through an <see cref="IProjectHost"/> instance.
    /// </para>
    /// </summary>
    public sealed class Project
    {
        // ---******************** PROJECT CONFIG KEYS ****************************** -
        public const string ELBEREL_PROJ_PATH = "ElbeRel.Alignment.Path";
        public const string ELBEREL_COORD_SYS = "ElbeRel.CoordSys";
        /// <summary>Legacy DWG-dictionary key for the coordinate system.</summary>
        public const string DWG_COORDSYS = "elberel.dwg.coordsys";
        public const string ELBEREL_CL_FILE = "ElbeRel.Alignment.Name";
        public const string ELBEREL_PROJ_FOLDERS_EIXOS = "ElbeRel.Folders.Alignments";
        public const string ELBEREL_PROJ_FOLDERS_DC = "ElbeRel.Folders.LinearSet";
        public const string ELBEREL_PROJ_FOLDERS_PRESETS = "ElbeRel.Folders.Presets";
        public const string PLACAPRO_FOLDERS = "ElbeRel.Folders.Placapro";
        public const string ELBEREL_PROJ_FOLDERS_BIBL = "ElbeRel.Folders.Biblioteca";
        public const string ELBEREL_PROJ_FOLDERS_INSCR_PAV = "ElbeRel.Folders.InscrPav";
        public const string ELBEREL_PROJ_FOLDERS_PLACAS_CONVENCIONAIS = "ElbeRel.Folders.PlacasConvencionais";
        public const string ELBEREL_PROJ_FOLDERS_PLACAS_COMUNS = "ElbeRel.Folders.PlacasComuns";
        public const string ELBEREL_PROJ_FOLDERS_PLACAS_PROPOSTAS = "ElbeRel.Folders.Placaspropostas";
        /// <summary>File name of the project config file located at the project root folder.</summary>
        public const string PROJECT_CONFIG_FILE = "project.config";
        /// <summary>Default (non-tag-specific) section of the project config file.</summary>
        public const string DefaultTag = "General";

        // Legacy DWG-dictionary folder keys (read-only fallbacks)
        private const string DWG_PASTA_PLACAS_CONVENCIONAIS = "elberel.dwg.folder.placasoficials";
        private const string DWG_PASTA_PLACAS_COMUM = "elberel.dwg.folder.placascommon";
        private const string DWG_PASTA_PLACAS_CUSTOM = "elberel.dwg.folder.placascustom";
        private const string DWG_PASTA_LIBRARY = "elberel.dwg.folder.library";

        public const string ELBEREL_PARADIGMA = "ElbeRel.Paradigm";
        public const string PARADIGMA_ELBEREL_DEFAULT = "elberel.default";
        private const string DWG_STYLE = "elberel.dwg.style";

        // User-preference keys for the "last used project" feature
        private const string ELBEREL_PREF_LAST_USED_PROJ_PATH = "ElbeRel.LastUsedProj";
        private const string ELBEREL_PREF_LAST_USED_CL = "ElbeRel.LastUsedCl";

        private readonly IProjectHost _host;
        private CapStyle _styleBase;

        /// <summary>Host-supplied culture (default <see cref="ProjectCulture.Generic"/>).</summary>
        public ProjectCulture Culture { get; set; } = ProjectCulture.Generic;

        /// <summary>Coordinate system currently set by the user for this session (not persisted).</summary>
        public string TempCoordSys { get; set; } = "";

        /// <summary>In-memory cache of the resolved style cloud name / file path.</summary>
        private string _paradigmCache = "";

        public Project(IProjectHost host)
        {
            _host = host ?? throw new ArgumentNullException(nameof(host));
            Load();
        }

        // ----------------------------------------------------------------- config ---
        /// <summary>
        /// Loads the project config file from the project root folder. Also ensures a minimal
        /// in-memory config exists (with a "General" node) so the setters always have a node to write to.
        /// </summary>
        public void Load()
        {
            string folder = GetProjectFolder();
            string path = folder + PROJECT_CONFIG_FILE;

            if (FolderExists(folder) && File.Exists(path))
            {
                string txt = File.ReadAllText(path);
                _config = string.IsNullOrWhiteSpace(txt) ? new JObject() : JObject.Parse(txt);
            }
            else
            {
                _config = new JObject {[DefaultTag] = new JObject()};
            }
        }

        /// <summary>Writes the project config file back to the project root folder (when one is known).</summary>
        public bool Save()
        {
            string folder = GetProjectFolder();
            if (!FolderExists(folder)) return false;
            File.WriteAllText(folder + PROJECT_CONFIG_FILE, _config.ToString(Formatting.Indented));
            return true;
        }

        private JObject _config = new JObject();

        // --------------------------------------------------------------- project ---
        public string GetProjectFolder()
        {
            string path = (_host.ReadDwgConfigItem(ELBEREL_PROJ_PATH) ?? "").Trim();
            return IsValidAbsolutePath(path) ? ConcatenatePaths(path) : path;
        }

        public bool SetProjectFolder(string path)
        {
            bool ok = _host.WriteDwgConfigItem(ELBEREL_PROJ_PATH, path ?? "");
            // seed an empty config file in a non-empty project folder
            if (!string.IsNullOrEmpty(path) && FolderExists(path))
            {
                string config = ConcatenatePaths(path) + PROJECT_CONFIG_FILE;
                if (!File.Exists(config)) File.WriteAllText(config, "{}");
            }
            Load();
            return ok;
        }

        public void RemoveProject() => SetProjectFolder("");

        public bool IsActive()
        {
            string p = GetProjectFolder();
            return p.Length > 0 && FolderExists(p);
        }

        // --------------------------------------------------- config item getters ---
        /// <summary>
        /// Reads a project config item from the project root folder. When the item is not found in
        /// the project config file, falls back to the DWG dictionary (for backward compatibility
        /// with drawings saved before the project file config was introduced). If the value is still
        /// empty and <paramref name="useThisValueIfNotFound"/> is set, that value is returned.
        /// </summary>
        public string ReadProjectConfigItem(string item, string cfgCat = DefaultTag, bool includeDwgInternalIfNotFound = true, string useThisValueIfNotFound = null)
        {
            string str = "";
            var sect = _config[cfgCat] as JObject;
            if (sect != null && sect[item] != null) str = sect[item].ToString();
            if (str == "" & includeDwgInternalIfNotFound) str = _host.ReadDwgConfigItem(item) ?? "";
            if (str == "" && !(useThisValueIfNotFound is null)) str = useThisValueIfNotFound;
            return str;
        }

        /// <summary>Reads a boolean (stored as "0"/"1" or "true"/"false") project config item.</summary>
        public bool ReadProjectConfigItemBool(string item, string cfgCat = DefaultTag)
            => CBool(ReadProjectConfigItem(item, cfgCat));

        /// <summary>
        /// Writes a project config item to <c>project.config</c> in the project root folder.
        /// Returns <c>false</c> if no project folder is known (configurations cannot be saved).
        /// </summary>
        public bool WriteProjectConfigItem(string item, string value, string cfgCat = DefaultTag)
        {
            if (!FolderExists(GetProjectFolder())) return false;
            if (!(_config[cfgCat] is JObject))
                _config[cfgCat] = new JObject(); // create an empty section if missing
            _config[cfgCat][item] = value;
            return Save();
        }

        public void SetCoordinateSystem(string cs)
        {
            cs = cs ?? "";
            TempCoordSys = cs;
            if (!WriteProjectConfigItem(ELBEREL_COORD_SYS, cs, DefaultTag))
                _host.WriteDwgConfigItem(DWG_COORDSYS, cs); // fallback: DWG dictionary
        }

        /// <summary>Returns a property defined in the project "General" config category (e.g. "Units").</summary>
        public string GetProperty(string prop)
        {
            var sect = _config[DefaultTag] as JObject;
            return (sect != null && sect[prop] != null) ? sect[prop].ToString() : "";
        }

        /// <summary>Returns all DWG config items (delegates to the CAD host).</summary>
        public IReadOnlyDictionary<string, string> DwgItems() => _host.ReadAllDwgConfigItems();

        public string ProjectName
        {
            get
            {
                if (GetProjectFolder() == "") return "";
                string str = ReadProjectConfigItem("ProjectName");
                if (str != "") return str;
                return LeafFolderName(GetProjectFolder());
            }
            set => WriteProjectConfigItem("ProjectName", value);
        }

        /// <summary>Current alignment file name (stored under DWG config "ElbeRel.Alignment.Name").</summary>
        public string GetEixoFileName() => _host.ReadDwgConfigItem(ELBEREL_CL_FILE) ?? "";

        /// <summary>Folder where project alignments live — project config (or DWG item), else the project folder.</summary>
        public string GetAlignmentsFolder()
        {
            string str = ReadProjectConfigItem(ELBEREL_PROJ_FOLDERS_EIXOS);
            if (str == "") return GetProjectFolder();

            if (str.StartsWith("\\") & !str.StartsWith("\\torsara"))
                str = ConcatenatePaths(GetProjectFolder()) + str.TrimStart('\\');
            return ConcatenatePaths(str);
        }

        /// <summary>Full path of the current alignment .cap file ("" when no alignment name is set).</summary>
        public string EixoPath()
        {
            string name = GetEixoFileName();
            return name == "" ? "" : GetAlignmentsFolder() + name;
        }

        /// <summary>Coordinate system embedded in the top-level Properties of the project's current alignment file.</summary>
        public string CurrentAlignmentCoordSys() => ReadEixoTopProperty(EixoPath(), ELBEREL_COORD_SYS);

        /// <summary>Loads the current alignment .cap file into a new Curve (null when it cannot be loaded).</summary>
        public Curve LoadEixo()
        {
            string path = EixoPath();
            if (path == "" || !File.Exists(path)) return null;
            var eixo = new Curve();
            return eixo.FromCapJsonFile(path, 0, true) ? eixo : null;
        }

        /// <summary>Loads the current alignment and draws it through the project host. Returns the host draw result (0 = none).</summary>
        public int DrawAlignment()
        {
            Curve eixo = LoadEixo();
            if (eixo == null || eixo.CurveElements.Count == 0) return 0;
            return _host.DrawCurve(eixo);
        }

        /// <summary>
        /// Reads a top-level "Properties" entry from a .cap JSON curve file (e.g. CRS tag, paradigm).
        /// Stops reading once the entry is found so large alignments are not loaded just to read the header.
        /// </summary>
        private static string ReadEixoTopProperty(string path, string propKey)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return "";
            try
            {
                using (var sr = new StreamReader(path))
                using (var reader = new JsonTextReader(sr))
                {
                    // Geometry[0] -> Properties
                    if (!AdvanceToPropertyValue(reader, "Geometry")) return "";
                    if (reader.TokenType == JsonToken.StartArray && !reader.Read()) return ""; // first curve of the array
                    if (reader.TokenType == JsonToken.StartObject)
                    {
                        if (!reader.Read() || reader.TokenType != JsonToken.PropertyName) return "";
                    }
                    else if (reader.TokenType != JsonToken.PropertyName)
                    {
                        return "";
                    }

                    do
                    {
                        if (reader.TokenType == JsonToken.EndObject) break;
                        if (reader.TokenType != JsonToken.PropertyName) continue;
                        var name = (string)reader.Value;
                        if (!reader.Read()) break;
                        if (name == "Properties")
                        {
                            var props = JObject.Load(reader);
                            return props[propKey]?.ToString() ?? "";
                        }
                        reader.Skip();
                    } while (reader.Read());
                }
            }
            catch { /* malformed file */ }
            return "";
        }

        private static bool AdvanceToPropertyValue(JsonReader reader, string name)
        {
            while (reader.Read())
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == name)
                    return reader.Read();
            return false;
        }

        // ---- coordinate system: consolidation ----

        // Prefix marking a coordinate system held internally by Civil3D
        private static readonly string C3dPrefix = "internal:";

        /// <summary>
        /// Last coordinate system used in other sessions (file path or system id). Persisted by the host app.
        /// </summary>
        public static string GlobalLastUsedCoordSys { get; set; } = "";

        public string GetCoordinateSystem() => GetCoordinateSystem(out _);

        public string GetCoordinateSystem(out string approach, bool promptIfNotDefined = false, bool tryLastUsedOneIfNotFound = false, bool onErrorTryByInsertingACoord = true, bool overrideCapCsIfInternalPresent = true, bool includeEixo = true)
        {
            approach = "not acquired";

            // 1) project "current alignment" (.cap) level
            if (includeEixo)
            {
                string csEixo = CurrentAlignmentCoordSys();
                if (!string.IsNullOrEmpty(csEixo))
                {
                    approach = "alignment";
                    return csEixo;
                }
            }

            // 2) DWG level / native hosts (C3D)
            string cs = _host.ReadDwgConfigItem(DWG_COORDSYS) ?? "";
            if (cs != "")
            {
                // an internal Civil3D system is discarded here so it can be acquired from the host below
                if (cs.StartsWith(C3dPrefix, StringComparison.Ordinal) & onErrorTryByInsertingACoord) cs = "";
                if (cs != "") { approach = "dwg"; return cs; }
            }
            if (overrideCapCsIfInternalPresent && _host.UseCivil3DCoordSys)
            {
                cs = _host.AcquireCivil3DCoordSys() ?? "";
                if (cs != "")
                {
                    _host.WriteDwgConfigItem(DWG_COORDSYS, cs);
                    approach = "dwg acquired";
                    return cs;
                }
            }

            // 3) last used system in other sessions, when policy says so and none is set here
            cs = "";
            if (tryLastUsedOneIfNotFound && !string.IsNullOrEmpty(GlobalLastUsedCoordSys))
            {
                cs = GlobalLastUsedCoordSys;
                approach = "last used";
            }

            // 4) regional default for the United Kingdom
            if (Culture == ProjectCulture.UnitedKingdom && cs == "")
            {
                approach = "culture default";
                return "BNG";
            }

            // 5) use the preset when asked to
            if (promptIfNotDefined)
            {
                cs = PresetGetCoordSys();
                if (cs == "") return "";
                approach = "user set";
            }
            if (!_host.UseCivil3DCoordSys && cs != null) cs = cs.Replace(C3dPrefix, "");
            return cs ?? "";
        }

        /// <summary>
        /// Preset coordinate system without prompting the user: stored project config value, else
        /// the temporarily set value, else the last used one, else empty.
        /// </summary>
        public string PresetGetCoordSys()
        {
            string cs = ReadProjectConfigItem(ELBEREL_COORD_SYS);
            if (cs == "") cs = TempCoordSys ?? "";
            if (cs == "" && !string.IsNullOrEmpty(GlobalLastUsedCoordSys)) cs = GlobalLastUsedCoordSys;
            return cs;
        }

        /// <summary>
        /// Reports the lat/lng of a point given its coordinates in the given coordinate system.
        /// For C3D-internal systems it uses the host geometry service.
        /// </summary>
        public bool ProjectedToLatLng(string cs, double x, double y, out double lat, out double lng)
        {
            lat = 0; lng = 0;
            if (string.IsNullOrEmpty(cs)) return false;
            if (cs.StartsWith(C3dPrefix, StringComparison.Ordinal)) return _host.TryGeoToLatLng(x, y, out lat, out lng);
            return CoordinateConverter.ProjectedToLatLng(cs, x, y, out lat, out lng);
        }

        /// <summary>
        /// UTM zone of the current coordinate system (e.g. from "UTM-24S" → 24);
        /// 0 when no zone number follows the first dash.
        /// </summary>
        public int GetUtmZone()
        {
            string cs = GetCoordinateSystem();
            int i = cs.IndexOf('-');
            if (i < 0 || i + 1 >= cs.Length) return 0;
            string digits = cs.Substring(i + 1);
            int end = 0;
            while (end < digits.Length && char.IsDigit(digits[end])) end++;
            return end == 0 ? 0 : int.Parse(digits.Substring(0, end));
        }

        // ------------------------------------------------------- folder getters ---
        /// <summary>Folder where the project’s construction “COMPOSITIONS” are generally located.</summary>
        public string PastaDc
        {
            get
            {
                string str = ConcatenatePaths(ReadProjectConfigItem(ELBEREL_PROJ_FOLDERS_DC));
                string root = LibraryRoot();
                if (str == "" && root != "")
                {
                    string a = ConcatenatePaths(root, "DesenhaConjunto");
                    string b = ConcatenatePaths(root, "LinearSet");
                    if (FolderExists(a)) str = a;
                    else if (FolderExists(b)) str = b;
                }
                return str;
            }
            set => WriteProjectConfigItem(ELBEREL_PROJ_FOLDERS_DC, value);
        }

        /// <summary>Folder where the project’s “PRESETS” are generally located.</summary>
        public string PastaPresets
        {
            get => ConcatenatePaths(ReadProjectConfigItem(ELBEREL_PROJ_FOLDERS_PRESETS));
            set => WriteProjectConfigItem(ELBEREL_PROJ_FOLDERS_PRESETS, value);
        }

        /// <summary>Folder where the project’s “PLACAPRO” files are generally located.</summary>
        public string PastaPlacapro
        {
            get => ConcatenatePaths(ReadProjectConfigItem(PLACAPRO_FOLDERS));
            set => WriteProjectConfigItem(PLACAPRO_FOLDERS, value);
        }

        /// <summary>Folder where the project’s “BIBLIOTECA” (library) is generally located.</summary>
        public string PastaBibliotecaProject
        {
            get
            {
                string str = ConcatenatePaths(ReadProjectConfigItem(ELBEREL_PROJ_FOLDERS_BIBL));
                if (str == "") str = ConcatenatePaths(_host.ReadDwgConfigItem(DWG_PASTA_LIBRARY) ?? "");

                string root = LibraryRoot();
                if (root != "")
                {
                    if (Culture == ProjectCulture.Brazil)
                    {
                        if (str == "" || !FolderExists(str)) str = ConcatenatePaths(root, "viario");
                        if (!FolderExists(str)) str = ConcatenatePaths(root, "dwg");
                    }
                    else if (str == "")
                    {
                        str = ConcatenatePaths(root, "dwg-" + CultureFolderSuffix());
                    }
                }
                return str;
            }
            set => WriteProjectConfigItem(ELBEREL_PROJ_FOLDERS_BIBL, value);
        }

        /// <summary>Folder where the project’s “INSCRIÇÕES DO PAVIMENTO” are generally located.</summary>
        public string PastaInscrPav
        {
            get
            {
                string str = ConcatenatePaths(ReadProjectConfigItem(ELBEREL_PROJ_FOLDERS_INSCR_PAV));
                string root = LibraryRoot();
                if (Culture == ProjectCulture.Brazil && root != "")
                {
                    if (!FolderExists(str)) str = ConcatenatePaths(root, "viario\\SINA_HOR");
                    if (!FolderExists(str)) str = ConcatenatePaths(root, "dwg\\SINA_HOR");
                }
                else if (str == "" && root != "")
                {
                    str = ConcatenatePaths(PastaBibliotecaProject, "ROAD_MARKINGS");
                }
                return str;
            }
            set => WriteProjectConfigItem(ELBEREL_PROJ_FOLDERS_INSCR_PAV, value);
        }

        /// <summary>Folder where the project’s conventional signs (“PLACAS CONVENCIONAIS”) are generally located.</summary>
        public string PlacasConvencionais(bool asIs = false) => asIs
            ? ReadProjectConfigItem(ELBEREL_PROJ_FOLDERS_PLACAS_CONVENCIONAIS)
            : ResolveSignFolder(ELBEREL_PROJ_FOLDERS_PLACAS_CONVENCIONAIS, DWG_PASTA_PLACAS_CONVENCIONAIS, "placas_conv");
        public void SetPlacasConvencionais(string value) => WriteProjectConfigItem(ELBEREL_PROJ_FOLDERS_PLACAS_CONVENCIONAIS, value);

        /// <summary>Folder where the project’s COMMON signs (“PLACAS COMUNS”) are generally located.</summary>
        public string PlacasComuns(bool asIs = false) => asIs
            ? ReadProjectConfigItem(ELBEREL_PROJ_FOLDERS_PLACAS_COMUNS)
            : ResolveSignFolder(ELBEREL_PROJ_FOLDERS_PLACAS_COMUNS, DWG_PASTA_PLACAS_COMUM, "placas_comuns");
        public void SetPlacasComuns(string value) => WriteProjectConfigItem(ELBEREL_PROJ_FOLDERS_PLACAS_COMUNS, value);

        /// <summary>Folder where the project’s custom (proposed) signs (“PLACAS PROPOSTAS”) are generally located.</summary>
        public string PlacasPropostas(bool asIs = false) => asIs
            ? ReadProjectConfigItem(ELBEREL_PROJ_FOLDERS_PLACAS_PROPOSTAS)
            : ResolveSignFolder(ELBEREL_PROJ_FOLDERS_PLACAS_PROPOSTAS, DWG_PASTA_PLACAS_CUSTOM, null);
        public void SetPlacasPropostas(string value) => WriteProjectConfigItem(ELBEREL_PROJ_FOLDERS_PLACAS_PROPOSTAS, value);

        /// <summary>True when the proposed-signs folder resolves to an existing folder.</summary>
        public bool PlacasPropostasIsValid()
        {
            string path = PlacasPropostas();
            return path != "" && FolderExists(path);
        }

        /// <summary>
        /// Resolves a configured/derived sign folder: configured path as-is first (then as relative to
        /// the project folder), then the DWG config item, then the culture-specific library sub-folder.
        /// </summary>
        private string ResolveSignFolder(string configKey, string dwgKey, string brazilLeaf)
        {
            string str = ReadProjectConfigItem(configKey);
            string result = ConcatenatePaths(str);
            if (!FolderExists(result) && str.StartsWith("\\"))
            {
                result = ConcatenatePaths(GetProjectFolder(), str.TrimStart('\\'));
                if (!FolderExists(result)) result = "";
            }

            if (result == "" && !(dwgKey is null))
                result = ConcatenatePaths(_host.ReadDwgConfigItem(dwgKey) ?? "");

            if (result == "" && !(brazilLeaf is null) && Culture == ProjectCulture.Brazil)
            {
                string root = LibraryRoot();
                if (root != "")
                {
                    string v1 = ConcatenatePaths(root, "sina_vert\\" + brazilLeaf);
                    string v2 = ConcatenatePaths(root, "signs\\" + brazilLeaf);
                    result = FolderExists(v1) ? v1 : v2;
                }
            }
            return result;
        }

        private string LibraryRoot() => ConcatenatePaths(_host.LibraryLocalPath ?? "");

        private string CultureFolderSuffix() => Culture switch
        {
            ProjectCulture.UnitedKingdom => "uk",
            ProjectCulture.Brazil => "br",
            _ => "la",
        };

        // ------------------------------------------------------- style getters ---
        /// <summary>
        /// Returns the drawing translation rules — a Cloud name or the full path of a .cap style file.
        /// Resolution order: non-empty in-memory cache → project config → current alignment file →
        /// DWG dictionary → <see cref="PARADIGMA_ELBEREL_DEFAULT"/>.
        /// </summary>
        public string GetStyleCloudNameOrFilePath(out string approach, bool useCached = true, bool fromEixoFirst = true, bool defaultIfNoParadigm = false)
        {
            approach = "not found";

            if (useCached && _paradigmCache != "") { approach = "cached"; return _paradigmCache; }

            string str = "";
            if (IsActive())
            {
                str = ReadProjectConfigItem(ELBEREL_PARADIGMA);
                if (str != "") approach = "project";
            }
            if (str == "" & fromEixoFirst)
            {
                string onAlignment = ReadEixoTopProperty(EixoPath(), ELBEREL_PARADIGMA);
                if (onAlignment != "") { str = onAlignment; approach = "alignment"; }
            }
            if (str == "")
            {
                str = _host.ReadDwgConfigItem(DWG_STYLE) ?? "";
                if (str != "") approach = "dwg";
            }
            if (str == "" & defaultIfNoParadigm) { str = PARADIGMA_ELBEREL_DEFAULT; approach = "default"; }
            if (useCached && str != "") _paradigmCache = str;
            return str;
        }

        public string GetStyleCloudNameOrFilePath(bool useDefaultIfNotFound = true)
            => GetStyleCloudNameOrFilePath(out _, true, true, useDefaultIfNotFound);

        /// <summary>Persists the chosen style (Cloud name or file path) into the project config and style cache.</summary>
        public bool SetStyleByCloudNameOrFilePath(string value)
        {
            value = value ?? "";
            _styleBase = null;
            _paradigmCache = "";
            if (IsActive()) return WriteProjectConfigItem(ELBEREL_PARADIGMA, value);
            _paradigmCache = value;
            return true;
        }

        public bool IsParadigmLocal()
        {
            string str = GetStyleCloudNameOrFilePath(out _, true, true, false);
            return str != "" && File.Exists(str);
        }

        public string GetStyleName(out string approach)
        {
            string str = GetStyleCloudNameOrFilePath(out approach, true, true, false);
            return File.Exists(str) ? Path.GetFileName(str) : str;
        }

        public string GetStyleName() => GetStyleName(out _);

        public bool IsThereParadigm()
        {
            string str = GetStyleCloudNameOrFilePath(out _, true, true, false);
            return str != "";
        }

        /// <summary>Loads (and caches) the drawing style <see cref="CapStyle"/>, local or from the online Cloud.</summary>
        public CapStyle LoadStyle(bool reload = false)
        {
            if (reload) { _styleBase = null; _paradigmCache = ""; }
            if (_styleBase != null) return _styleBase;

            string paradigm = GetStyleCloudNameOrFilePath(out _, !reload, defaultIfNoParadigm: true);
            if (string.IsNullOrEmpty(paradigm)) return null;

            var local = new CapStyleService();
            if (File.Exists(paradigm))
            {
                var result = local.Load(paradigm);
                _styleBase = result.Success ? result.Value : null;
            }
            else
            {
                var online = new OnlineStyleService();
                var result = online.LoadByName(paradigm, local, "");
                _styleBase = result.Success ? result.Value : null;
            }
            return _styleBase;
        }

        /// <summary>Sets the name of the current alignment file (stored in the DWG dictionary).</summary>
        public bool SetEixoFileName(string name) => _host.WriteDwgConfigItem(ELBEREL_CL_FILE, name ?? "");

        // -------------------------------------------------- last used project ----
        /// <summary>Restores the last used project path and alignment name from user preferences.</summary>
        public void LoadLastProjectFromUserPrefs()
        {
            SetProjectFolder(UserPreferences.Read(ELBEREL_PREF_LAST_USED_PROJ_PATH, ""));
            SetEixoFileName(UserPreferences.Read(ELBEREL_PREF_LAST_USED_CL, ""));
        }

        /// <summary>Saves the current project path and alignment name as the last used in user preferences.</summary>
        public void SaveAsLastProjectInUserPrefs()
        {
            UserPreferences.Write(ELBEREL_PREF_LAST_USED_PROJ_PATH, GetProjectFolder());
            UserPreferences.Write(ELBEREL_PREF_LAST_USED_CL, GetEixoFileName());
        }

        // --- folder existence / path helpers ----------------------------------------
        private static bool FolderExists(string path) => !string.IsNullOrWhiteSpace(path) && Directory.Exists(path);

        private static bool IsValidAbsolutePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return false;
            try { return Path.IsPathRooted(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0; }
            catch { return false; }
        }

        /// <summary>Ensures a trailing separator.</summary>
        private static string ConcatenatePaths(string path)
        {
            if (string.IsNullOrEmpty(path)) return path;
            return path.EndsWith("\\") || path.EndsWith("/") ? path : path + Path.DirectorySeparatorChar;
        }

        /// <summary>Concatenates two path fragments normalising separators.</summary>
        private static string ConcatenatePaths(string a, string b)
        {
            a = ConcatenatePaths(a);
            if (string.IsNullOrEmpty(b)) return a;
            b = b.Replace('\\', '/').Replace('/', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar);
            return ConcatenatePaths(a + b);
        }

        private static string LeafFolderName(string folder)
        {
            string trimmed = folder.TrimEnd('\\', '/');
            int i = trimmed.LastIndexOfAny(new[] { '\\', '/' });
            return i < 0 ? trimmed : trimmed.Substring(i + 1);
        }

        /// <summary>Property-style access to the current project folder.</summary>
        public string PastaProj { get => GetProjectFolder(); }

        /// <summary>Folder named “Exports” inside the project folder, created if missing.</summary>
        public string PastaExports()
        {
            string pastaproj = PastaProj;
            if (pastaproj == "") return "";
            string result = ConcatenatePaths(pastaproj, "Exports");
            if (!FolderExists(result))
            {
                try { Directory.CreateDirectory(result); } catch { /* best effort */ }
            }
            return result;
        }

        public static bool ValidateCoordSys(string value)
        {
            if (value is null) return false;

            if (value.StartsWith("EPSG:", StringComparison.OrdinalIgnoreCase))
            {
                return int.TryParse(value.Substring(5).Trim(), out int code) && code > 0;
            }

            if (value.StartsWith("DS:", StringComparison.OrdinalIgnoreCase))
            {
                return value.Length > 3;
            }

            if (!value.StartsWith("UTM-", StringComparison.OrdinalIgnoreCase)) return false;

            string rest = value.Substring(4);
            int end = 0;
            while (end < rest.Length && char.IsDigit(rest[end])) end++;
            if (end == 0) return false;
            int zone = int.Parse(rest.Substring(0, end));
            return zone >= 1 && zone <= 60;
        }

        private static bool CBool(string s) => s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
    }
}
