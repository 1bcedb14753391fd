/*
 * Wraps HTTP calls to the style server for listing, loading and saving capstyles. Each public
 * method builds a URL from the BaseUrl setting, appends the identification query from AuthQuery,
 * sends it through the single HttpClient created in the static constructor, and blocks until the
 * reply arrives. Every exception is caught and returned as a failed ServiceResult, so callers
 * check the result instead of catching. LoadByName also fills blank fields of the parsed CapStyle
 * with defaults.
 */
using System;
using System.Collections.Generic;
using System.Net; // SecurityProtocolType
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using ElbeRel.Licensing;

namespace ElbeRel.Core.Styles
{
    /// <summary>
    /// Thin HTTP service wrapper for online/cloud capstyle operations.
    /// Return type: ServiceResult.
    /// Never throws. No MessageBox. No UI.
    /// </summary>
    public class OnlineStyleService
    {
        // Setting "ElbeRel.StyleApiUrl" points the client at another server (a local stand-in).
        private static string BaseUrl => UserPreferences.Read("ElbeRel.StyleApiUrl", "https://styleapi.example").TrimEnd('/');
        /// <summary>
        /// The trailing '?' lets GetList append 'scope=' directly, and GetUrl's placeholder is
        /// filled by string.Format with the escaped name.
        /// </summary>
        private static string ListUrl => BaseUrl + "/Paradigms?";
        private static string GetUrl  => BaseUrl + "/Paradigm?name={0}";
        /// <summary>
        /// One client is shared by every call and instance, and it is created once in the static
        /// constructor.
        /// </summary>
        private static readonly HttpClient _http;


        /// <summary>POST a capstyle JSON to the cloud directly.</summary>
        public ServiceResult<bool> SaveToCloud(string name, string json, string scope = "elberel")
        {
            try
            {
                // Apikey header + raw JSON body (no form-encoding).
                var req = new HttpRequestMessage(HttpMethod.Post,
                    $"{BaseUrl}/Paradigm/paradigm?name={Uri.EscapeDataString(name)}&scope={Uri.EscapeDataString(scope ?? "elberel")}" + AuthQuery());
                req.Headers.Add("X-ElbeRel-Key", "<API_KEY>");
                req.Content = new StringContent(
                    Newtonsoft.Json.JsonConvert.SerializeObject(json),
                    System.Text.Encoding.UTF8, "application/json");
                // Waits synchronously for the response. A non-success status becomes a failure
                // carrying only the numeric code, e.g. 'HTTP 404', while network errors and
                // timeouts land in the catch.
                var resp = _http.SendAsync(req).Result;
                if (!resp.IsSuccessStatusCode) return ServiceResult<bool>.Fail($"HTTP {(int)resp.StatusCode}");
                return ServiceResult<bool>.Ok(true);
            }
            catch (Exception ex) { return ServiceResult<bool>.Fail(ex.Message); }
        }

        static OnlineStyleService()
        {
            _http = new HttpClient() { Timeout = TimeSpan.FromSeconds(15) };
            // The OR adds TLS 1.2 to the process-wide protocol set and keeps any protocols already
            // enabled.
            System.Net.ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
        }

        // ── Authenticaton query string ────────────────────────────────────────

        /// <summary>Builds the identification query string: stored user name, MAC address,
        /// Windows login and machine name. Values that cannot be read are sent empty.</summary>
        private static string AuthQuery()
        {
            // Each value is read in its own try, so one failing source leaves only that field
            // empty and the others are still sent.
            string user = "", mac = "", win = "", mach = "";
            try { user = UserPreferences.Read("ElbeRel.User", ""); } catch { }
            try { mac  = MachineIdentity.GetMacAddressActiveIp(); } catch { }
            try { win  = Environment.UserName; } catch { }
            try { mach = Environment.MachineName; } catch { }
            // The result starts with '&', so it only fits after a URL that already has a query
            // part, as in every call here.
            return "&user=" + UrlEncodeSafe(user) + "&mac=" + UrlEncodeSafe(mac)
                 + "&winlogin=" + UrlEncodeSafe(win) + "&machineName=" + UrlEncodeSafe(mach);
        }

