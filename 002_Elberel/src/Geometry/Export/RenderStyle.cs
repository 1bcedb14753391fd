using System;
using System.Collections.Generic;

namespace Geometry.Export
{
    /// <summary>
    /// Desenho apenas: cada elemento mapeado para cor + espessura.
    /// </summary>
    public class RenderStyle
    {
        /// <summary>Passível de reescrever: (índice, propriedades do elemento) -> estilo.</summary>
        public Func<int, IDictionary<string, object>, ElementStyle> ElementStyleResolver { get; set; }

        /// <summary>Cor de fundo.</summary>
        public string BackgroundColor { get; set; } = "white";

        /// <summary>Paleta usada pelo resolvedor por defeito (cíclica).</summary>
        public string[] Palette { get; set; } = { "#0066cc", "#cc0000", "#009953", "#cc6600", "#6600cc", "#009999" };

        public double DefaultStrokeWidthPx { get; set; } = 1.5;

        public RenderStyle()
        {
            ElementStyleResolver = DefaultResolver;
        }

        private ElementStyle DefaultResolver(int index, IDictionary<string, object> properties)
        {
            return new ElementStyle
            {
                Stroke = Palette[index % Palette.Length],
                StrokeWidthPx = DefaultStrokeWidthPx
            };
        }

        /// <summary>Estilo por defeito: paleta cíclica.</summary>
        public static RenderStyle Default => new RenderStyle();

        /// <summary>Tudo a uma cor só.</summary>
        public static RenderStyle Monochrome(string colour = "#222")
        {
            var rs = new RenderStyle();
            rs.ElementStyleResolver = (i, p) => new ElementStyle
            {
                Stroke = colour,
                StrokeWidthPx = rs.DefaultStrokeWidthPx
            };
            return rs;
        }

        /// <summary>
        /// O estilo de cada elemento nasce do <see cref="CapStyleResolver"/>.
        /// </summary>
        public static RenderStyle CapStyleAware()
        {
            var rs = new RenderStyle();
            rs.ElementStyleResolver = (idx, props) =>
                CapStyleResolver.Resolve(idx, props, rs, true);
            return rs;
        }
    }
}
