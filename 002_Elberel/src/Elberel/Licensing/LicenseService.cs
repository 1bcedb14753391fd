/*
 * Gates commands behind a server-side license check and handles signing in, license validation,
 * trial activation and linking a machine to a user. Every license-server call builds a LicenseApi
 * request, calls Run and reads Success, Answer or AnswerDic. Session state lives in
 * LicensingGlobals: the initialized flag, the cached license type, the last check time and the
 * server-down flag. CheckLicenseCmd relies on InitializeElberel, which calls LicenseValidate and
 * then LicenseStatus. The user name is stored in UserPreferences under "ElbeRel.User". All dialogs
 * go through the swappable Ui adapter, whose default implementation is DialogLicenseUi.
 */
using ElbeRel;
using ElbeRel.Core;
using ElbeRel.Core.Styles;
using System;
using System.Net.NetworkInformation;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ElbeRel.Licensing
{
    /// <summary>
    /// License-service logic: command gating, user/license validation, trial activation and
    /// machine linking. User-facing messages go through the <see cref="Ui"/> abstraction.
    /// </summary>
    public static class LicenseService
    {
        /// <summary>
        /// Age in hours of the last full check after which CheckLicenseCmd forces a new
        /// initialization. For example, a check made 2.5 hours ago clears the initialized flag, and
        /// the next InitializeElberel call queries the server again.
        /// </summary>
        private const double RecheckHours = 2.0;

        /// <summary>Host UI adapter. Defaults to the dialog implementation.</summary>
        public static ILicenseUi Ui = new DialogLicenseUi();

        /// <summary>
        /// Optional hook invoked by <see cref="CheckLicenseCmd"/> before the user is read and the
        /// command is checked. Null simply skips it.
        /// </summary>
        public static Action ChecksBeforeInserting;

        // ---------------------------------------------------------------- command gate

        public static bool CheckLicenseCmd(string cmdName, bool msgIfInvalid, ElberelLicenseType licenseType, bool doNotLogCommand = false)
        {
            // Portuguese-culture sessions get Portuguese texts and, in a few branches, different
            // dialogs and choices.
            bool brazil = LicensingGlobals.Culture == CapCulture.Brazil;

            // periodically revalidate the full check
            if (LicensingGlobals.LastLicenseCheckTime != DateTime.MinValue
                && (DateTime.Now - LicensingGlobals.LastLicenseCheckTime).TotalHours >= RecheckHours)
            {
                // The timestamp is refreshed here and the flag cleared, so InitializeElberel runs
                // below. InitializeElberel also stamps the time again.
                LicensingGlobals.LastLicenseCheckTime = DateTime.Now;
                // Clearing this flag makes InitializeElberel recompute CAPCADLICENSE from the
                // server instead of returning early.
                LicensingGlobals.Initialize_Elberel_ = false;
            }

            // Any license type other than free marks the command as needing a paid license. A free
            // session is later refused such commands even when the server answers success.
            bool payingCmdReq = licenseType != ElberelLicenseType.Free_Elberel;

            // InitializeElberel can block in a connectivity prompt. It leaves the flag false only
            // when the user declines to retry.
            if (!LicensingGlobals.Initialize_Elberel_)
                InitializeElberel();

            // Initialization was declined, so the command is refused without a server call.
            if (!LicensingGlobals.Initialize_Elberel_)
                return false;

            // Set after the first failed server check, so the loop below runs the check at most
            // twice before giving up.
            bool invalidLastCheck = false;
            // Final verdict. Assigned on every path that reaches the check after the loop.
            bool validDoCmd;
            // Kept outside the loop so the reason text of the last server answer can be read for
            // the message after the loop.
            LicenseApi lic;

            // Exits by break once a check succeeds or fails twice, or by one of the early returns.
            // The only other reason to loop again is the Portuguese offline retry.
            while (true)
            {
                // Paid sessions are let through while the server is marked down. Free sessions
                // keep trying to reach the server.
                if (LicensingGlobals.IS_SERVER_DOWN && LicensingGlobals.CAPCADLICENSE != ElberelLicenseType.Free_Elberel)
                    return true;

                // Paid sessions skip the server round-trip entirely when the caller asks for the
                // command not to be logged.
                if (LicensingGlobals.CAPCADLICENSE != ElberelLicenseType.Free_Elberel && doNotLogCommand)
                    return true;

                // Free sessions need connectivity. When offline, Portuguese users can answer yes
                // to try again, while other users get a warning, the session is reset and the
                // command is refused.
                if (LicensingGlobals.CAPCADLICENSE == ElberelLicenseType.Free_Elberel && !Ui.IsInternetConnected())
                {
                    if (brazil && Ui.YesNo("Necessária conexão à internet para inicialização do ElbeRel."))
                        continue;

                    if (!brazil)
                        Ui.Warning("To initialize ElbeRel an internet connection is needed.");

                    LicensingGlobals.ResetSession();
                    return false;
                }

                // Any exception from the optional hook is discarded, so a faulty hook cannot stop
                // the command.
                try { ChecksBeforeInserting?.Invoke(); } catch { /* the hook must never crash a command */ }

                // The stored user name is read again on every loop pass, so a name saved by the
                // license manager during a retry is picked up.
                string userCheck = UserPreferences.Read("ElbeRel.User", "");
                // With no stored user, the command is refused. The user may first be offered the
                // license manager, or the config-file help in Portuguese.
                if (userCheck == "")
                {
                    if (!Ui.IsInternetConnected())
                    {
                        Ui.Warning(brazil
                            ? "Necessária conexão à internet para inicialização do ElbeRel."
                            : "To initialize ElbeRel an internet connection is needed.");
                        return false;
                    }

                    if (msgIfInvalid)
                    {
                        if (brazil)
                        {
                            // Msg3 returns 1, 2 or 3 for the three buttons in order. A return of 3
                            // (close) takes no action here.
                            int ret = Ui.Msg3(
                                "Para o uso do ElbeRel, mesmo em sua versão free, é necessário o usuário estar cadastrado e logado. Deseja abrir gerenciador de licença?\n\n(Obs.: se você está vendo essa mensagem repetidamente, talvez seja o caso de o disco rígido cheio ou o arquivo elberel.config estar travado - clique em \"resolução de problemas abaixo\")",
                                "Abrir gerenciador de licenças", "Resolução de problemas", "Fechar", 1);
                            if (ret == 1) Ui.OpenLicenseManager();
                            else if (ret == 2) ResolverProblemaConfigTravado();
                        }
                        else
                        {
                            if (Ui.YesNo("To use ElbeRel even in its free version you need to sign up and log in. Wish to open license manager?"))
                                Ui.OpenLicenseManager();
                        }
                    }
                    return false;
                }

                // Names are normalized before they are sent. For example, null becomes "" and
                // "Command_Export" becomes "export".
                cmdName = (cmdName ?? "").ToLowerInvariant();
                if (cmdName.StartsWith("command_")) cmdName = cmdName.Substring("command_".Length);

                // Reset on each pass, then overwritten by the server answer below.
                validDoCmd = true;

                // The server decides whether this user may run the named command. Its answer
                // dictionary carries "success" and, optionally, "reason".
                lic = new LicenseApi { PresetValue = LicenseApi.Preset.CheckLicense };
                lic.Properties["command"] = cmdName;
                lic.Run(false);

                // A failed request marks the server as down for the rest of the session. Only free
                // sessions see an error, and only on the first failure. The return value lets paid
                // sessions continue and refuses free ones.
                if (!lic.Success)
                {
                    if (!LicensingGlobals.IS_SERVER_DOWN)
                    {
                        if (LicensingGlobals.CAPCADLICENSE == ElberelLicenseType.Free_Elberel)
                            Ui.Error(brazil
                                ? "Erro ao comunicar com o servidor. Favor tentar novamente. Em persistindo por favor contate-nos."
                                : "Error whilst trying to comunicate to server - please try again. If you have no luck please contact us.");
                        LicensingGlobals.IS_SERVER_DOWN = true;
                    }
                    return LicensingGlobals.CAPCADLICENSE != ElberelLicenseType.Free_Elberel;
                }

                JObject dic = lic.AnswerDic;
                // Accepts the server's loose boolean spellings through ToBool, such as "true",
                // "1", "-1" or "yes".
                validDoCmd = ToBool(dic["success"]);

                // Local override: a free session is refused commands that need a paid license
                // whatever the server says, and the attempt is logged with a "[free]" suffix.
                if (LicensingGlobals.CAPCADLICENSE == ElberelLicenseType.Free_Elberel && payingCmdReq)
                {
                    validDoCmd = false;
                    WriteDatabaseCommandLog(cmdName + " [free]");
                }

                // This one command is always allowed, even after the free-session override above.
                if (cmdName == "capcadprojectconfig")
                    validDoCmd = true;

                // Success ends the loop at once. A first failure sets invalidLastCheck and repeats
                // the whole check. A second failure leaves the loop with validDoCmd false.
                if (validDoCmd || invalidLastCheck)
                    break;

                invalidLastCheck = true;
            }

            if (!validDoCmd && msgIfInvalid)
            {
                string answerStr = "";
                // The reason is optional; a missing key yields "", and any exception while reading
                // it is ignored.
                try { answerStr = lic.AnswerDic["reason"]?.ToString() ?? ""; } catch { }

                // This exact server reason means the user is known but this machine is not linked
                // to the user. The user is offered a session reset, and the attempt is logged.
                if (answerStr == "User valid but doesn't belong to this pc")
                {
                    if (brazil)
                    {
                        if (Ui.YesNo("Sua licença ElbeRel é insuficiente para rodar este comando.\n\nSe você possui uma licença ativa por favor reinicie o sistema.\n\nSe deseja adquirir o ElbeRel, busque informações em nosso site elberel.io"))
                            LicensingGlobals.ResetSession();
                    }
                    else
                    {
                        if (!Ui.YesNo("Your license is not sufficient to run this command (if that's not the case there might be server issues. In that case please try to restart or contact us)"))
                            LicensingGlobals.ResetSession();
                    }
                    WriteDatabaseCommandLog("TRY TO RUN IN FREE ACCOUNT:" + cmdName);
                }
                else if (answerStr != "")
                {
                    // Any other server-supplied reason is shown to the user as-is.
                    Ui.Info(answerStr);
                }
                else
                {
                    // With no reason from the server, a three-way choice is offered: restart
                    // (reset the session), open the license manager, or open the product website.
                    int ret = brazil
                        ? Ui.Msg3("Sua licença ElbeRel é insuficiente para rodar este comando.\n\nSe você possui uma licença ativa por favor reinicie o sistema.\n\nSe deseja adquirir o ElbeRel, busque informações em nosso site elberel.io", "Reiniciar", "Gerenciar licenças", "Ir a www.elberel.io", 2)
                        : Ui.Msg3("A valid elberel license to run this command wasn't found. If you have a valid one indeed, please try to restart. If you are not logged in please login in the license manager. If the problem is something else, please contact us at team@elberel.io", "Restart", "License manager", "Go to www.elberel.io", 2);

                    if (ret == 1) LicensingGlobals.ResetSession();
                    else if (ret == 2) Ui.OpenLicenseManager();
                    else if (ret == 3) Ui.OpenWebsite("www.elberel.io");
                }
            }

            // True only when one of the two server checks allowed the command.
            return validDoCmd;
        }

        // ---------------------------------------------------------------- lifecycle

        public static bool InitializeElberel()
        {
            // Returns at once once initialized, so repeated calls cost no server round-trip until
            // CheckLicenseCmd clears the flag.
            if (LicensingGlobals.Initialize_Elberel_)
                return true;

            // Stamped before the connectivity prompt, so the two-hour recheck window starts now
            // even if initialization is declined below.
            LicensingGlobals.LastLicenseCheckTime = DateTime.Now;

            bool brazil = LicensingGlobals.Culture == CapCulture.Brazil;

            // Repeats the prompt while the network is unavailable. Answering no returns false and
            // leaves the session uninitialized.
            while (!Ui.IsInternetConnected())
            {
                bool ret = Ui.YesNo(brazil
                    ? "Necessária conexão à internet para inicialização do ElbeRel.\n\nSe estiver vendo essa mensagem repetidamente e internet está disponível, favor reiniciar o CAD."
                    : "To initialize ElbeRel internet connection is needed.");
                if (!ret)
                    return false;
            }

            // Server-derived license type, cached for the session. ELBEREL_LICENSE_LAST records
            // whether it was anything other than free.
            LicensingGlobals.CAPCADLICENSE = LicenseValidate();
            LicensingGlobals.ELBEREL_LICENSE_LAST = LicensingGlobals.CAPCADLICENSE != ElberelLicenseType.Free_Elberel;
            LicensingGlobals.Initialize_Elberel_ = true;
            return true;
        }

        /// <summary>
        /// Maps the server status to a session license type: paid becomes Trial, and everything
        /// else, including being offline, becomes Free_Elberel. Callers only check for non-free, so
        /// any paid status unlocks paid commands.
        /// </summary>
        public static ElberelLicenseType LicenseValidate()
        {
            if (!Ui.IsInternetConnected())
                return ElberelLicenseType.Free_Elberel;

            // Passing true allows the MAC-based lookup of a remote user when no user is stored
            // locally.
            LicenseStatusResult statusServer = LicenseStatus(true);
            return statusServer.Paid ? ElberelLicenseType.Trial : ElberelLicenseType.Free_Elberel;
        }

        /// <summary>
        /// Best-effort usage log. Names are normalized like command names, and every exception,
        /// including any from initialization, is swallowed.
        /// </summary>
        public static void WriteDatabaseCommandLog(string cmd)
        {
            try
            {
                // May show the connectivity prompt when the session is not yet initialized.
                InitializeElberel();
                cmd = (cmd ?? "").ToLowerInvariant();
                if (cmd.StartsWith("command_")) cmd = cmd.Substring("command_".Length);

                var logging = new LicenseApi { PresetValue = LicenseApi.Preset.CommandLog };
                logging.Properties["action"] = cmd;
                logging.Run(false);
            }
            catch { }
        }

        // ---------------------------------------------------------------- config recovery

        public static void ResolverProblemaConfigTravado()
        {
            bool ret = Ui.YesNo("Atenção: o arquivo de configurações do ElbeRel local não pode ser gravado pelo fato do mesmo estar travado.\n\nTente novamente na seqüência, em persistindo, tente fechar o CAD e deletar o arquivo manualmente, que será mostrado ao clicar no botão abaixo.\n\nContate-nos se o problema persistir.");
            if (!ret)
                return;

            try
            {
                // The path is quoted so that "/select," still works when the config path contains
                // spaces. A failure to start Explorer is ignored.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("explorer.exe", "/select,\"" + ElbeRel.Core.UserPreferences.ConfigPath + "\""));
            }
            catch { }
        }

        // ---------------------------------------------------------------- status / mac

        /// <summary>Returns a parsed license status.</summary>
        public static LicenseStatusResult LicenseStatus(bool tryToFindRemoteLicense = true, ILicenseFormView view = null)
        {
            LicenseApi lic = new LicenseApi { PresetValue = LicenseApi.Preset.CheckLicense2 };
            string user = UserPreferences.Read("ElbeRel.User", "");
            lic.Properties["user"] = LicenseApi.UrlEncode(user);
            // Each MAC helper is called for its result only; what each helper picks is decided in
            // MachineIdentity.
            lic.Properties["mac"] = LicenseApi.UrlEncode(MachineIdentity.GetMACAddress(lic, user));

            // auto-discovery: look up a user already linked to this machine's MAC address
            if (user == "" && tryToFindRemoteLicense && !LicensingGlobals.GLOBAL_TRY_TO_FIND_REMOTE_LICENSE_RUN)
            {
                // Answer holds the user name linked to this MAC address, or "" when none is
                // linked.
                LicenseApi lic2 = new LicenseApi { Service = "GetUserFromMac" };
                lic2.Properties["mac"] = LicenseApi.UrlEncode(MachineIdentity.GetMacAddressActiveIp());
                lic2.Run(false);

                if (lic2.Answer != "")
                {
                    // The found user's license is checked under the active-IP MAC address. The
                    // status is used only when it is paid; otherwise the method falls back to the
                    // original request.
                    LicenseApi lic3 = new LicenseApi { PresetValue = LicenseApi.Preset.CheckLicense2 };
                    lic3.Properties["user"] = LicenseApi.UrlEncode(lic2.Answer);
                    lic3.Properties["mac"] = LicenseApi.UrlEncode(MachineIdentity.GetMacAddressActiveIp());
                    lic3.Run(false);

                    LicenseStatusResult sr = ParseStatus(lic3);
                    if (sr.Paid)
                    {
                        LicensingGlobals.GLOBAL_TRY_TO_FIND_REMOTE_LICENSE_RUN = true;
                        bool brazil = LicensingGlobals.Culture == CapCulture.Brazil;
                        string ht = brazil ? "Usuário remoto encontrado e ativado para este PC:\n\n" : "Valid remote user found and activated in this machine:\n\n";
                        Ui.Info(ht + lic2.Answer + "\n\n(Obs.: Se estiver vendo essa mensagem recorrentemente, reiniciar o PC. Em persistindo entrar em contato com suporte)");
                        // Saving the user and resetting the session makes later checks run as this
                        // user without the user signing in.
                        UserPreferences.Write("ElbeRel.User", lic2.Answer);
                        LicensingGlobals.ResetSession();
                        return sr;
                    }
                }
            }

            // The original request is only sent here, either after discovery fails or when
            // discovery is skipped.
            lic.Run(false);
            return ParseStatus(lic);
        }

        /// <summary>
        /// Reads the license expiry from the reply, taking "stringDate" from the JSON dictionary
        /// or, when the dictionary is empty, the raw answer text. The first match decides: a date
        /// with a year after 1900 is an expiry date; a positive number is an OLE Automation date;
        /// "0" means free; anything else, including negative numbers and empty text, means the user
        /// was not found.
        /// </summary>
        private static LicenseStatusResult ParseStatus(LicenseApi api)
        {
            string stringDateStr;
            JObject jo = api.AnswerDic;
            if (jo.Count > 0)
                stringDateStr = jo["stringDate"]?.ToString() ?? "";
            else
                stringDateStr = api.Answer;

            stringDateStr = (stringDateStr ?? "").Trim();
            var result = new LicenseStatusResult();

            if (DateTime.TryParse(stringDateStr, out DateTime parsedDate) && parsedDate.Year > 1900)
            {
                result.Expiry = parsedDate;
                return result;
            }

            if (double.TryParse(stringDateStr, out double num))
            {
                // A positive number such as 45000 goes through DateTime.FromOADate, which counts
                // days from 1899-12-30.
                if (num > 0) { result.Expiry = DateTime.FromOADate(num); return result; }
                if (num == 0) { result.Free = true; return result; }
            }

            result.UserNotFound = true;
            return result;
        }

        /// <summary>Validates user + license, updating globals and (optionally) a form view.</summary>
        public static bool LicenseAndUserValidate(string user, bool msg = false, bool newUser = false, bool tryToFindRemoteLicense = true, bool clearUsernameForm = true, ILicenseFormView view = null)
        {
            bool brazil = LicensingGlobals.Culture == CapCulture.Brazil;

            if (!Ui.IsInternetConnected())
            {
                Ui.Error(brazil ? "Internet não conectada." : "Internet not conected.");
                return false;
            }

            // This call may itself replace the stored user through MAC discovery. The user
            // argument is used only for messages and form fields.
            LicenseStatusResult ret = LicenseStatus(tryToFindRemoteLicense, view);

            if (ret.UserNotFound)
            {
                view?.SetExpires("Favor logar ou cadastrar online");
                FormNotLogged(view, clearUsernameForm);

                // The error shown is about writing the local config file. It appears only when a
                // user name was supplied and messages were requested.
                if (user != "" && msg)
                    Ui.Error(brazil
                        ? "Algum erro ocorreu tentando gravar um arquivo de configuração local, erro esse tipicamente causado por softwares de sincronização em nuvem. Tentar novamente uma ou duas vezes deve funcionar. Em persistindo, contate-nos."
                        : "Some error has occurred in trying to write a configuration file in this PC, typically related to cloud syncing software. Trying again a few times should work. In persisting, please contact us");

                return false;
            }

            if (ret.Free)
            {
                if (msg) Ui.Info(brazil
                    ? "Sucesso - usuário logado em versão free. Aproveite as ferramentas gratuitas do ElbeRel (elberel.io/free), ou considere um trial ou um upgrade! (elberel.io/buy)"
                    : "Success - user logged free version. Enjoy ElbeRel free tools, (elberel.io/free), or consider a trial or upgrade! (elberel.io/buy)");

                // For a newly registered free user, TrialActivate is called with messages on, so
                // the user is asked whether to start the trial.
                if (newUser)
                    TrialActivate(UserPreferences.Read("ElbeRel.User", ""), true, null);

                if (view != null)
                {
                    view.SetExpires("");
                    view.SetIsActivated(brazil ? "User logado versao free" : "User looged free version", LicenseFormState.FreeOrange);
                    if (clearUsernameForm) view.SetUser(user, true);
                    // A key can only be sent to a user name that contains "@".
                    view.SetSendKeyEnabled(IsValidEmail(user));
                    view.ClearKey();
                    view.SetValidateEnabled(false);
                    view.SetUnlinkEnabled(true);
                    view.SetBuyEnabled(true);
                    view.SetTrialEnabled(true);
                }
                // Free sessions are reported as not validated even though the user is signed in.
                return false;
            }

            // Cached for later requests, and URL-encoded in advance.
            LicensingGlobals.Global_getMacAddress = LicenseApi.UrlEncode(MachineIdentity.GetMACAddress(null, user));

            if (msg)
                Ui.Info(brazil
                    ? "Sucesso, usuário logado e licença válida encontrada. Bons projetos!"
                    : "Success - valid user and license found. Have a great productive day!");

            // May be negative for an expired date. The casts below truncate toward zero, so 3.7
            // days is shown as 3 days.
            double dd = (ret.Expiry - DateTime.Now).TotalDays;

            // The "True" flag is saved before the warning is shown, so the five-day warning
            // appears once and is not repeated until that preference is cleared.
            if (dd <= 5.0 && UserPreferences.Read("ElbeRel.Warning5days", "") != "True")
            {
                UserPreferences.Write("ElbeRel.Warning5days", "True");
                int days = (int)dd;
                Ui.Warning(brazil
                    ? $"Aviso: Sua licença ElbeRel expira em {days} dia{(days == 1 ? "" : "s")}"
                    : $"Your ElbeRel license will expire in {days} day{(days == 1 ? "" : "s")}");
            }

            if (view != null)
            {
                // More than 2000 days left is shown as a perpetual license instead of a date.
                if ((int)dd > 2000)
                {
                    view.SetExpires(brazil ? "Licença permanente" : "Perpetual license");
                }
                else
                {
                    // The date and day count are also kept globally in the form "yyyy-MM-dd (N
                    // days)".
                    LicensingGlobals.GLOBAL_EXPIRE_INFO = ret.Expiry.ToString("yyyy-MM-dd") + " (" + ((int)dd).ToString() + (brazil ? " dias)" : " days)");
                    view.SetExpires((brazil ? "Expira em " : "Expire in ") + LicensingGlobals.GLOBAL_EXPIRE_INFO);
                }
                view.SetIsActivated(brazil ? "Usuário logado versão full: Rodovias" : "User logged full version", LicenseFormState.PaidBlue);
                if (clearUsernameForm) view.SetUser(user, true);
                view.SetSendKeyEnabled(false);
                view.ClearKey();
                view.SetKeyEnabled(false);
                view.SetValidateEnabled(false);
                view.SetUnlinkEnabled(true);
                view.SetBuyEnabled(false);
                view.SetTrialEnabled(false);
            }

            return true;
        }

        /// <summary>
        /// Puts the form into the red not-logged state. The current user text is kept only when
        /// clearUsername is false, and the key field stays editable while the user text is not
        /// empty. A null view is ignored.
        /// </summary>
        public static void FormNotLogged(ILicenseFormView view, bool clearUsername = true)
        {
            if (view == null) return;
            bool brazil = LicensingGlobals.Culture == CapCulture.Brazil;
            view.SetExpires("");
            view.SetIsActivated(brazil ? "Nenhum usuário logado" : "No user logged in", LicenseFormState.NotLoggedRed);
            if (clearUsername) view.SetUser("", false); else view.SetUser(view.UserText, false);
            view.SetKeyEnabled(view.UserText != "");
            view.SetSendKeyEnabled(false);
            view.ClearKey();
            view.SetValidateEnabled(false);
            view.SetUnlinkEnabled(false);
            view.SetBuyEnabled(false);
            view.SetTrialEnabled(false);
        }

        /// <summary>Tries every outbound MAC until the server accepts the claim code; then revalidates.</summary>
        public static bool ValidateLicense(string user, string key, bool showMsg = true, ILicenseFormView view = null)
        {
            bool brazil = LicensingGlobals.Culture == CapCulture.Brazil;

            // The user is saved first, because LicenseAndUserValidate reads the stored name later.
            // A locked config file stops the process before any server call.
            if (!UserPreferences.Write("ElbeRel.User", user))
            {
                Ui.Error(brazil
                    ? "Atenção: o arquivo de configurações do ElbeRel local não pode ser gravado pelo fato do mesmo estar travado. Tente novamente; em persistindo, feche o CAD e delete o arquivo elberel.config manualmente."
                    : "Warning: ElbeRel local config file could not be recorded due to it probably being locked. Please try again; if it still doesn't work, close CAD and delete elberel.config manually.");
                return false;
            }

            LicenseApi lic = new LicenseApi { PresetValue = LicenseApi.Preset.SendNewMac2 };
            lic.LoadUserData(user, true);
            lic.Properties["user"] = LicenseApi.UrlEncode(user);
            lic.Properties["code"] = LicenseApi.UrlEncode(key);

            bool success = false;
            // Sends the same user and code once per MAC address until one is accepted. When none
            // is accepted, the answer from the last attempt is used for the error below.
            foreach (string mac in MachineIdentity.GetMacAddressCol())
            {
                lic.Properties["mac"] = LicenseApi.UrlEncode(mac);
                lic.Run(false);
                success = ToBool(lic.AnswerDic["success"]);
                if (success) break;
            }

            if (success)
            {
                // The session reset forces a full re-initialization. The second check then
                // refreshes the form and messages for the newly linked machine.
                LicensingGlobals.ResetSession();
                return LicenseAndUserValidate(user, showMsg, LicensingGlobals.NewUser, true, true, view);
            }

            // A user name with "@" is treated as a personal account, and the failure is reported
            // as an invalid or expired key. Other names are treated as groups and get the server's
            // report text instead.
            if (IsValidEmail(user))
            {
                Ui.Error(brazil
                    ? "Codigo inválido. Eles expiram em 10 minutos. Por favor gere outro."
                    : "Invalid key - they expire in 10 minutes. Please generate another one.");
            }
            else
            {
                string report = lic.AnswerDic["report"]?.ToString() ?? "";
                if (report == "")
                {
                    Ui.Error(brazil
                        ? "Um erro interno ocorreu. Se isso persistir por favor contate team@elberel.io."
                        : "An internal error has occurred. In persisting please contact us at team@elberel.io.");
                }
                else if (showMsg)
                {
                    // Only two exact report strings have Portuguese translations; any other report
                    // is shown unchanged.
                    if (brazil && report == "group user record(s) found BUT not free slots - please free up one to complete the operation.")
                        report = "Usuário válido porém não há licenças disponíveis - para uso neste PC uma deverá ser liberada nas máquinas em uso, ou uma nova licença adquirida. Para orientação adicional por favor contate team@elberel.io";
                    if (brazil && report == "user not found")
                        report = "Usuário não encontrado. Tenha a certeza de haver digitado corretamente.";
                    Ui.Error(report);
                }
            }
            return false;
        }

        /// <summary>
        /// Asks for confirmation unless msg is false. It then asks the server to start a trial for
        /// the given user on this machine's active-IP MAC address. On success the license is
        /// revalidated into the view. The session is reset in both outcomes, so the next command
        /// re-reads the license type.
        /// </summary>
        public static bool TrialActivate(string elberelUser, bool msg = true, ILicenseFormView view = null)
        {
            bool brazil = LicensingGlobals.Culture == CapCulture.Brazil;
            bool spanish = LicensingGlobals.Culture == CapCulture.Spanish;

            if (msg)
            {
                string pergunta = brazil
                    ? "Deseja iniciar período trial?\n\nUma vez iniciado, o trial terá início imediato, e será válido por usuário E máquina inclusive. Deseja continuar?"
                    : spanish
                        ? "¿Desea iniciar el período de prueba de 1 mes?\n\nUna vez activado, comenzará de inmediato y será válido para el usuario Y la máquina. ¿Continuar?"
                        : "Wish to start the 1 month trial period?\n\nOnce activated, it will start straight away, and is valid for user AND machine. Continue?";
                if (!Ui.YesNo(pergunta))
                    return false;
            }

            // The query string is built by hand here rather than through Properties, so both
            // values are encoded explicitly.
            LicenseApi lic = new LicenseApi
            {
                Service = "trial",
                Query = "user=" + LicenseApi.UrlEncode(elberelUser) + "&mac=" + LicenseApi.UrlEncode(MachineIdentity.GetMacAddressActiveIp())
            };
            lic.Run(false);

            // Any answer other than success is reported to the user as an already-used trial.
            if (ToBool(lic.AnswerDic["success"]))
            {
                if (msg) Ui.Info(brazil
                    ? "Trial ativado com sucesso. Para aproveitar seu periodo trial ao máximo, dê uma olhada em nossos vídeos-treinamento em elberel.io/learn"
                    : "Trial sucessfully activated. To make the most of your trial period have a look at out training-videos in elberel.io/learn");
                LicenseAndUserValidate(UserPreferences.Read("ElbeRel.User", ""), false, false, true, true, view);
                LicensingGlobals.ResetSession();
                return true;
            }

            if (msg) Ui.Warning(brazil ? "Trial já havia sido utilizado." : "Trial was already used.");
            LicensingGlobals.ResetSession();
            return false;
        }

        // ---------------------------------------------------------------- helpers

        public static bool KeyUserMatch(string code, string providedUserIfNotLogged)
        {
            LicenseApi lic = new LicenseApi { Service = "KeyUserMatch" };
            string user = UserPreferences.Read("ElbeRel.User", "");
            if (user == "") user = providedUserIfNotLogged;
            if (user == "") user = "xyz";
            lic.Properties["user"] = LicenseApi.UrlEncode(user);
            lic.Properties["code"] = LicenseApi.UrlEncode(code);
            lic.Run(false);
            return ToBool(lic.Answer);
        }

        /// <summary>
        /// Links the given MAC address to a user with a claim code, sending "temp" for the Windows
        /// login and machine name. The raw answer is returned through errorRef whether or not the
        /// call succeeds.
        /// </summary>
        public static bool RemoteAddMac(string mac, string user, string code, out string errorRef)
        {
            LicenseApi lic = new LicenseApi { PresetValue = LicenseApi.Preset.SendNewMac2 };
            lic.Properties["user"] = LicenseApi.UrlEncode(user);
            lic.Properties["mac"] = LicenseApi.UrlEncode(mac);
            lic.Properties["winlogin"] = "temp";
            lic.Properties["machineName"] = "temp";
            lic.Properties["code"] = LicenseApi.UrlEncode(code);
            lic.Run(false);

            errorRef = lic.Answer;
            return ToBool(lic.AnswerDic["success"]);
        }

        /// <summary>
        /// Cached for the process once the server returns a non-empty value. An empty result is not
        /// cached, so the next call asks again.
        /// </summary>
        public static string GetCapId()
        {
            if (LicensingGlobals.Global_capId != "")
                return LicensingGlobals.Global_capId;

            LicenseApi lic = new LicenseApi { PresetValue = LicenseApi.Preset.CheckLicense };
            lic.Run(false);
            string result = lic.AnswerDic["CapId"]?.ToString() ?? "";
            LicensingGlobals.Global_capId = result;
            return result;
        }

        /// <summary>
        /// Builds a claim code from the first 10 characters of a new GUID (8 hex digits, a dash, 1
        /// hex digit) plus the active MAC address. Colons and dashes are stripped and the text
        /// lower-cased, then the machine name and Windows login are appended after "|" separators.
        /// The result is Base64-encoded UTF-8.
        /// </summary>
        public static string BuildClaimCode()
        {
            string guid = Guid.NewGuid().ToString().Substring(0, 10);
            string mac = MachineIdentity.GetMacAddressActiveIp();

            string result = (guid + mac).Replace(":", "").Replace("-", "").ToLowerInvariant()
                            + "|" + MachineIdentity.MachineName()
                            + "|" + MachineIdentity.GetWinLogin();

            return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(result));
        }

        /// <summary>
        /// Only checks for a non-empty string containing "@". This is how personal accounts are
        /// told apart from group names.
        /// </summary>
        public static bool IsValidEmail(string s)
        {
            return !string.IsNullOrEmpty(s) && s.Contains("@");
        }

        /// <summary>
        /// The complement of IsValidEmail for non-empty input: a group name is any non-empty text
        /// without "@".
        /// </summary>
        public static bool IsValidGroup(string s)
        {
            return !string.IsNullOrEmpty(s) && !s.Contains("@");
        }

        /// <summary>
        /// Loose server boolean: after trimming and lower-casing, "true", "1", "-1" and "yes" are
        /// true. Null and every other value are false, so " TRUE " gives true and "0" gives false.
        /// </summary>
        internal static bool ToBool(object v)
        {
            if (v == null) return false;
            string s = v.ToString().Trim().ToLowerInvariant();
            return s == "true" || s == "1" || s == "-1" || s == "yes";
        }
    }

    /// <summary>
    /// Dialog-based implementation of <see cref="ILicenseUi"/> used by default.
    /// </summary>
    public class DialogLicenseUi : ILicenseUi, ElbeRel.Cad.ICadUi
    {
        public void Info(string message) => ElbeRelDialog.ShowOk(message, "", ElbeRelDialog.DialogType.Info);
        public void Warning(string message) => ElbeRelDialog.ShowOk(message, "", ElbeRelDialog.DialogType.Warning);
        public void Error(string message) => ElbeRelDialog.ShowOk(message, "", ElbeRelDialog.DialogType.Error);
        public bool YesNo(string message) => ElbeRelDialog.ShowYesNo(message, "", ElbeRelDialog.DialogType.Info);
        /// <summary>
        /// NetworkInterface.GetIsNetworkAvailable only reports whether some network interface is
        /// up. It does not test whether the internet or the license server can be reached.
        /// </summary>
        public bool IsInternetConnected() => NetworkInterface.GetIsNetworkAvailable();
        public void OpenLicenseManager()
        {
            // The license manager opens modally, so callers continue only after it is closed.
            using (var f = new ElberelLicenseForm()) { f.ShowDialog(); }
        }
        /// <summary>
        /// Passes the three labels and crossButtonIs straight to the three-button dialog. Callers
        /// treat the returned 1, 2 or 3 as the chosen button.
        /// </summary>
        public int Msg3(string message, string button1, string button2, string button3, int crossButtonIs) => ElbeRelDialog.ShowThree(message, button1, button2, button3, crossButtonIs, "", ElbeRelDialog.DialogType.Info);
        public void OpenWebsite(string url)
        {
            try
            {
                if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase)) url = "https://" + url;
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch { }
        }
    }
}
