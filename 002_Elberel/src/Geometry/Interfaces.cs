using System;
using Geometry;

namespace Geometry
{
    /// <summary>Mapeia um objeto para o modelo CAP-JSON (objeto "Geometry" interno + estrutura) e vice-versa.</summary>
    public interface ICapJson
    {
        /// <summary>Serializa o objeto para CAP-JSON (encapsulado em { "Geometry": [ ... ] }).</summary>
        /// <param name="formatted">Se <c>true</c> indentado; <c>false</c> compacto (min).</param>
        string ToCapJson(bool formatted = true);
        /// <summary>Escreve o JSON em disco. Retorna <c>true</c> em caso de sucesso.</summary>
        bool ToCapJsonFile(string path, bool formatted = true);
        /// <summary>Popula a partir de um JSON CAP-JSON. Retorna <c>true</c> se pelo menos um elemento foi importado.</summary>
        /// <param name="json">Conteúdo JSON.</param>
        /// <param name="elementIndex1Based">Se maior que 0, importa apenas o elemento de índice ESTE (1-based). 0 = todos.</param>
        /// <param name="detectLegacy">Se <c>true</c>, detecta automaticamente JSONs que não estão encapsulados em array "Geometry".</param>
        bool FromCapJson(string json, int elementIndex1Based = 0, bool detectLegacy = true);
        /// <summary>Lê JSON de arquivo e chama <see cref="FromCapJson"/>. Retorna <c>false</c> se arquivo inválido.</summary>
        bool FromCapJsonFile(string path, int elementIndex1Based = 0, bool detectLegacy = true);
    }
    public interface IGeometry : ICapJson
    {

    }
    public interface ICurveElement: IGeometry
    {
        /// <summary>Taxonomia corrente (ex.: "rodoviário", "ferroviário", "hidroviário", ...).</summary>
        string Tipo { get; }
        /// <summary>Enumeração dos tipos alinhada a <see cref="CurveTypes.Normalize"/>.</summary>
        CurveType TipoKind { get; }
        /// <summary>Define o tipo a partir de texto aceito pelo CAP-JSON ou por enum.</summary>
        void TipoDefine(string tipo);
        /// <summary>Primeiro segmento não-Endpoint, cujo Bulge difere de zero e diferente <paramref name="noDiff"/>, caso exista (para solitários definidos como bulge=xxx, 
        /// no sentido de poder estar em qualquer posição do vetor de vertices)</summary>
        Vertex FindFirstBulge(double noDiff = 1e-10);
        /// <summary>Remove vértice dos seguimentos não <see cref="Vertex.Endpoint"/> cujo Bulge difere de zero e diferente <paramref name="noDiff"/>, caso exista (para solitários definidos como bulge=xxx)</summary>
        void RemoveFirstBulge(double noDiff = 1e-10);
        /// <summary>Altera tipo, numa posição do vector de vertices, de interpolação entre vértice e próximo.Se o vetor conter vertices insignificantes para a operação, retorna 0, caso contrário retorna o número de vertices afetados.</summary>
        /// <param name="index">Posição no vector vertice.</param>
        /// <param name="interpolationType">Tipo de interpolação do segmento no vértice.</param>
        /// <exception cref="System.ArgumentException"></exception>
        /// <exception cref="System.IndexOutOfRangeException">Quando o índice é maior que 'Vertices.Count' e menor que 0</exception>
        int SetVertexInterpolationAt(int index, InterpolationTypes interpolationType);

        /// <summary>Altera o bulge (Bulge) de um vértice, numa posição do vector de vertices. Se o vetor conter vertices insignificantes para a operação, retorna 0, caso contrário retorna o número de vertices afetados..</summary>
        /// <param name="index">Posição no vector vertice.</param>
        /// <param name="bulge">Novo bulge do vértice.</param>
        /// <exception cref="System.ArgumentException"></exception>
        /// <exception cref="System.IndexOutOfRangeException">Quando o índice é maior que 'Vertices.Count' e menor que 0</exception>
        int SetVertexBulgeAt(int index, double bulge);

        /// <summary>Altera o X em forma global de um vértice, numa posição do vector de vertices. Se o vetor conter vertices insignificantes para a operação, retorna 0, caso contrário retorna o número de vertices afetados.</summary>
        /// <param name="index">Posição no vector vertice.</param>
        /// <param name="x">Novo valor de X do vértice.</param>
        /// <exception cref="System.ArgumentException"></exception>
        /// <exception cref="System.IndexOutOfRangeException">Quando o índice é maior que 'Vertices.Count' e menor que 0</exception>
        int SetVertexXAt(int index, double x);

        /// <summary>Altera o Y em forma global de um vértice, numa posição do vector de vertices. Se o vetor conter vertices insignificantes para a operação, retorna 0, caso contrário retorna o número de vertices afetados.</summary>
        /// <param name="index">Posição no vector vertice.</param>
        /// <param name="y">Novo valor de Y do vértice.</param>
        /// <exception cref="System.ArgumentException"></exception>
        /// <exception cref="System.IndexOutOfRangeException">Quando o índice é maior que 'Vertices.Count' e menor que 0</exception>
        int SetVertexYAt(int index, double y);

