/*
 * Shows a group account's licences. The constructor queries the licence server synchronously and
 * fills a details ListView from the JSON answer. Texts are Portuguese when
 * LicensingGlobals.Culture is Brazil and English otherwise. Fill puts one outcome in the status
 * label: an unreadable reply, a refusal with the server's reason, or the licence count.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ElbeRel.Licensing
{
    /// <summary>Lists the licences of a group account and the PCs linked to them (server service "GetLicenses").</summary>
    public class ElberelLicenseAdminForm : Form
    {
        private readonly ListView list = new ListView();
        private readonly Label status = new Label();

        public ElberelLicenseAdminForm(string licenseKey, string user)
        {
            bool brazil = LicensingGlobals.Culture == CapCulture.Brazil;
            Text = (brazil ? "Licenças de " : "Licenses of ") + user;
            ClientSize = new Size(560, 360);
            StartPosition = FormStartPosition.CenterParent;
            status.SetBounds(12, 10, 536, 36);
            list.SetBounds(12, 50, 536, 262);
            list.View = View.Details;
            list.FullRowSelect = true;
            var close = new Button { Text = brazil ? "Fechar" : "Close", DialogResult = DialogResult.OK };
            close.SetBounds(463, 320, 85, 28);
            Controls.AddRange(new Control[] { status, list, close });
            CancelButton = close;
            // The call runs during construction and blocks the UI thread until the server answers
            // or the request times out. An unreachable server yields "", which Fill reports.
            Fill(LicenseApi.RestApiQueryBlueways("GetLicenses",
                "key=" + LicenseApi.UrlEncode(licenseKey) + "&user=" + LicenseApi.UrlEncode(user)), brazil);
        }

        /// <summary>One row a licence; the columns are the fields of the first licence.</summary>
        private void Fill(string answer, bool brazil)
        {
            JObject json;
            // An empty or non-JSON answer lands in the catch, so it reads as an unreachable
            // server.
            try { json = JObject.Parse(answer); }
            catch
            {
                status.Text = brazil ? "Não foi possível contatar o servidor ElbeRel." : "Could not reach the ElbeRel server.";
                return;
            }
            if (!LicenseService.ToBool(json["success"]))
            {
                // The server's "reason" wins over "report". When both are missing, a generic
                // invalid user or key message is shown.
                string reason = json["reason"]?.ToString() ?? json["report"]?.ToString() ?? "";
                status.Text = reason != "" ? reason : brazil ? "Usuário ou license key inválidos." : "Invalid user or license key.";
                return;
            }
            // Non-object entries are dropped, and a missing "licenses" array counts as zero rows.
            var rows = (json["licenses"] as JArray)?.OfType<JObject>().ToList() ?? new System.Collections.Generic.List<JObject>();
            status.Text = (brazil ? "Licenças: " : "Licenses: ") + rows.Count;
            if (rows.Count == 0) return;
            // Columns come from the first licence only. A field missing from a later licence shows
            // as "", and fields found only in later licences are not shown.
            var fields = rows[0].Properties().Select(p => p.Name).ToList();
            foreach (var f in fields) list.Columns.Add(f, 120);
            foreach (var row in rows)
                list.Items.Add(new ListViewItem(fields.Select(f => row[f]?.ToString() ?? "").ToArray()));
        }
    }
}
