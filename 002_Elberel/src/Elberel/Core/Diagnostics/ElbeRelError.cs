using System;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using ElbeRel.Core.Styles;
using ElbeRel.Licensing;

namespace ElbeRel.Core.Diagnostics
{
    /// <summary>
    /// Captura centralizada de exceções da UI: mostra uma mensagem amigável (PT-BR/EN
    /// pela cultura) com referência curta e reporta o erro completo (stack trace + contexto)
    /// via LicenseApi.WriteLog — fire-and-forget e silencioso. Use Guard() nos event handlers
    /// de UI e Handle() em catch blocks que exibem o erro cru.
    /// </summary>
    public static class ElbeRelError
    {
        private const int ReportChunk = 400; // chunk size per WriteLog call

        /// <summary>
        /// Contexto de "Problem Analysis" anexado ao report (logged only, never shown
        /// to the user). Must be cheap and must never throw.
        /// </summary>
        public static Func<string> EnvironmentProvider;

        [ThreadStatic] private static bool _inHandler;

        /// <summary>
        /// Reporta a exceção completa e mostra uma mensagem amigável. Nunca re-lança.
        /// Safe to call from any thread and from within other catch blocks.
        /// </summary>
        public static void Handle(Exception ex, string context = null)
        {
            if (ex == null || _inHandler) return; // avoid recursive re-entrancy
            _inHandler = true;
            var reference = Guid.NewGuid().ToString("N").Substring(0, 5);
            try
            {
                var detail = BuildDetail(ex, context, reference);
                ReportAsync(detail);
                ShowFriendly(ex, reference);
            }
            catch { /* never let the handler itself crash the app */ }
            finally { _inHandler = false; }
        }

        /// <summary>Wrap an event handler body: <c>void OnX(object s, EventArgs e) => ElbeRelError.Guard(() => {...});</c>.</summary>
        public static void Guard(Action body, string context = null)
        {
            if (body == null) return;
            try { body(); }
            catch (Exception ex) { Handle(ex, context); }
        }

        // ── display ─────────────────────────────────────────────────
        private static void ShowFriendly(Exception ex, string reference)
        {
            var br = false;
            try { br = LicensingGlobals.Culture == CapCulture.Brazil; } catch { }
            var msg = br
                ? "Ocorreu um erro e ele foi reportado automaticamente.\n\n" +
                  "Referência: " + reference + "\n" +
                  "Se o erro persistir, por favor entre em contato informando essa referência."
                : "An error occurred and has been reported automatically.\n\n" +
                  "Reference: " + reference + "\n" +
                  "If it keeps happening, please contact us with this reference.";
            // Dev gets the raw cause inline for fast diagnosis; end users stay clean.
            bool dev = false;
            try { dev = DevMode.IsMelranor; } catch { }
            if (dev) msg += "\n\n[dev] " + Flatten(ex);
            try { ElbeRelDialog.ShowOk(msg, "ElbeRel", ElbeRelDialog.DialogType.Error); } catch { }
        }

        // ── payload ───────────────────────────────────────────────
        private static string BuildDetail(Exception ex, string context, string reference)
        {
            var sb = new StringBuilder();
            sb.Append("ref=").Append(reference);
            if (!string.IsNullOrEmpty(context)) sb.Append(" ctx=").Append(context);
            // "Problem Analysis": environment supplied by EnvironmentProvider (optional).
            string env = null;
            try { env = EnvironmentProvider?.Invoke(); } catch { }
            if (!string.IsNullOrEmpty(env)) sb.Append(' ').Append(env);
            sb.Append(" | ").Append(Flatten(ex));
            sb.Append(" | ").Append(ex.StackTrace);
            return sb.ToString();
        }

        /// <summary>"Type: message << Type: message …" across the InnerException chain.</summary>
        private static string Flatten(Exception ex)
        {
            var sb = new StringBuilder();
            for (var cur = ex; cur != null; cur = cur.InnerException)
            {
                if (sb.Length > 0) sb.Append(" << ");
                sb.Append(cur.GetType().Name).Append(": ").Append(cur.Message);
            }
            return sb.ToString();
        }

        private static void ReportAsync(string detail)
        {
            try { Task.Run(() => Report(detail)); } catch { }
        }

        /// <summary>
        /// Envia um detalhe textual via LicenseApi.WriteLog, sem acentos.
        /// O input é dividido em blocos de ReportChunk chars enviados do fim
        /// para o começo; cada resto enviado depois recebe o sufixo "***".
        /// </summary>
        public static void Report(string extraInfo, string action = "ERROR")
        {
            if (string.IsNullOrEmpty(extraInfo)) return;
            try
            {
                extraInfo = StripDiacritics(extraInfo);
                const int chunk = ReportChunk;
                var remaining = extraInfo;
                while (remaining.Length > 0)
                {
                    var part = remaining.Length > chunk
                        ? remaining.Substring(remaining.Length - chunk)
                        : remaining;

                    var api = new LicenseApi
                    {
                        PresetValue = LicenseApi.Preset.WriteLog
                    };
                    api.Properties["Action"] = action;
                    api.Properties["ExtraInfo"] = LicenseApi.UrlEncode(part);
                    api.Run(false);

                    remaining = remaining.Length > chunk
                        ? remaining.Substring(0, remaining.Length - chunk) + "***"
                        : "";
                }
            }
            catch { /* silent fail — reporting must never crash the app */ }
        }

        private static string StripDiacritics(string s)
        {
            if (string.IsNullOrEmpty(s)) return s;
            var rm = s.Normalize(NormalizationForm.FormD);
            var sb = new StringBuilder(rm.Length);
            foreach (var ch in rm)
                if (CharUnicodeInfo.GetUnicodeCategory(ch) != UnicodeCategory.NonSpacingMark)
                    sb.Append(ch);
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
