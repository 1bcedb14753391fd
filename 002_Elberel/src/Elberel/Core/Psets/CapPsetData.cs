/*
 * Holds one element's property sets as a two-level string map (set name to property name to
 * value), ignoring case at both levels. Callers attach sets and write values through Set or
 * ApplyDefaults, read them with Get, TryGet or PropertiesOf, and persist the whole container with
 * ToJson and FromJson. Reads never create entries; only Attach, Set and ApplyDefaults add them.
 * Values are kept as raw strings, and typing is left to the IFC mapper.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ElbeRel.Core.Styles;

namespace ElbeRel.Core.Psets
{
    // Container Psets per elemento. Chiavi per nome case-insensitive.
    // Niente stato UI: mutazioni esplicite (Attach/Set/ApplyDefaults).
    // Versionato (campo "v") per consentire migrazioni future.
    public sealed class CapPsetData
    {
        public const int Version = 1;
        /// <summary>
        /// The outer comparer ignores case, and each inner dictionary created by Attach does too,
        /// so keys that differ only by case, like "Pset_A" and "pset_a", are the same entry.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> _sets =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// This is the live key view, so enumerating it while sets are attached or removed throws.
        /// </summary>
        public IEnumerable<string> Sets { get { return _sets.Keys; } }
        public int Count { get { return _sets.Count; } }
        public bool IsEmpty { get { return _sets.Count == 0; } }

        public bool Has(string psetVar)
        {
            return !string.IsNullOrWhiteSpace(psetVar) && _sets.ContainsKey(psetVar);
        }
        /// <summary>Aggancia il set se non presente; true se aggiunto.</summary>
        public bool Attach(string psetVar)
        {
            if (string.IsNullOrWhiteSpace(psetVar))
                return false;
            if (_sets.ContainsKey(psetVar))
                return false;
            // An existing set is never replaced, so attaching it again keeps the values already
            // stored.
            _sets[psetVar] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            return true;
        }
        // Aggancia il set se manca e assegna la proprieta (case-insensitive).
        public void Set(string psetVar, string propVar, string value)
        {
            if (string.IsNullOrWhiteSpace(psetVar) || string.IsNullOrWhiteSpace(propVar))
                return;
            Attach(psetVar);
            // Null becomes an empty string, and every write path stores a non-null value.
            _sets[psetVar][propVar] = value ?? "";
        }
        public bool TryGet(string psetVar, string propVar, out string value)
        {
            value = null;
            if (string.IsNullOrWhiteSpace(psetVar) || string.IsNullOrWhiteSpace(propVar))
                return false;
            // Returns false with value null when either the set or the property is missing; a
            // blank key returns false before any lookup.
            return _sets.TryGetValue(psetVar, out Dictionary<string, string> p)
                && p.TryGetValue(propVar, out value);
        }
        // Valore o fallback se assente.
        public string Get(string psetVar, string propVar, string fallback = "")
        {
            // Only a missing entry returns the fallback; a stored empty string is returned as "".
            return TryGet(psetVar, propVar, out string v) ? v : fallback;
        }
        /// <summary>Sgancia un intero set. False se assente.</summary>
        public bool Remove(string psetVar)
        {
            return !string.IsNullOrWhiteSpace(psetVar) && _sets.Remove(psetVar);
        }
        /// <summary>Sgancia una proprieta di un set. False se assente.</summary>
        public bool RemoveProperty(string psetVar, string propVar)
        {
            return !string.IsNullOrWhiteSpace(psetVar) && !string.IsNullOrWhiteSpace(propVar)
                && _sets.TryGetValue(psetVar, out Dictionary<string, string> p)
                && p.Remove(propVar);
        }
        // Proprieta di un set (dizionario vuoto se il set non e agganciato).
        public IReadOnlyDictionary<string, string> PropertiesOf(string psetVar)
        {
            // An unattached set gets a new empty dictionary, so callers can enumerate without null
            // checks. An attached set returns the live inner dictionary, so later Set calls show
            // through it.
            return !string.IsNullOrWhiteSpace(psetVar) && _sets.TryGetValue(psetVar, out Dictionary<string, string> p)
                ? (IReadOnlyDictionary<string, string>)p
                : new Dictionary<string, string>();
        }
        /// <summary>
        /// Aggancia il set dalla definizione dello CapStyle copiando per ogni
        /// proprieta il Default. Le gia presenti non si toccano; le nuove
        /// proprieta arrivano col default.
        /// </summary>
        public void ApplyDefaults(PropertySet definition, string psetVar = null)
        {
            if (definition?.Properties == null)
                return;
            // An explicit psetVar overrides definition.Var, so a definition can be attached under
            // another key; with neither key, nothing happens.
            psetVar = string.IsNullOrWhiteSpace(psetVar) ? definition.Var : psetVar;
            if (string.IsNullOrWhiteSpace(psetVar))
                return;
            Attach(psetVar);
            Dictionary<string, string> dict = _sets[psetVar];
            foreach (PropertySetItem it in definition.Properties)
            {
                if (it == null || string.IsNullOrWhiteSpace(it.Var))
                    continue;
                // Only missing keys are filled, so existing values survive, even empty ones. A
                // null Default becomes "".
                if (!dict.ContainsKey(it.Var))
                    dict[it.Var] = it.Default ?? "";
            }
        }
        public string ToJson(bool indented = false)
        {
            JObject sets = new JObject();
            // Sets and properties are written in case-insensitive order, so the same data always
            // gives the same text, e.g. {"v":1,"sets":{"A":{"x":"1"}}}.
            foreach (string set in _sets.Keys.OrderBy(k => k, StringComparer.OrdinalIgnoreCase))
            {
                JObject jp = new JObject();
                foreach (string prop in _sets[set].Keys.OrderBy(k => k, StringComparer.OrdinalIgnoreCase))
                    jp[prop] = _sets[set][prop];
                sets[set] = jp;
            }
            JObject root = new JObject { ["v"] = Version, ["sets"] = sets };
            return root.ToString(indented ? Formatting.Indented : Formatting.None);
        }
        public static CapPsetData FromJson(string json)
        {
            CapPsetData d = new CapPsetData();
            // Blank or unparseable input, or a missing or non-object "sets", gives an empty
            // container instead of throwing; "v" is not read.
            if (string.IsNullOrWhiteSpace(json))
                return d;
            JObject root;
            try
            {
                root = JObject.Parse(json);
            }
            catch
            {
                return d;
            }
            JObject sets = root["sets"] as JObject;
            if (sets == null)
                return d;
            foreach (JProperty sp in sets.Properties())
            {
                if (string.IsNullOrWhiteSpace(sp.Name))
                    continue;
                // A set whose value is not an object is still attached, just with no properties.
                d.Attach(sp.Name);
                JObject jp = sp.Value as JObject;
                if (jp == null)
                    continue;
                foreach (JProperty pp in jp.Properties())
                {
                    JValue v = pp.Value as JValue;
                    // Arrays, objects and JSON null become "". Numbers and booleans are converted
                    // with invariant culture, e.g. 2.5 becomes "2.5" and true becomes "True". Keys
                    // that differ only by case collapse to the last one read.
                    d.Set(sp.Name, pp.Name, v == null || v.Value == null
                        ? ""
                        : Convert.ToString(v.Value, CultureInfo.InvariantCulture));
                }
            }
            return d;
        }
    }
}
