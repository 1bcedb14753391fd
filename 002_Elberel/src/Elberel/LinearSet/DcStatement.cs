using System;
using System.Collections.Generic;
using System.Text;

namespace ElbeRel.LinearSet
{
    // Instrução DC em uma linha de texto:
    //
    //      TipoDC, Layer, Offset, Largura[, Gap[, Excedente]]
    //
    //      TipoDC : f = faixa, b = item, p = placa
    //      Layer  : nome da camada aplicada
    //      Offset : expressão do offset; campo vazio = 0
    //      Width  : largura da faixa/item
    //      Gap    : espaço antes do item
    //      Excedente: largura do excedente
    public sealed class DcStatement
    {
        /// <summary>Código textual do tipo ('f', 'b' ou 'p').</summary>
        public string Code =>
            Type == DcType.Placa ? "p" : Type == DcType.Item ? "b" : "f";

        /// <summary>Texto canônico da instrução.</summary>
        public string ToText()
        {
            var sb = new StringBuilder();
            sb.Append(Code).Append(", ").Append(Layer);
            sb.Append(", ").Append(Offset == "" ? "0" : Offset);
            sb.Append(", ").Append(Width == "" ? "0" : Width);
            if (!string.IsNullOrEmpty(Gap) || !string.IsNullOrEmpty(Excedente))
                sb.Append(", ").Append(Gap == "" ? "0" : Gap);
            if (!string.IsNullOrEmpty(Excedente))
                sb.Append(", ").Append(Excedente);
            return sb.ToString();
        }

        /// <summary>Parseia uma linha do texto ("f, camada, 0, 1.5");
        /// falha se o tipo não for 'f', 'p' ou 'b'.</summary>
        public static bool TryParse(string line, out DcStatement st)
        {
            st = null;
            if (string.IsNullOrWhiteSpace(line)) return false;
            var parts = line.Split(',');
            string code = parts[0].Trim().ToLowerInvariant();
            DcType type;
            switch (code)
            {
                case "f": type = DcType.Faixa; break;
                case "p": type = DcType.Placa; break;
                case "b": type = DcType.Item; break;
                default: return false;
            }
            st = new DcStatement
            {
                Type = type,
                Layer = Field(parts, 1, ""),
                Offset = Field(parts, 2, "0"),
                Width = Field(parts, 3, "0"),
                Gap = Field(parts, 4, ""),
                Excedente = Field(parts, 5, ""),
            };
            return true;
        }

        static string Field(string[] parts, int i, string dflt = "")
            => i < parts.Length ? parts[i].Trim() : dflt;

        /// <summary>Resolve a expressão do Offset; null = automático.</summary>
        public double? ResolveOffset(IDictionary<string, double> vars)
            => Resolve(Offset, vars);

        /// <summary>Resolve a expressão da Largura.</summary>
        public double? ResolveWidth(IDictionary<string, double> vars)
            => Resolve(Width, vars);

        static double? Resolve(string expr, IDictionary<string, double> vars)
        {
            if (string.IsNullOrWhiteSpace(expr)) return 0;
            if (DcExpression.IsAuto(expr)) return null;
            return DcExpression.TryEvaluate(expr, vars, out var v) ? v : (double?)null;
        }

        public DcType Type { get; set; } = DcType.Faixa;
        public string Layer { get; set; } = "";
        /// <summary>Expressão do offset.</summary>
        public string Offset { get; set; } = "0";
        /// <summary>Expressão da largura.</summary>
        public string Width { get; set; } = "0";
        public string Gap { get; set; } = "";
        public string Excedente { get; set; } = "";
    }
}
