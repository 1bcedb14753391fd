using System;

namespace Geometry.ThreeD
{
    /// <summary>
    /// Entrada primitiva do emparelhamento 3D: um bloco INSERT na planta.
    /// Existe para a decisão de conversão ser TESTÁVEL sem um objeto AutoCAD:
    /// o add-in copia estes campos do INSERT original.
    /// </summary>
    public sealed class Block3DInput
    {
        /// <summary>Nome efetivo do bloco.</summary>
        public string Name;
        public double InsertX, InsertY;
        /// <summary>Rotação em radianos.</summary>
        public double Rotation;
        /// <summary>Camada do bloco ORIGINAL (o 3D segura a mesma).</summary>
        public string Layer;
        /// <summary>FlipState / espelho: "0" = sufixo 'D', outro valor = sufixo 'E'.</summary>
        public string FlipState;
        /// <summary>
        /// True se o bloco veio da biblioteca de símbolos de pavimento. O nome continua a ser
        /// a chave do mapeamento para o 3D.
        /// </summary>
        public bool IsLibraryPavementBlock;
    }

    /// <summary>Razão pela qual o emparelhamento 3D ignorou um bloco.</summary>
    public enum Block3DSkipReason
    {
        None,
        NoName,
        AlreadyThreeD,
        NotPavementBlock
    }

    /// <summary>
    /// O que acrescentar a uma planta para um símbolo 2D ter gémeo 3D: o nome do gémeo e
    /// o ponto de inserção com a altura da superfície (+&nbsp;0,05). O bloco gémeo leva o
    /// nome normalizado do original com "-3D" ou "$3D" e partilha a MESMA camada.
    /// </summary>
    public sealed class Block3DPlan
    {
        /// <summary>True se foi calculado um gémeo (False = skip).</summary>
        public bool ShouldConvert;
        public Block3DSkipReason SkipReason;
        /// <summary>Nome normalizado (base).</summary>
        public string NormalizedName;
        /// <summary>Nome 3D com sufixo de hífen (primeira tentativa).</summary>
        public string Counterpart3DName;
        /// <summary>Nome 3D com sufixo de cifrão (alternativa).</summary>
        public string Counterpart3DNameDollar;
        /// <summary>Posição do gémeo = o INSERT original, no Z da superfície + deslocamento.</summary>
        public double InsertX, InsertY, InsertZ;
        /// <summary>Rotação do gémeo (igual à do original, em radianos).</summary>
        public double Rotation;
        /// <summary>Camada (igual à do original).</summary>
        public string Layer;
        /// <summary>
        /// True se a superfície foi amostrada.
        /// </summary>
        public bool SurfaceFound;
    }

    /// <summary>
    /// Emparelhamento 2D&harr;3D de blocos: convenção de nome, supressão e planeamento puro.
    /// Toda a decisão de convenção e de geometria vive aqui, em função pura, para poder ser
    /// testada sem o AutoCAD.
    /// </summary>
    public static class Block3DConversion
    {
        /// <summary>Sufixo testado primeiro. A lista ordenada completa está em <see cref="Counterpart3DNames"/>.</summary>
        public const string Suffix3D = "-3D";
        /// <summary>A alternativa.</summary>
        public const string Suffix3DDollar = "$3D";
        /// <summary>Deslocamento da base: os símbolos assentam 0,05 m acima da superfície.</summary>
        public const double DefaultZOffset = 0.05;

        /// <summary>O bloco É ele próprio um gémeo 3D (-3D ou $3D): não entra na conversão.</summary>
        public static bool IsBlock3DSuffix(string name) =>
            EndsWithCI(name, Suffix3D) || EndsWithCI(name, Suffix3DDollar);

        /// <summary>
        /// Blocos de legenda e de marcas de texto (LEGENDA_, LEYENDA_, WORD_MARK_, ROAD_MARK_).
        /// </summary>
        public static bool IsLegendaName(string name) =>
            StartsWithCI(name, "LEGENDA_") ||
            StartsWithCI(name, "LEYENDA_") ||
            StartsWithCI(name, "WORD_MARK_") ||
            StartsWithCI(name, "ROAD_MARK_");

        /// <summary>
        /// Blocos de tacha: "tacha", "tachao" ou "tachão", sem distinguir maiúsculas.
        /// </summary>
        public static bool IsTachaName(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            string normalized = name.ToLowerInvariant();
            return normalized == "tacha" || normalized == "tachao" || normalized == "tachão";
        }