        /// <summary>GET /Paradigms — returns list of available style entries.</summary>
        public ServiceResult<List<string>> GetList(string scope = "elberel")
        {
            try
            {
                // A null scope falls back to "elberel", the same default SaveToCloud uses.
                var url = ListUrl + "scope=" + Uri.EscapeDataString(scope ?? "elberel") + AuthQuery();
                        var json = _http.GetStringAsync(url).Result;
                        var items = JsonConvert.DeserializeObject<List<string>>(json);
                return ServiceResult<List<string>>.Ok(items);
            }
            catch (Exception ex)
            {
                // Blocking on a task wraps errors in AggregateException. Unwrapping it reports the
                // real cause, e.g. 'HttpRequestException: …', instead of the aggregate's generic
                // message.
                var inner = (ex as AggregateException)?.InnerException ?? ex;
                return ServiceResult<List<string>>.Fail("Could not load online styles: " + inner.GetType().Name + ": " + inner.Message);
            }
        }

        /// <summary>Downloads a capstyle from /Paradigm, parses it, and returns the CapStyle object.</summary>
        public ServiceResult<CapStyle> LoadByName(string name, CapStyleService styleService, string owner = "")
        {
            // A blank name fails before any request is made.
            if (string.IsNullOrWhiteSpace(name)) return ServiceResult<CapStyle>.Fail("Name is required.");
            try
            {
                // A null owner is sent as an empty value. Escaping name and owner keeps characters
                // such as '&' or spaces from breaking the query.
                var url  = string.Format(GetUrl, Uri.EscapeDataString(name)) + "&owner=" + Uri.EscapeDataString(owner ?? "") + AuthQuery();
                var json = _http.GetStringAsync(url).Result;

                CapStyle cs;
                // A parse failure gets its own message, separate from the network failures handled
                // by the outer catch.
                try
                {
                    cs = JsonConvert.DeserializeObject<CapStyle>(json, new JsonSerializerSettings
                    {
                        NullValueHandling     = NullValueHandling.Ignore,
                        DefaultValueHandling  = DefaultValueHandling.Ignore,
                        Converters            = new System.Collections.Generic.List<JsonConverter>{new CapStyleConverter()}
                    });
                }
                catch (Exception pEx) { return ServiceResult<CapStyle>.Fail("JSON parse error: " + pEx.Message); }

                // A body of JSON null deserialises to null without throwing, so it is caught here.
                if (cs == null) return ServiceResult<CapStyle>.Fail("Could not deserialise style.");

                // Blank fields get defaults, so later code sees non-empty values: the requested
                // name, 'Comma', '0+000' and 'ELBEREL_'.
                if (string.IsNullOrWhiteSpace(cs.Name))             cs.Name             = name;
                if (string.IsNullOrWhiteSpace(cs.DecimalSeparator)) cs.DecimalSeparator = "Comma";
                if (string.IsNullOrWhiteSpace(cs.KmFormat))         cs.KmFormat         = "0+000";
                if (string.IsNullOrWhiteSpace(cs.LayerPrefix))      cs.LayerPrefix      = "ELBEREL_";

                return ServiceResult<CapStyle>.Ok(cs);
            }
            catch (Exception ex)
            {
                var inner = (ex as AggregateException)?.InnerException ?? ex;
                return ServiceResult<CapStyle>.Fail($"Could not load style '{name}': {inner.GetType().Name}: {inner.Message}");
            }
        }

        /// <summary>
        /// Null becomes an empty string before encoding, so a missing value is sent as e.g. 'user='
        /// instead of raising an error.
        /// </summary>
        internal static string UrlEncodeSafe(string s) => LicenseApi.UrlEncode(s ?? "");
    }
}
