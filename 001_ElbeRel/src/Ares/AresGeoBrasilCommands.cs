/*
 * Opens a modeless palette that draws Brazilian state and município boundaries and BNGB,
 * hidrografia and logradouros layers into the active drawing. GeoBrasilBody first tries to read
 * the project's coordinate system to pre-fill the form. It then binds every form button to one
 * controller tied to the current document. Boundary buttons pass the controller a service URL from
 * user preferences (falling back to a built-in default), a key field, a where clause and a
 * layer-name prefix. The other buttons hand the whole form to the controller, which reads its
 * inputs itself.
 */
using System;
using ElbeRel.Gis;
using Teigha.ApplicationServices;
using Teigha.Runtime;

namespace ElbeRel.Ares
{
    /// <summary>GeoBrasil — opens a palette that downloads Brazilian state and município
    /// boundaries, BNGB search results, hidrografia and logradouros from ArcGIS REST
    /// services and draws them in the active drawing.</summary>
    public class AresGeoBrasilCommands
    {
        [CommandMethod("ELBEREL_BRASIL_LIMITES", CommandFlags.Session)]
        public void GeoBrasil() => AresGeo.Guard("ELBEREL_BRASIL_LIMITES", GeoBrasilBody);

        private static void GeoBrasilBody()
        {
            Document doc = Teigha.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;

            string suggestedCs = null;
            try
            {
                // Any failure while reading the coordinate system is swallowed, so the palette
                // still opens, just without a suggested system or a "Detectado" label.
                string cs = AresGeo.Project().GetCoordinateSystem(out _, false, false, true, true, true);
                if (!string.IsNullOrEmpty(cs))
                {
                    // A two-character result gets a "UTM-" prefix, so "22" becomes "UTM-22";
                    // longer names pass through unchanged.
                    if (cs.Length == 2) cs = "UTM-" + cs;
                    suggestedCs = cs;
                }
            }
            catch
            {
            }

            var form = new GeoBrasilForm(suggestedCs);
            if (suggestedCs != null)
                form.SetDetected($"Detectado: {suggestedCs}");

            var ctrl = new AresGeoBrasilController(doc);
            // The lambdas capture the form, so Uf and ZoomUf are read when the button is clicked,
            // not when the handler is attached.
            form.DrawUfClicked += (_, __) => ctrl.Draw(form,
                ElbeRel.Core.UserPreferences.Read("Gis.EstadosUrl", "https://services1.arcgis.com/RTK5Unh1Z71JKIiR/ArcGIS/rest/services/estados_do_brasil/FeatureServer/0"),
                "sigla",
                "sigla=" + EsriFeatureQuery.SqlQuote(form.Uf),
                "GIS_BRASIL_UF_", form.ZoomUf);

            // The where clause "1=1" matches every feature, so all states are drawn under the same
            // prefix and preferences key as a single state.
            form.DrawAllUfsClicked += (_, __) => ctrl.Draw(form,
                ElbeRel.Core.UserPreferences.Read("Gis.EstadosUrl", "https://services1.arcgis.com/RTK5Unh1Z71JKIiR/ArcGIS/rest/services/estados_do_brasil/FeatureServer/0"),
                "sigla",
                "1=1",
                "GIS_BRASIL_UF_", form.ZoomUf);

            form.DrawMunicipioClicked += (_, __) =>
            {
                // The name is upper-cased before quoting because the where clause is an exact
                // equality match; an empty name stops here before any request is made.
                string municipio = form.Municipio.ToUpperInvariant();
                if (municipio == "") { form.SetStatus("Type the município name."); return; }
                ctrl.Draw(form,
                    ElbeRel.Core.UserPreferences.Read("Gis.MunicipiosUrl", "https://mapasinterativos.ibge.gov.br/arcgis/rest/services/atlas_mun/MapServer/0"),
                    "NM_MUNICIP",
                    "NM_MUNICIP=" + EsriFeatureQuery.SqlQuote(municipio),
                    "GIS_BRASIL_MUNI_", form.ZoomMunicipio);
            };

            form.SearchClicked += (_, __) => ctrl.SearchBngb(form);
            form.DrawSearchResultClicked += (_, __) => ctrl.DrawBngbResult(form);

            form.DrawHidrografiaClicked += (_, __) => ctrl.DrawHidrografia(form);
            form.DrawLogradourosClicked += (_, __) => ctrl.DrawLogradouros(form);

            // The dialog is modeless, so this method returns at once; the controller and document
            // stay reachable only through the event-handler closures.
            Application.ShowModelessDialog(null, form, false);
        }
    }
}
