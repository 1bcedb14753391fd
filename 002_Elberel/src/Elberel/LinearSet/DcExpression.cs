using System;
using System.Collections.Generic;
using System.Globalization;

namespace ElbeRel.LinearSet
{
    // Expressão de um campo DC: números (ponto decimal), variáveis, + - * / e parênteses;
    // "auto" = calculado pelo desenho (encostado na instrução anterior).
    public static class DcExpression
    {
        public static bool IsAuto(string expr) =>
            string.Equals((expr ?? "").Trim(), "auto", StringComparison.OrdinalIgnoreCase);

        /// <summary>False for a syntax error, an unknown variable or a non-finite result.</summary>
        public static bool TryEvaluate(string expr, IDictionary<string, double> vars, out double value)
        {
            var p = new Parser { S = expr ?? "", Vars = vars };
            value = 0;
            try
            {
                double v = p.Sum();
                p.Skip();
                if (p.I != p.S.Length || double.IsNaN(v) || double.IsInfinity(v)) return false;
                value = v;
                return true;
            }
            catch (FormatException) { return false; }
        }

        sealed class Parser
        {
            public string S;
            public int I;
            public IDictionary<string, double> Vars;

            public void Skip() { while (I < S.Length && char.IsWhiteSpace(S[I])) I++; }

            bool Take(char c)
            {
                Skip();
                if (I < S.Length && S[I] == c) { I++; return true; }
                return false;
            }

            public double Sum()
            {
                double v = Product();
                while (true)
                {
                    if (Take('+')) v += Product();
                    else if (Take('-')) v -= Product();
                    else return v;
                }
            }

            double Product()
            {
                double v = Unary();
                while (true)
                {
                    if (Take('*')) v *= Unary();
                    else if (Take('/')) v /= Unary();
                    else return v;
                }
            }

            double Unary()
            {
                if (Take('-')) return -Unary();
                if (Take('+')) return Unary();
                if (Take('('))
                {
                    double v = Sum();
                    if (!Take(')')) throw new FormatException();
                    return v;
                }
                Skip();
                int start = I;
                if (I < S.Length && (char.IsLetter(S[I]) || S[I] == '_'))
                {
                    while (I < S.Length && (char.IsLetterOrDigit(S[I]) || S[I] == '_')) I++;
                    string name = S.Substring(start, I - start);
                    if (Vars != null && Vars.TryGetValue(name, out double v)) return v;
                    throw new FormatException();
                }
                while (I < S.Length && (char.IsDigit(S[I]) || S[I] == '.')) I++;
                if (!double.TryParse(S.Substring(start, I - start), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double n))
                    throw new FormatException();
                return n;
            }
        }
    }
}
