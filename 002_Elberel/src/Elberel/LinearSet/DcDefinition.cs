using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ElbeRel.LinearSet
{
    // Definição DC (dctext): uma instrução por linha (ver DcStatement), variáveis
    // "var nome = valor" e comentários "# ..."; o primeiro comentário é a descrição.
    public sealed class DcDefinition
    {
        static readonly Regex VarLine = new Regex(@"^([ \t]*var[ \t]+)([A-Za-z_]\w*)([ \t]*=[ \t]*)([^\r\n]*)",
            RegexOptions.Multiline | RegexOptions.IgnoreCase);

        readonly List<DcStatement> _statements = new List<DcStatement>();
        readonly Dictionary<string, string> _vars = new Dictionary<string, string>();

        public IEnumerable<DcStatement> Statements => _statements;
        public string Description { get; private set; } = "";
        /// <summary>Pontual: só itens/placas, nenhuma faixa ao longo do eixo.</summary>
        public bool IsPontual => _statements.Count > 0 && _statements.All(s => s.Type != DcType.Faixa);

        /// <summary>Variáveis na ordem do texto (nome -> texto do valor).</summary>
        public Dictionary<string, string> Variables() => new Dictionary<string, string>(_vars);

        /// <summary>Lê o dctext; linhas que não são instrução, variável nem comentário são ignoradas.</summary>
        public static DcDefinition Parse(string text)
        {
            var d = new DcDefinition();
            foreach (string raw in (text ?? "").Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0) continue;
                if (line.StartsWith("#"))
                {
                    if (d.Description == "") d.Description = line.Substring(1).Trim();
                    continue;
                }
                Match m = VarLine.Match(line);
                if (m.Success) { d._vars[m.Groups[2].Value] = m.Groups[4].Value.Trim(); continue; }
                if (DcStatement.TryParse(line, out DcStatement st)) d._statements.Add(st);
            }
            return d;
        }

        /// <summary>Reescreve o valor de cada linha "var" cujo nome está em <paramref name="vars"/>;
        /// o resto do texto fica como está.</summary>
        public static string SubstituteVariables(string text, Dictionary<string, string> vars) =>
            VarLine.Replace(text ?? "", m => vars.TryGetValue(m.Groups[2].Value, out string v)
                ? m.Groups[1].Value + m.Groups[2].Value + m.Groups[3].Value + v
                : m.Value);
    }
}
