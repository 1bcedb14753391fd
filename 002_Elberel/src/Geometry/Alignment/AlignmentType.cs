/*
 * Holds the accepted alignment type strings as constants. All lists them, and IsCarriageway
 * matches either carriageway type using ordinal comparison that ignores case, so "Pista 1 Sentido"
 * counts but "pista 1 sentido " with a trailing space does not.
 */
using System;

namespace Geometry.Alignment
{
    /// <summary>Tipos de eixo aceitos em <see cref="CurveElement.Tipo"/>.</summary>
    public static class AlignmentType
    {
        public const string Rodoviario = "rodoviário";
        public const string Acesso = "acesso";
        public const string Pista1Sentido = "pista 1 sentido";
        public const string Pista2Sentidos = "pista 2 sentidos";
        public const string Bordo = "bordo";

        /// <summary>
        /// Entries follow the same order as the constants above.
        /// </summary>
        public static readonly string[] All = { Rodoviario, Acesso, Pista1Sentido, Pista2Sentidos, Bordo };

        /// <summary>True para as pistas (1 ou 2 sentidos).</summary>
        public static bool IsCarriageway(string tipo) =>
            string.Equals(tipo, Pista1Sentido, StringComparison.OrdinalIgnoreCase)
            || string.Equals(tipo, Pista2Sentidos, StringComparison.OrdinalIgnoreCase);
    }
}
