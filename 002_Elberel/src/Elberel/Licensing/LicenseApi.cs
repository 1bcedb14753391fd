using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using ElbeRel.Core;
using Newtonsoft.Json.Linq;

namespace ElbeRel.Licensing
{
    /// <summary>
    /// One call to the licence server: GET {ElbeRel.LicenseServer}/{service}?{query}. The server address is the
    /// preference "ElbeRel.LicenseServer" (default <see cref="DefaultServer"/>).
    /// </summary>
    public class LicenseApi
    {
        public const string ServerSetting = "ElbeRel.LicenseServer";
        public const string DefaultServer = "https://vendor.example/api/license";

        /// <summary>Calls whose service name and session parameters (user, mac) are filled in by the API.</summary>
        public enum Preset { None, CheckLicense, CheckLicense2, CommandLog, SendNewMac2, WriteLog }

        public Preset PresetValue = Preset.None;

        /// <summary>Service name of a call that is not a preset.</summary>
        public string Service = "";

        /// <summary>Ready-made query string, sent before <see cref="Properties"/>.</summary>
        public string Query = "";

        /// <summary>Query parameters; values are sent as given (callers URL-encode them).</summary>
        public IDictionary<string, string> Properties = new Dictionary<string, string>();

        /// <summary>True when the server answered (HTTP 2xx).</summary>
        public bool Success { get; private set; }

        /// <summary>Raw body of the last answer ("" when there was none).</summary>
        public string Answer { get; private set; } = "";

        /// <summary>The answer as a JSON object; empty when the body is not a JSON object.</summary>
        public JObject AnswerDic { get; private set; } = new JObject();

        /// <summary>Adds the user and, when asked, this machine's login and name to the call.</summary>
        public void LoadUserData(string user, bool withMachine)
        {
            Properties["user"] = UrlEncode(user);
            if (!withMachine) return;
            Properties["winlogin"] = UrlEncode(MachineIdentity.GetWinLogin());
            Properties["machineName"] = UrlEncode(MachineIdentity.MachineName());
        }

        /// <summary>Sends the call; false when the server could not be reached (the exception is rethrown when asked).</summary>
        public bool Run(bool throwOnError)
        {
            Success = false;
            Answer = "";
            AnswerDic = new JObject();

            string service = PresetValue == Preset.None ? Service : PresetValue.ToString();
            if (PresetValue != Preset.None)
            {
                if (!Properties.ContainsKey("user"))
                    Properties["user"] = UrlEncode(UserPreferences.Read("ElbeRel.User", ""));
                if (!Properties.ContainsKey("mac"))
                    Properties["mac"] = UrlEncode(LicensingGlobals.GLOBAL_MAC_ADDRESS);
            }

            var parts = new List<string>();
            if (!string.IsNullOrEmpty(Query)) parts.Add(Query);
            parts.AddRange(Properties.Select(p => p.Key + "=" + p.Value));

            try
            {
                string body = Get(service, string.Join("&", parts), out bool ok);
                Answer = body;
                Success = ok;
                AnswerDic = ParseObject(body);
                return true;
            }
            catch
            {
                if (throwOnError) throw;
                return false;
            }
        }

        /// <summary>Calls a service with a ready-made query and returns the raw body ("" when the server is unreachable).</summary>
        public static string RestApiQueryBlueways(string service, string query)
        {
            var api = new LicenseApi { Service = service, Query = query };
            api.Run(false);
            return api.Answer;
        }

        public static string UrlEncode(string s) => Uri.EscapeDataString(s ?? "");

        private static string Get(string service, string query, out bool ok)
        {
            string url = UserPreferences.Read(ServerSetting, DefaultServer).TrimEnd('/') + "/" + service
                         + (query == "" ? "" : "?" + query);
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 30000;
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException ex) when (ex.Response is HttpWebResponse error) { response = error; }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                ok = (int)response.StatusCode >= 200 && (int)response.StatusCode < 300;
                return reader.ReadToEnd();
            }
        }

        private static JObject ParseObject(string body)
        {
            try { return JToken.Parse(body) as JObject ?? new JObject(); }
            catch { return new JObject(); }
        }
    }
}
