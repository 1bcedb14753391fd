using System;
using Geometry.Coloring;

namespace Geometry.Coloring
{
    /// <summary>
    /// Esquemas de cor por paleta (ColorScheme) e geração aleatória.
    /// </summary>
    public static class ColorScheme
    {
        /// <summary>Nomes dos esquemas.</summary>
        public const string PastelName = "Pastel tones";
        public const string VividName = "Vivid";

        /// <summary>Escolha textual: só "Vivid" dá Vivid; tudo o resto dá Pastel.</summary>
        public static Rgb[] ByName(string name) =>
            string.Equals(name, VividName, StringComparison.OrdinalIgnoreCase) ? Vivid : Pastel;

        /// <summary>
        /// Entrada da paleta na posição index, ciclicamente (índices negativos incluídos).
        /// </summary>
        public static Rgb Cycle(Rgb[] palette, int index)
        {
            if (palette == null || palette.Length == 0)
                return default;
            int len = palette.Length;
            int position = (index % len + len) % len;
            return palette[position];
        }

        /// <summary>
        /// Cor aleatória com 8 bits por canal. Sem 'avoid': saída simples. Com 'avoid':
        /// amostragem por rejeição com distância mínima no espaço RGB.
        /// </summary>
        public static Rgb Random(System.Random rng, Rgb? avoid = null, double minDistance = 60.0,
            int maxTries = 50)
        {
            if (rng == null) rng = new System.Random();
            Rgb c = NextRandom(rng);
            if (!avoid.HasValue) return c;

            double best = c.DistanceTo(avoid.Value);
            for (int i = 0; i < maxTries && best < minDistance; i++)
            {
                Rgb candidate = NextRandom(rng);
                double d = candidate.DistanceTo(avoid.Value);
                if (d > best)
                {
                    c = candidate;
                    best = d;
                }
            }
            return c;
        }

        private static Rgb NextRandom(System.Random rng) =>
            new Rgb(rng.Next(256), rng.Next(256), rng.Next(256));

        /// <summary>Paleta pastel, 11 cores em RGB 0–255.</summary>
        public static readonly Rgb[] Pastel = new Rgb[]
        {
            new Rgb(238, 233, 233),
            new Rgb(0, 191, 255),
            new Rgb(102, 255, 207),
            new Rgb(238, 221, 130),
            new Rgb(222, 184, 135),
            new Rgb(205, 201, 201),
            new Rgb(255, 250, 205),
            new Rgb(230, 230, 250),
            new Rgb(238, 221, 130),
            new Rgb(0, 255, 255),
            new Rgb(1, 222, 179)
        };

        /// <summary>Paleta viva, 6 cores.</summary>
        public static readonly Rgb[] Vivid = new Rgb[]
        {
            new Rgb(255, 0, 0),
            new Rgb(0, 255, 0),
            new Rgb(0, 0, 255),
            new Rgb(0, 255, 255),
            new Rgb(255, 0, 255),
            new Rgb(255, 255, 0)
        };
    }
}
