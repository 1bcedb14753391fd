using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Geometry;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Geometry
{
    public class Curve : ICurve, IGeometry
    {
        internal const string K_PARENT = "Geometry";
        internal const string K_OBJECT_TYPE = "Object";
        internal const string K_PROPERTIES = "Properties";
        internal const string K_CURVE_ELEMENT = "CurveElement";
        internal const string V_OBJECT_CURVE = "Curve";
        internal const string K_ID = "Id";

        /// <summary>
        /// Retorna um Curve, com as propriedades, e os elementos do eixo enviados em <paramref name="tipo"/>, no caso da borda, retornar os válidos ou inválidos
        /// </summary>
        /// <returns></returns>
        public Curve GetSubEixo(string tipo,
                                bool inverse = false,
                                bool includeEmptyOnes = false,
                                bool returnWholeCurveIfEmpty = false) {

            Curve curve = new Curve();
            // Copia as propriedades do Curve
            foreach (var prop in this.Properties)
                curve.Properties[prop.Key] = prop.Value;

            // Filtra e adiciona os elementos
            foreach (CurveElement element in this.CurveElements) {
                if (element == null) continue;

                string elTipo = element.Tipo;
                bool matches;
                if (elTipo.Length == 0) {
                    matches = includeEmptyOnes;
                } else {
                    bool eq = elTipo == tipo;
                    matches = inverse ? !eq : eq;
                }

                if (matches)
                    curve.CurveElements.Add(element);
            }

            if (returnWholeCurveIfEmpty && curve.CurveElements.Count == 0)
                return this;

            return curve;
        }
        /// <summary>
        /// Verifica se algum <see cref="CurveElement"/> pertencente a este Curve possui um <c>Tipo</c> igual ao fornecido.
        /// </summary>
        /// <param name="tipo">Tipo a ser verificado. Caso seja <c>null</c> usa o padrão <c>"rodoviário"</c>.</param>
        /// <returns><c>true</c> se encontrar ao menos um elemento com o tipo informado; caso contrário, <c>false</c>.</returns>
        public bool HasTipos(string tipo = null) {

            tipo = tipo ?? "rodoviário";

            foreach (CurveElement element in this.CurveElements) {
                if (element != null && element.Tipo == tipo)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Enumera os <c>Tipo</c> não vazios presentes nos <see cref="CurveElement"/>s desta <see cref="Curve"/>.
        /// </summary>
        /// <returns>Uma coleção somente leitura, sem duplicatas, na ordem em que os tipos aparecem.</returns>
        public IReadOnlyList<string> Tipos() {

            List<string> saida = new List<string>();

            foreach (CurveElement element in this.CurveElements) {
                if (element == null) continue;

                string t = element.Tipo;
                if (t.Length > 0 && !saida.Contains(t))
                    saida.Add(t);
            }

            return saida;
        }
        /// <summary>
        /// Adiciona um <see cref="CurveElement"/> ao <see cref="CurveElements"/> deste <see cref="Curve"/>.
        /// </summary>
        /// <param name="element">Elemento a ser adicionado. Se <c>null</c>, o método retorna sem alterações.</param>
        public void AddCurveElement(CurveElement element) {

            if (element == null) return;

            element.Parent = this;
            this.CurveElements.Add(element);

        }
        /// <summary>
        /// Retorna a quantidade de <see cref="CurveElement"/>s contidos em <see cref="CurveElements"/>.
        /// </summary>
        public int Count {
            get { return CurveElements.Count; }
        }

        /// <summary>
        /// Limpa <see cref="CurveElements"/> e <see cref="Properties"/>, removendo todos os <see cref="CurveElement"/>s e propriedades deste <see cref="Curve"/>.
        /// </summary>
        public void ResetCurve() {

            CurveElements.Clear();
            Properties.Clear();
        }

        /// <summary>
        /// Serializa este <see cref="Curve"/> no formato CAP-JSON:
        /// { "Geometry": [ { "Object", "Properties", "CurveElement" } ] }.
        /// </summary>
        /// <returns>
        /// O texto JSON com a chave <c>Geometry</c> como array contendo
        /// um objeto com <c>Object</c>, <c>Properties</c> e <c>CurveElement</c>,
        /// onde cada <c>CurveElement</c> é o objeto mapeado de cada <see cref="CurveElement"/>.
        /// </returns>
        public string ToCapJson(bool formatted = true) {

            JObject root = MapToCapJsonObject();
            Formatting formatting = formatted
                ? Formatting.Indented
                : Formatting.None;

            return root.ToString(formatting);
        }

        /// <summary>
        /// Grava a serialização de <see cref="ToCapJson"/> em <paramref name="path"/>. Retorna <c>false</c> se falhar.
        /// </summary>
        public bool ToCapJsonFile(string path, bool formatted = true) {

            if (string.IsNullOrWhiteSpace(path))
                return false;

            try {
                File.WriteAllText(path, ToCapJson(formatted));
                return true;
            } catch {
                return false;
            }
        }
        /// <summary>
        /// Popula <see cref="Properties"/> e <see cref="CurveElements"/> a partir de um JSON CAP-JSON.
        /// </summary>
        /// <param name="json">Conteúdo JSON (chave correta).</param>
        /// <param name="elementIndex1Based">Se maior que 0, importa apenas esse elemento de índice 1-based.</param>
        /// <param name="detectLegacy">Se <c>true</c>, aceita também "Geometry" como objeto único em vez de array, ou seja: 
        /// { "Geometry": { "Object", "Properties", "CurveElement" } }.</param>
        /// <returns><c>true</c> se importou ao menos um elemento.</returns>
        public bool FromCapJson(string json, int elementIndex1Based = 0, bool detectLegacy = true) {

            if (string.IsNullOrWhiteSpace(json))
                return false;

            JObject root;
            try {
                root = JObject.Parse(json);
            } catch {
                return false;
            }

            JObject body = null;

            JArray parentArray = root[K_PARENT] as JArray;
            if (parentArray != null && parentArray.Count > 0 && parentArray[0] is JObject first) {
                body = first;
            } else {
                JObject asObject = root[K_PARENT] as JObject;
                if (asObject != null) {
                    if (detectLegacy)
                        body = asObject;
                }
            }

            if (body == null)
                return false;

            HydrateFromBody(body, elementIndex1Based);

            return CurveElements.Count > 0;
        }

        internal void HydrateFromBody(JObject body, int elementIndex1Based = 0) {

            if (body == null) return;

            ResetCurve();

            Properties = JsonHelpers.ReadProperties(body[K_PROPERTIES] as JObject);

            JArray elementsArray = body[K_CURVE_ELEMENT] as JArray;
            if (elementsArray != null) {
                int idx = 0;
                foreach (JToken token in elementsArray) {
                    idx++;
                    JObject item = token as JObject;
                    if (item == null) continue;

                    if (elementIndex1Based > 0 && idx != elementIndex1Based)
                        continue;

                    CurveElement el = new CurveElement();
                    el.HydrateFromBody(item);
                    el.Parent = this;
                    CurveElements.Add(el);
                }
            }
        }

        /// <summary>
        /// Lê o JSON indicado por <paramref name="path"/> e chama <see cref="FromCapJson"/>.
        /// </summary>
        public bool FromCapJsonFile(string path, int elementIndex1Based = 0, bool detectLegacy = true) {

            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
                return false;

            try {
                string content = File.ReadAllText(path);
                return FromCapJson(content, elementIndex1Based, detectLegacy);
            } catch {
                return false;
            }
        }
        internal JObject MapToCapJsonObject() {

            if (Properties == null)
                Properties = new Dictionary<string, object>();
            if (!Properties.ContainsKey(K_ID) || string.IsNullOrEmpty(Properties[K_ID]?.ToString()))
                Properties[K_ID] = Guid.NewGuid().ToString();

            JObject body = new JObject {
                [K_OBJECT_TYPE] = V_OBJECT_CURVE,
                [K_PROPERTIES] = JsonHelpers.WriteProperties(Properties)
            };

            JArray elements = new JArray();
            foreach (CurveElement el in CurveElements)
                elements.Add(el.MapToCapJsonObject(false));
            body[K_CURVE_ELEMENT] = elements;

            return new JObject {
                [K_PARENT] = new JArray(body)
            };
        }
        /// <summary>
        /// Verifica se o <see cref="Point"/> informado está contido na área dos <see cref="CurveElement"/>s fechados deste <see cref="Curve"/>.
        /// Apenas elementos fechados são considerados; os demais são ignorados na contagem.
        /// </summary>
        /// <param name="pt">Ponto a ser testado. Note que <see cref="Point.x"/> e <see cref="Point.y"/> seguem a nomenclatura original do tipo.</param>
        /// <returns>
        /// <c>true</c> se o ponto estiver dentro de um número ímpar de <see cref="CurveElement"/>s fechados; caso contrário, <c>false</c>.
        /// Retorna <c>false</c> se <paramref name="pt"/> for <c>null</c>.
        /// </returns>
        public bool Contains(Point pt) {

            if (pt == null) return false;

            int hits = 0;

            foreach (CurveElement element in CurveElements) {
                if (element.IsClosed() && element.Contains(pt)) hits++;
            }

            return (hits & 1) == 1;
        }

        /// <summary>
        /// Retorna todos os pontos do <see cref="Curve"/> cuja reta perpendicular passa pelo ponto informado.
        /// </summary>
        /// <param name="pt">Ponto de referência.</param>
        /// <param name="limit">Parâmetro de controle para a busca.</param>
        /// <returns><see cref="List{Point}"/> com todos os pontos encontrados.</returns>
        public List<Point> Perpendicular(Point pt, double limit = 0.0) {
            List<Point> ret = new List<Point>();
            foreach (CurveElement ce in CurveElements) ret.AddRange(ce.Perpendicular(pt, limit));
            return ret;
        }

        /// <summary>
        /// Retorna o ponto (projeção perpendicular) mais próximo de <paramref name="pt"/> dentre todos os
        /// pontos de todos os <see cref="CurveElement"/>s contidos neste <see cref="Curve"/>.
        /// </summary>
        /// <param name="pt">Ponto de referência.</param>
        /// <param name="limit">Limite opcional de distância para a projeção. Padrão <c>0.0</c>.</param>
        /// <returns>O <see cref="Point"/> com menor distância até <paramref name="pt"/>, ou <c>null</c> se 
        /// este <see cref="Curve"/> não possui elementos ou se nenhum ponto satisfaz o limite.</returns>
        public Point PerpendicularClosestOne(Point pt, double limit = 0.0) {
            Point best = null;
            double bestDist = double.PositiveInfinity;

            foreach (CurveElement ce in CurveElements) {
                Point cand = ce.PerpendicularClosestOne(pt, limit);
                if (cand == null) continue;

                double dist = cand.ParametersOnCurveAt(0)?.ExtensionToLine
                              ?? double.PositiveInfinity;
                if (dist < bestDist) {
                    bestDist = dist;
                    best = cand;
                }
            }

            return best;
        }

        public List<Point> DoInt(Curve other, bool includePointOnCurveData = false, double prec = 1e-09) {
            List<Point> ret = new List<Point>();
            if (other == null) return ret;

            foreach (CurveElement element in CurveElements) {
                foreach (CurveElement otherEl in other.CurveElements) {
                    ret.AddRange(element.DoInt(otherEl, includePointOnCurveData, prec));
                }
            }

            return ret;
        }
        public Curve AreaTrim(CurveElement edge,
                              bool trimOutside,
                              bool includeUntouched,
                              bool closeEdgeIfOpen = true,
                              bool closeOutcomeIfOpen = false) {

            Curve ret = new Curve();
            if (CurveElements == null || Count == 0) return ret;

            if (edge == null || !edge.IsValid) return CloneCurve();
            if (!edge.IsConsistent()) return CloneCurve();
            if (edge.IsLine()) return CloneCurve();

            bool inside = !trimOutside;

            CurveElement targetOA = CloneElement(edge);
            if (closeEdgeIfOpen) targetOA.CloseWithStraightLine();

            Curve elements = CloneCurve();

            for (int n = elements.Count - 1; n >= 0; n--) {
                CurveElement cur = elements.CurveElements[n];
                if (cur == null || !cur.IsValid) continue;
                if (!cur.IsConsistent()) continue;
                if (cur.IsCoincidentWith(targetOA)) continue;

                List<CurveElement> splits = new List<CurveElement>();

                List<Point> pts = cur.DoInt(targetOA);
                if (pts != null && pts.Count > 0) {
                    List<CurveElement> d = cur.SplitAtPoints(pts.ToArray());
                    if (d != null) splits.AddRange(d);
                } else {
                    bool iself = targetOA.Contains(new Point(cur.FirstVertex.X, cur.FirstVertex.Y));
                    if (trimOutside && iself) {
                        splits.Add(cur);
                    } else if (trimOutside && !iself) {
                        if (!includeUntouched) splits.Add(cur);
                    } else if (inside && !iself) {
                        splits.Add(cur);
                    } else if (inside && iself) {
                        if (!includeUntouched) splits.Add(cur);
                    }
                }

                for (int i = splits.Count - 1; i >= 0; i--) {
                    CurveElement sub = splits[i];
                    if (sub == null || !sub.IsValid) { splits.RemoveAt(i); continue; }

                    PointPositionToCurve p1 = new Point(sub.FirstVertex.X, sub.FirstVertex.Y)
                                                .EvaluatePositionOnly(targetOA);
                    PointPositionToCurve p2 = new Point(sub.LastVertex.X, sub.LastVertex.Y)
                                                .EvaluatePositionOnly(targetOA);

                    bool accept;
                    if (trimOutside && (p1.IsOnCurve || p1.IsOnCurveVertex) && p2.IsInside) accept = true;
                    else if (trimOutside && p1.IsInside) accept = true;
                    else if (trimOutside && p1.IsOutside && p2.IsOutside && !includeUntouched) accept = true;
                    else if (inside && (p1.IsOnCurve || p1.IsOnCurveVertex) && p2.IsOutside) accept = true;
                    else if (inside && p1.IsOutside) accept = true;
                    else if (inside && p1.IsInside && p2.IsInside && !includeUntouched) accept = true;
                    else if ((p1.IsOnCurve || p1.IsOnCurveVertex) && (p2.IsOnCurve || p2.IsOnCurveVertex)) {
                        if (sub.Vertices.Count == 2 && trimOutside) accept = true;
                        else if (sub.Vertices.Count > 2) {
                            PointPositionToCurve p3 = new Point(sub.Vertices[1].X, sub.Vertices[1].Y).EvaluatePositionOnly(targetOA);
                            if (trimOutside && p3.IsInside) accept = true;
                            else if (inside && p3.IsOutside) accept = true;
                            else accept = false;
                        } else accept = false;
                    } else accept = false;

                    if (!accept) splits.RemoveAt(i);
                }

                if (closeOutcomeIfOpen && cur.IsClosed()) {
                    for (int i = splits.Count - 1; i >= 0; i--) {
                        CurveElement sub = splits[i];
                        if (sub.IsClosed()) continue;

                        CurveElement seg = targetOA.DefSeg(
                            new Point(sub.FirstVertex.X, sub.FirstVertex.Y),
                            new Point(sub.LastVertex.X, sub.LastVertex.Y));
                        if (seg != null && seg.IsValid)
                            sub.AppendCurveVtxs(seg);
                    }
                }

                foreach (CurveElement final in splits)
                    ret.AddCurveElement(final);
            }

            return ret;
        }
        public Curve AreaTrimMult(Curve edges,
                                  bool trimOutside,
                                  bool includeUntouched,
                                  bool closeEdgeIfOpen = true,
                                  bool closeOutcomeIfOpen = false) {
            if (edges == null || edges.Count == 0) return CloneCurve();

            if (!trimOutside) {
                Curve current = this;
                foreach (CurveElement edge in edges.CurveElements)
                    current = current.AreaTrim(edge, false, includeUntouched, closeEdgeIfOpen, closeOutcomeIfOpen);
                return current;
            }

            Curve acc = new Curve();
            foreach (CurveElement edge in edges.CurveElements) {
                Curve step = AreaTrim(edge, true, includeUntouched, closeEdgeIfOpen, closeOutcomeIfOpen);
                foreach (CurveElement el in step.CurveElements)
                    acc.AddCurveElement(el);
            }
            return acc;
        }
        private static CurveElement CloneElement(CurveElement ce) {
            return new CurveElement {
                Vertices = new List<Vertex>(ce.Vertices),
                Properties = new Dictionary<string, object>(ce.Properties ?? new Dictionary<string, object>())
            };
        }
        public Curve ToSegmentsAll(bool includeArcs = true, bool includeLines = true) {
            Curve ret = new Curve();

            foreach (CurveElement el in CurveElements) {
                if (el == null || !el.IsValid) continue;

                Curve part = el.ToSegments(includeArcs, includeLines);
                if (part == null) { continue; }
                foreach (CurveElement child in part.CurveElements)
                    ret.AddCurveElement(child);
            }

            return ret;
        }
        public Curve BoundingBoxEach() {
            Curve retorno = new Curve();
            foreach (CurveElement curveElement in CurveElements) {
                if (curveElement == null || !curveElement.IsValid) continue;
                CurveElement bbCurveElement = curveElement.BoundingBoxRect();
                if (bbCurveElement != null && bbCurveElement.IsValid)
                    retorno.AddCurveElement(bbCurveElement);
            }
            return retorno;
        }
        public Curve RemoveDuplicateVerticesAll() {
            foreach (CurveElement curveElement in CurveElements) curveElement?.RemoveDuplicateVertices();
            return this;
        }
        public Points ToPointsAll(bool includeAllVertices = true) {
            Points ret = new Points();
            foreach (CurveElement curveElement in CurveElements) {
                if (curveElement == null || !curveElement.IsValid) continue;
                Points pts = includeAllVertices
                    ? curveElement.ToPointsRef(false, false)
                    : curveElement.ToPoints(false);
                ret.Point.AddRange(pts.Point);
            }
            return ret;
        }
        public int RemoveCollinearVerticesAll(double precAngleDegrees = 1.0) {
            int total = 0;
            foreach (CurveElement ce in CurveElements)
                if (ce != null) total += ce.RemoveCollinearVertices(precAngleDegrees);
            return total;
        }
        public Curve JoinTouchingCurves(double prec = 0.001) {
            Curve newCurve = CloneCurve();
            List<CurveElement> workElements = new List<CurveElement>();
            foreach (CurveElement a in newCurve.CurveElements)
                if (a != null && a.IsValid) workElements.Add(a);

            bool joinedAny = true;
            while (joinedAny) {
                joinedAny = false;
                for (int i = 0; i < workElements.Count && !joinedAny; i++) {
                    for (int ii = i + 1; ii < workElements.Count && !joinedAny; ii++) {
                        CurveElement joined = workElements[i].AppendCoords(workElements[ii], prec);
                        if (joined != null) {
                            workElements.RemoveAt(ii);
                            workElements.RemoveAt(i);
                            workElements.Add(joined);
                            joinedAny = true;
                        }
                    }
                }
            }

            Curve retorno = new Curve();
            foreach (CurveElement joined in workElements)
                retorno.AddCurveElement(joined);
            return retorno;
        }
        public bool AnyHasBulge() {
            foreach (CurveElement ce in CurveElements)
                if (ce.HasBulge()) return true;
            return false;
        }
        public Curve ReverseAll() {
            foreach (CurveElement curveElement in CurveElements) curveElement.Reverse();
            return this;
        }
        public bool AreAllClosed() {
            foreach (CurveElement ce in CurveElements)
                if (!ce.IsClosed()) return false;
            return true;
        }
        public Point CentroidAll() {
            if (!BoundingBoxAll(out double minX, out double maxX, out double minY, out double maxY))
                return null;
            return new Point((minX + maxX) / 2.0, (minY + maxY) / 2.0);
        }
        public bool BoundingBoxAll(out double minX, out double maxX, out double minY, out double maxY) {
            maxY = maxX = minY = minX = 0.0;
            bool first = true;
            foreach (CurveElement el in CurveElements) {
                if (el == null || !el.IsValid) continue;
                el.GetBoundingBox(out double bx0, out double bx1, out double by0, out double by1, out _, out _);
                if (first) {
                    minX = bx0;
                    maxX = bx1;
                    minY = by0;
                    maxY = by1;
                    first = false;
                } else {
                    if (bx0 < minX) minX = bx0;
                    if (bx1 > maxX) maxX = bx1;
                    if (by0 < minY) minY = by0;
                    if (by1 > maxY) maxY = by1;
                }
            }
            return !first;
        }
        public CurveElement BoundingBoxAllRect(double angle = 0.0) {
            if (angle == 0.0) {
                if (!BoundingBoxAll(out double x, out double xmax, out double y, out double ymax))
                    return null;
                return CurveElement.CreateRectangle(x, y, xmax - x, ymax - y);
            }

            CurveElement combined = new CurveElement();
            foreach (CurveElement el in CurveElements) {
                if (el == null || !el.IsValid) continue;
                CurveElement bb = el.BoundingBoxRect(angle);
                if (bb == null) continue;
                foreach (Vertex v in bb.Vertices)
                    combined.AppendVertXYB(v.X, v.Y, 0.0);
            }
            if (!combined.IsValid) return null;
            return combined.BoundingBoxRect(angle);
        }
        public Curve RotateAll(double angle, double originX, double originY) {
            foreach (CurveElement ce in CurveElements)
                ce.Rotate(angle, originX, originY);
            return this;
        }

        public Curve RotateAllCentroid(double angle) {
            Point c = CentroidAll();
            if (c == null) return this;
            return RotateAll(angle, c.x, c.y);
        }
        public Curve CloneCurve() {
            Curve newCurve = new Curve {
                Properties = new Dictionary<string, object>(Properties ?? new Dictionary<string, object>())
            };
            foreach (CurveElement oldCe in CurveElements) {
                CurveElement newCe = new CurveElement {
                    Vertices = new List<Vertex>(oldCe.Vertices),
                    Properties = new Dictionary<string, object>(oldCe.Properties ?? new Dictionary<string, object>())
                };
                newCurve.AddCurveElement(newCe);
            }
            return newCurve;
        }
        public bool FromEsriJsonItem(string json, bool addFeaturesAttributesAsProperties = true) {
            JObject root;
            try { root = JObject.Parse(json); }
            catch (JsonException) { return false; }
            return FromEsriJsonItem(root, addFeaturesAttributesAsProperties);
        }

        /// <inheritdoc cref="FromEsriJsonItem(string,bool)"/>
        public bool FromEsriJsonItem(JObject root, bool addFeaturesAttributesAsProperties = true) {
            if (root == null) return false;

            JObject geometry = null;
            if (root["rings"] is JArray || root["paths"] is JArray) geometry = root;
            else if (root["geometry"] is JObject g) geometry = g;
            if (geometry == null) return false;

            JArray parts = (geometry["rings"] as JArray) ?? (geometry["paths"] as JArray);
            if (parts == null) return false;

            foreach (JToken partToken in parts) {
                if (!(partToken is JArray part)) continue;
                CurveElement ce = new CurveElement();
                foreach (JToken ptToken in part) {
                    if (!(ptToken is JArray pt) || pt.Count < 2) continue;
                    ce.AppendVertXYB(pt[0].Value<double>(), pt[1].Value<double>(), 0.0);
                }
                if (ce.Vertices.Count > 0) AddCurveElement(ce);
            }

            if (addFeaturesAttributesAsProperties && root["attributes"] is JObject attrs) {
                foreach (JProperty prop in attrs.Properties())
                    Properties[prop.Name] = prop.Value is JValue jv ? jv.Value : prop.Value;
            }
            return true;
        }

        /// <summary>
        /// Importa as features do JSON Esri para este <see cref="Curve"/>, adicionando seus elementos.
        /// Aceita os formatos:
        /// <list type="bullet">
        ///   <item><description><b>Single</b>: <c>{ "geometry": { rings|paths: [...] } }</c> ou <c>{ rings|paths: [...] }</c></description></item>
        ///   <item><description><b>Collection</b>: <c>{ "features"|"geometries": [ { geometry, attributes }, ... ] }</c></description></item>
        /// </list>
        /// </summary>
        /// <param name="json">String JSON (raiz pode ser Feature ou FeatureCollection).</param>
        /// <returns>
        /// A quantidade de features importadas. Retorna <c>0</c> se o JSON for inválido ou sem uma feature utilizável.
        /// </returns>
        public int FromEsriJsonWhole(string json, bool addFeaturesAttributesAsProperties = true) {
            JObject root;
            try { root = JObject.Parse(json); }
            catch (JsonException) { return 0; }

            JArray features = (root["features"] as JArray) ?? (root["geometries"] as JArray);
            if (features == null)
                return FromEsriJsonItem(root, addFeaturesAttributesAsProperties) ? 1 : 0;

            int count = 0;
            foreach (JToken token in features) {
                if (!(token is JObject feat)) continue;
                if (FromEsriJsonItem(feat, addFeaturesAttributesAsProperties)) count++;
            }

            return count;
        }
        /// <summary>
        /// Converte a geometria deste <see cref="Curve"/> em JSON no formato Esri (ArcGIS REST).
        /// Rings (polígono) quando todas as curves são fechadas; paths (polilinha) caso contrário.
        /// Sem bulges nem arcos — para isso, use <see cref="ToSegmentsAll"/> antes.
        /// </summary>
        /// <param name="forcePolyline">Se true, trata como paths mesmo se fechadas (útil para eixos/diretrizes).</param>
        /// <param name="formatted">Se true, indentado (<see cref="Formatting.Indented"/>); caso false, JSON compacto.</param>
        public string ToEsriJson(bool forcePolyline = false, bool formatted = true, bool featurePostService = false) {
            bool treatAsPolygon = !forcePolyline && AreAllClosed() && CurveElements.Count > 0;
            string partsKey = treatAsPolygon ? "rings" : "paths";

            var root = new JObject();
            if (featurePostService)
                root["attributes"] = new JObject();
            root["geometryType"] = treatAsPolygon ? "esriGeometryPolygon" : "esriGeometryPolyline";

            var parts = new JArray();
            foreach (CurveElement el in CurveElements) {
                var pts = new JArray();
                int count = el.Vertices.Count - (treatAsPolygon ? 1 : 0);
                for (int n = 0; n <= count - 1; n++)
                    pts.Add(new JArray(el.Vertices[n].X, el.Vertices[n].Y));
                parts.Add(new JObject { [partsKey] = new JArray { pts } });
            }
            if (featurePostService)
                root["geometry"] = parts.Count > 0 ? parts[0] : new JObject { };
            else
                root["geometries"] = parts;

            return root.ToString(formatted ? Formatting.Indented : Formatting.None);
        }
        /// <summary>
        /// Gera os comandos "pl" com "@" no AutoCAD MAP para este <see cref="Curve"/>.
        /// </summary>
        /// <returns>
        /// Conteúdo concatenado dos comandos ("pl", coordenadas e "") com "@";
        /// </returns>
        public string ToAcadScript() {

            StringBuilder sb = new StringBuilder();

            if (CurveElements != null) {
                foreach (CurveElement curve in CurveElements) {
                    if (curve == null || !curve.IsValid) continue;
                    sb.Append(curve.ToAcadScript());
                }
            }

            return "DYNMODE 0\r" + sb?.ToString();
        }

        /// <summary>
        /// Percorre todos os <see cref="CurveElement"/> deste <see cref="Curve"/> e gera as 
        /// marcas de estaqueamento usando o mesmo algoritmo de <see cref="CurveElement.Estaq"/>.
        /// </summary>
        /// <param name="interval1">Um dos intervalos em metros; o menor dos dois é usado como intervalo menor.</param>
        /// <param name="interval2">Um dos intervalos em metros; o maior dos dois é usado como intervalo maior.</param>
        /// <param name="baseOptions">Opções base (formato, offsets, include flags…). Os intervalos são sobrescritos pelos parâmetros.</param>
        /// <returns>Coleção de <see cref="StationMark"/> em ordem geral, com <see cref="StationMark.CurveElementIndex"/> apontando o elemento de origem.</returns>
        public IReadOnlyList<StationMark> EixoEstaq(double interval1, double interval2, StationOptions baseOptions = null) {
            List<StationMark> all = new List<StationMark>();
            if (CurveElements == null || CurveElements.Count == 0) return all;

            double inf = Math.Min(interval1, interval2);
            double sup = Math.Max(interval1, interval2);

            for (int n = 0; n < CurveElements.Count; n++) {
                CurveElement ce = CurveElements[n];
                if (ce == null || ce.LengthFactor == 0) continue;

                StationOptions opt = CloneOptions(baseOptions);
                opt.MinorInterval = inf;
                opt.MajorInterval = sup;

                IReadOnlyList<StationMark> perCall = ce.Estaq(opt);
                foreach (StationMark m in perCall) { m.CurveElementIndex = n; all.Add(m); }
            }

            return all;
        }

        private static StationOptions CloneOptions(StationOptions src) {
            if (src == null) return new StationOptions();
            return new StationOptions {
                MinorInterval = src.MinorInterval,
                MajorInterval = src.MajorInterval,
                EstacaDe20 = src.EstacaDe20,
                MajorFormat = src.MajorFormat,
                Offset = src.Offset,
                IncludeInitial = src.IncludeInitial,
                IncludeFinal = src.IncludeFinal
            };
        }
        public List<CurveElement> CurveElements { get; set; } = new List<CurveElement>();
        public Dictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();
    }
}