        /// <summary>Altera uma propriedade de um vértice, numa posição do vector de vertices. Se o vetor conter vertices insignificantes para a operação, retorna 0, caso contrário retorna o número de vertices afetados.</summary>
        /// <param name="index">Posição no vector vertice.</param>
        /// <param name="propName">nome da propriedade algébrica.</param>
        /// <param name="propValue">valor atribuir a propriedade algébrica.</param>
        /// <exception cref="System.ArgumentException"></exception>
        /// <exception cref="System.IndexOutOfRangeException">Quando o índice é maior que 'Vertices.Count' e menor que 0</exception>
        int SetVertexPropertyAt(int index, string propName, object propValue);

        /// <summary> Vértice em 'index', em unidades de estaqueamento 20 m.</summary>
        /// <param name="index">Posição de acesso.</param>
        /// <exception cref="System.ArgumentException"></exception>
        /// <exception cref="System.IndexOutOfRangeException">Quando o índice é maior que 'Vertices.Count' e menor que 0</exception>
        public Vertex GetVertexAtStac(int index);

        /// <summary>Distância acumulada em unidades de estaqueamento 20 m.</summary>
        /// <param name="index">Posição de acesso.</param>
        /// <exception cref="System.ArgumentException"></exception>
        /// <exception cref="System.IndexOutOfRangeException">Quando o índice é maior que 'Vertices.Count' e menor que 0</exception>
        public double DistanceToVertexAtStac(int index);

        /// <summary>Atribui Estaqueamento em sistema din, sendo 20m e m</summary>
        /// <param name="value">Estaqueamento  de 20m, múltiplo de 20, </param>
        public void SetEstaqueamento20m(double value);

        /// <summary>Estaqueamento usando 20 m como unidade.</summary>
        public double GetEstaqueamento20m();

        /// <summary>Atribui o azimute inicial DMS, no sentido de trajetória do eixo sentido positivo do estaqueamento 20m de um eixo.</summary>
        /// <param name="value">Azimute, ver formas de entrada de azimute em Direction.Azimute</param>
        public void SetAzimuteEixoDms(object value);
        /// <summary>Retorna azimute inicial DMS, no sentido de trajetória do eixo.</summary>
        public double GetAzimuteEixoDms();
        /// <summary>Atribui o azimute inicial DMS, no sentido de trajetória do eixo do Offset positivo de um eixo.</summary>
        /// <param name="value">Azimute, ver formas de entrada de azimute em Direction.Azimute</param>
        public void SetAzimuteOffsetPositivoDms(object value);
        /// <summary>Retorna azimute inicial DMS, no sentido de trajetória do eixo do Offset Positivo.</summary>
        public double GetAzimuteOffsetPositivoDms();

        /// <summary>Atribui o cání, em m, em um eixo.</summary>
        /// <param name="value">Valor em m, de cání</param>
        public void SetCani(double value );

        /// <summary>Retorna o cání, em m, de um eixo.</summary>
        public double GetCani();

        /// <summary>Atribui o Offset, em m, em um eixo.</summary>
        /// <param name="value">Valor em m, de Offset</param>
        public void SetEixoOffsetM(double value);

        /// <summary>Retorna o Offset, em m, de um eixo.</summary>
        public double GetEixoOffsetM();

        /// <summary>Intervalo de estaqueamento menor, em m, no sistema din. Padrão “20/05”.</summary>
        /// <param name="value">Intervalo, em m, de múltiplo de 20 do estaqueamento intermediário válido em uma área que necessite estaquear um eixo</param>
        public void SetEixoIntervaloEstac20m(double value);

        /// <summary>Retorna o Intervalo de estaqueamento menor, em m, no sistema din. Padrão “20/05”.</summary>
        public double GetEixoIntervaloEstac20m();

        /// <summary>Intervalo de estaqueamento maior, em m, no sistema din. Padrão “20/05”.</summary>
        /// <param name="value">Intervalo, em m, de múltiplo de 20 do estaqueamento maior válido em uma área que necessite estaquear um eixo</param>
        public void SetEixoIntervaloEstac20mMaior(double value);

        /// <summary>Retorna o Intervalo de estaqueamento maior, em m, no sistema din. Padrão “20/05”.</summary>
        public double GetEixoIntervaloEstac20mMaior();
        #region Podem passar a ser considerados propriedades do [0]
        /// <summary>Distância euclidiana entre o PI de entrada e o de saída do intervalo. 
        /// A <see cref="FirstVertex"/> e a <see cref="LastVertex"/> do substring devem ser estáveis após o corte (detached).</summary>
        public double DeltaVertexWhole();
        /// <summary>P(end) − P(start)</summary>
        public Point DeltaVertexWholeVect();

        /// <summary>Clona como object, assim <see cref="CurveElement"/> é tratado como <see cref="ICurveElement"/>.</summary>
        /// <param name="copyVertices">Copia vertices também. Default <c>false</c> para não copiar.</param>
        object Clone(bool copyVertices = false);

        #endregion


    }
    public interface ICurve : IGeometry
    {

    }
}
