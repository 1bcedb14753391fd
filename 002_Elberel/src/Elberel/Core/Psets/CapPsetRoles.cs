/*
 * Finds a set or property definition in the style from either its Var or its display Name,
 * matching case-insensitively and taking the first match. The canonical helpers map whatever the
 * caller holds to the definition's Var, or return the input unchanged, so containers keyed by name
 * and by Var can be brought to one key.
 */
using System;
using System.Linq;
using ElbeRel.Core.Styles;

namespace ElbeRel.Core.Psets
{
    /// <summary>
    /// Binding container↔definizione: ricerca del set e normalizzazione
    /// in forma canonica.
    /// </summary>
    public static class CapPsetRoles
    {
        public static PropertySet FindPset(CapStyle style, string varOrName)
        {
            if (style?.PropertySets == null || string.IsNullOrWhiteSpace(varOrName))
                return null;
            // The first definition that matches by Var or Name wins, so a Name equal to another
            // set's Var resolves to whichever set comes first in the list.
            return style.PropertySets.FirstOrDefault(p =>
                string.Equals(p.Var, varOrName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(p.Name, varOrName, StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>
        /// Var canonica del set (Var, o il nome se il set e noto per nome;
        /// invariata se ignoto).
        /// </summary>
        public static string CanonicalPsetVar(CapStyle style, string varOrName)
        {
            PropertySet p = FindPset(style, varOrName);
            // A set found by Name returns its Var, e.g. "Sign" with Var "sgn" gives "sgn". A found
            // set with a blank Var, or no match at all, returns the input.
            return p != null && !string.IsNullOrWhiteSpace(p.Var) ? p.Var : varOrName;
        }
        /// <summary>
        /// Var canonica della proprieta nel set (Var, o il nome se la
        /// proprieta e nota per nome; invariata se ignota o definizione mancante).
        /// </summary>
        public static string CanonicalPropVar(CapStyle style, string psetVarOrName,
            string varOrName)
        {
            if (string.IsNullOrWhiteSpace(varOrName))
                return varOrName;
            // The property is looked up inside the set resolved by Var or Name; an unknown set
            // leaves the property name unchanged.
            PropertySet set = FindPset(style, psetVarOrName);
            PropertySetItem item = set?.Properties?.FirstOrDefault(pr =>
                pr != null && (
                    string.Equals(pr.Var, varOrName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(pr.Name, varOrName, StringComparison.OrdinalIgnoreCase)));
            return item != null && !string.IsNullOrWhiteSpace(item.Var) ? item.Var : varOrName;
        }
    }
}