        /// <summary>
        /// Nome normalizado: nome sem extensão; os nomes de setas conhecidos são mapeados
        /// para o alias curto com o sufixo do flip — 'D' se FlipState = "0", senão 'E'.
        /// </summary>
        public static string Normalize(string effectiveName, string flipState)
        {
            string name = RemoveExtensionFromFileName(effectiveName);
            if (string.IsNullOrEmpty(name))
                return name;
            string suffix = flipState == "0" ? "D" : "E";
            switch (name)
            {
                case "SETA_CURVA2_5":
                    return "PEM_C" + suffix + "_5";
                case "SETA_CURVA2_7.5":
                    return "PEM_C" + suffix + "_7.5";
                case "SETA_CURVA_5":
                    return "IMC_" + suffix + "_5";
                case "SETA_CURVA_7.5":
                    return "IMC_" + suffix + "_7.5";
                case "SETA_FRENTE_LADO_5":
                    return "PEM-F" + suffix + "_5";
                case "SETA_FRENTE_LADO_7.5":
                    return "PEM-F" + suffix + "_7.5";
                case "SETA_LADO_5":
                    return "PEM-" + suffix + "_5";
                case "SETA_LADO_7.5":
                    return "PEM-" + suffix + "_7.5";
                case "SETA_MOF_5":
                    return "MOF_" + suffix + "_5";
                case "SETA_MOF_7.5":
                    return "MOF_" + suffix + "_7.5";
                case "SETA_RETORNO_5":
                    return "PEM_R" + suffix + "_5";
                case "SETA_RETORNO_7.5":
                    return "PEM_R" + suffix + "_7.5";
                case "DE_PREF_3.6":
                    return "SIP_3.6";
                case "DE_PREF_6":
                    return "SIP_6";
                case "SETA_ESQ_DIR_5":
                    return "PEM-ED_5";
                case "SETA_ESQ_DIR_7.5":
                    return "PEM-ED_7.5";
                case "SETA_FRENTE_5":
                    return "PEM-F_5";
                case "SETA_FRENTE_7.5":
                    return "PEM-F_7.5";
                case "STO_ANDRE_2.4":
                    return "SIF_2.4";
                case "STO_ANDRE_3":
                    return "SIF_3";
                default:
                    return name;
            }
        }

        /// <summary>Os dois candidatos a gémeo 3D, por ordem de tentativa: primeiro o sufixo de hífen, depois o cifrão.</summary>
        public static string[] Counterpart3DNames(string normalized) =>
            new[] { normalized + Suffix3D, normalized + Suffix3DDollar };

        /// <summary>
        /// Planeia o gémeo 3D de um bloco, em função pura (o add-in amostra a superfície no
        /// ponto e passa o resultado). Insert Z = surfaceZ +&nbsp;elevationAdd.
        /// </summary>
        public static Block3DPlan Plan(Block3DInput input, double surfaceZ, bool surfaceFound,
            double elevationAdd = DefaultZOffset)
        {
            var plan = new Block3DPlan
            {
                Layer = input != null ? input.Layer : null,
                Rotation = input != null ? input.Rotation : 0.0,
                InsertX = input != null ? input.InsertX : 0.0,
                InsertY = input != null ? input.InsertY : 0.0,
                SurfaceFound = surfaceFound
            };

            if (input == null || string.IsNullOrEmpty(input.Name))
            {
                plan.SkipReason = Block3DSkipReason.NoName;
                return plan;
            }
            if (IsBlock3DSuffix(input.Name))
            {
                plan.SkipReason = Block3DSkipReason.AlreadyThreeD;
                return plan;
            }
            bool isPavementBlock = input.IsLibraryPavementBlock
                || IsLegendaName(input.Name)
                || IsTachaName(input.Name);
            if (!isPavementBlock)
            {
                plan.SkipReason = Block3DSkipReason.NotPavementBlock;
                return plan;
            }

            plan.NormalizedName = Normalize(input.Name, input.FlipState);
            plan.Counterpart3DName = plan.NormalizedName + Suffix3D;
            plan.Counterpart3DNameDollar = plan.NormalizedName + Suffix3DDollar;
            plan.InsertZ = surfaceZ + elevationAdd;
            plan.ShouldConvert = true;
            return plan;
        }

        private static bool EndsWithCI(string s, string suffix) =>
            !string.IsNullOrEmpty(s) && s.EndsWith(suffix, StringComparison.OrdinalIgnoreCase);

        private static bool StartsWithCI(string s, string prefix) =>
            !string.IsNullOrEmpty(s) && s.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);

        /// <summary>Corta a extensão do último componente do caminho; sem \ ou / devolve o texto tal e qual.</summary>
        private static string RemoveExtensionFromFileName(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            int sep = Math.Max(s.LastIndexOf('\\'), s.LastIndexOf('/'));
            if (sep < 0) return s;
            int dot = s.LastIndexOf('.');
            return dot > sep ? s.Substring(0, dot) : s;
        }
    }
}
