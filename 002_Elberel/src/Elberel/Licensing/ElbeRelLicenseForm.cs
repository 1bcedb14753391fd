/*
 * Implements the account and license window, which also serves as the ILicenseFormView that
 * LicenseService writes into through the public setters. The form's own handlers read the user and
 * key boxes and call LicenseService and LicenseApi. On load, the stored user from UserPreferences
 * is copied into the user box and, if it is non-empty, validated against the server. Typing in the
 * user box decides, through IsValidEmail and IsValidGroup, which of the code request and key entry
 * controls can be used. State is shared through LicensingGlobals (culture, new-user flag, last
 * check time) and the ElbeRel.User and ElbeRel.Key preference entries, which unlinking clears.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ElbeRel.Ui;
using ElbeRel.Core;
using ElbeRel.Core.Styles;
using Newtonsoft.Json.Linq;

namespace ElbeRel.Licensing
{
    /// <summary>
    /// Controls are created and all handlers are attached in InitializeComponent, so a renamed
    /// handler must be renamed there too.
    /// </summary>
    public class ElberelLicenseForm : ElbeRelForm, ILicenseFormView
    {
        /// <summary>
        /// Hook the host can assign to return the name of the user logged into the CAD application;
        /// while it is null, clicking Label29 does nothing.
        /// </summary>
        public static Func<string> GetCadOnlineUserName;
        private TabControl tabControl1;
        private TabPage tabPageLicenses;
        private TabPage tabPageTools;
        private Label Label_IsActivated;
        private Label Label28;
        private Label Label_expires;
        private Label Label29;
        private Label Label26;
        private Label Label21;
        private TextBox TextBox_user;
        private Button CommandButton_SendKey;
        private Label Label10;
        private Label Label30;
        private TextBox TextBox_key;
        private Button CommandButton_validate;
        private Button CommandButton_Trial;
        private Label Label27;
        private Button CommandButton_buy;
        private Button CommandButton_unlink;
        private Button CommandButton4;
        private Label Label31;
        private Button CommandButton_admin;
        private Label Label_antigocapadmin;
        private Button CommandButton1;
        private Button CommandButton3;
        private Button CommandButton2;
        private Button CommandButton5;
        private Button CommandButton6;
        private Label Label_EULA;
        /// <summary>
        /// Disposed in Dispose only when non-null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public ElberelLicenseForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Steps run in a fixed order: the check time and NewUser flag are reset, captions are
        /// localized, and then FormNotLogged puts the view into its logged-out state before any
        /// validation. As a result, a skipped or failed validation leaves the form showing
        /// not-logged.
        /// </summary>
        private void ElberelLicenseForm_Load(object sender, EventArgs e)
        {
            LicensingGlobals.LastLicenseCheckTime = DateTime.Now;
            LicensingGlobals.NewUser = false;
            ApplyCulture();
            LicenseService.FormNotLogged(this, clearUsername: true);
            // Setting Text raises TextBox_user_TextChanged, which enables the code and key
            // controls according to the stored user's format, unless the box has already been made
            // read-only.
            TextBox_user.Text = UserPreferences.Read("ElbeRel.User", "");
            // An empty stored user means first use, so no server call is made.
            if (TextBox_user.Text == "") return;
            // Validates silently; a licence linked to this machine may still be looked up.
            LicenseService.LicenseAndUserValidate(UserPreferences.Read("ElbeRel.User", ""), msg: false, newUser: false, tryToFindRemoteLicense: true, clearUsernameForm: true, view: this);
        }

        /// <summary>
        /// Overwrites the English designer captions only for the Brazil and Spanish cultures; any
        /// other culture keeps the designer text. The two branches set different groups of
        /// controls, so a caption missing from a branch stays English. Label_antigocapadmin is
        /// hidden by default and only the Brazil branch shows it.
        /// </summary>
        private void ApplyCulture()
        {
            switch (LicensingGlobals.Culture)
            {
                case CapCulture.Brazil:
                    Label21.Text = "Usuário (email ou grupo):";
                    CommandButton_SendKey.Text = "Enviar código de verificação via email";
                    CommandButton_validate.Text = "Verificar código";
                    CommandButton_Trial.Text = "Solicitar Trial...";
                    CommandButton_buy.Text = "Adquirir licença...";
                    CommandButton_unlink.Text = "Desconectar licença...";
                    CommandButton3.Text = "Descarregar ElbeRel...";
                    CommandButton_admin.Text = "Gerenciar licenças...";
                    CommandButton2.Text = "Resetar sistema...";
                    CommandButton5.Text = "Desinstalar ElbeRel...";
                    CommandButton6.Text = "Solicitar licença educacional...";
                    Label_EULA.Text = "Ler contrato de uso usuário final (EULA)";
                    Label27.Text = "Início imediato";
                    CommandButton1.Text = "Sair";
                    Label_antigocapadmin.Visible = true;
                    break;
                case CapCulture.Spanish:
                    Label_IsActivated.Text = "Estado de licencia";
                    Label10.Text = "Clave de licencia:";
                    CommandButton_unlink.Text = "Desconectar licencia...";
                    CommandButton_validate.Text = "Verificar código";
                    Label21.Text = "Usuario (Email o grupo):";
                    CommandButton_buy.Text = "Adquirir licencia...";
                    CommandButton_Trial.Text = "Solicitar Trial...";
                    CommandButton_SendKey.Text = "Enviar código de verificación por Email";
                    CommandButton1.Text = "Salir";
                    Label26.Text = "Case insensitive";
                    Label27.Text = "Inicio inmediato";
                    CommandButton2.Text = "Restaurar sistema...";
                    CommandButton3.Text = "Unload ElbeRel...";
                    CommandButton_admin.Text = "CapAdmin...";
                    Label28.Text = "Tutorial";
                    CommandButton4.Text = "Cogido de activación remoto";
                    Label29.Text = "Utilice AutoCad login";
                    Label_EULA.Text = "Leer acuerdo de uso (EULA)";
                    CommandButton5.Text = "Desinstalar\r\nElbeRel...";
                    CommandButton6.Text = "Solicitar licencia educativa...";
                    break;
            }
        }

        /// <summary>
        /// Raw, untrimmed text, read by LicenseService through the view interface.
        /// </summary>
        public string UserText { get { return TextBox_user.Text; } }

        public void SetExpires(string text) => Label_expires.Text = text;

        /// <summary>
        /// Colors the status by state: red for not logged, orange-red for free, and the violet-blue
        /// ARGB (90,60,200) for paid. Any other state keeps the previous color.
        /// </summary>
        public void SetIsActivated(string text, LicenseFormState state)
        {
            Label_IsActivated.Text = text;
            switch (state)
            {
                case LicenseFormState.NotLoggedRed:
                    Label_IsActivated.ForeColor = Color.Red;
                    break;
                case LicenseFormState.FreeOrange:
                    Label_IsActivated.ForeColor = Color.OrangeRed;
                    break;
                case LicenseFormState.PaidBlue:
                    Label_IsActivated.ForeColor = Color.FromArgb(90, 60, 200);
                    break;
            }
        }

        /// <summary>
        /// A locked box is read-only and greyed. Because it is read-only, TextBox_user_TextChanged
        /// returns early, so the send and key controls stay as the caller left them.
        /// </summary>
        public void SetUser(string text, bool locked)
        {
            TextBox_user.Text = text;
            TextBox_user.ReadOnly = locked;
            TextBox_user.BackColor = locked ? SystemColors.Control : Color.White;
        }

        public void SetSendKeyEnabled(bool enabled) => CommandButton_SendKey.Enabled = enabled;

        /// <summary>
        /// The background follows the flag so that a disabled key box reads as grey.
        /// </summary>
        public void SetKeyEnabled(bool enabled)
        {
            TextBox_key.Enabled = enabled;
            TextBox_key.BackColor = enabled ? Color.White : SystemColors.Control;
        }

        public void ClearKey() => TextBox_key.Text = "";

        public void SetValidateEnabled(bool enabled) => CommandButton_validate.Enabled = enabled;

        public void SetUnlinkEnabled(bool enabled) => CommandButton_unlink.Enabled = enabled;

        public void SetBuyEnabled(bool enabled) => CommandButton_buy.Enabled = enabled;

        public void SetTrialEnabled(bool enabled) => CommandButton_Trial.Enabled = enabled;

        private void TextBox_user_TextChanged(object sender, EventArgs e)
        {
            if (TextBox_user.ReadOnly)
                return;
            // Only Brazil gets Portuguese button text here; every other culture gets English.
            bool flag = LicensingGlobals.Culture == CapCulture.Brazil;
            // Overridden in every branch below; only the email branch leaves it enabled.
            CommandButton_SendKey.Enabled = true;
            string text = TextBox_user.Text.Trim();
            if (LicenseService.IsValidEmail(text))
            {
                SetKeyEnabled(enabled: true);
                CommandButton_SendKey.Enabled = true;
                CommandButton_SendKey.Text = flag ? "Enviar código de verificação via email" : "Send key code via email";
            }
            else if (LicenseService.IsValidGroup(text))
            {
                SetKeyEnabled(enabled: true);
                CommandButton_SendKey.Enabled = false;
                CommandButton_SendKey.Text = flag ? "Grupo corporativo" : "Enterprise group";
            }
            else
            {
                SetKeyEnabled(enabled: false);
                CommandButton_SendKey.Enabled = false;
            }
        }

        /// <summary>
        /// Any non-empty key, even whitespace only, enables Validate; the click handler trims it
        /// before use.
        /// </summary>
        private void TextBox_key_TextChanged(object sender, EventArgs e) => CommandButton_validate.Enabled = TextBox_key.Text != "";

        /// <summary>
        /// Holding the mouse on the eye label reveals the key, and releasing it masks the key
        /// again.
        /// </summary>
        private void Label30_MouseDown(object sender, MouseEventArgs e) => TextBox_key.UseSystemPasswordChar = false;

        private void Label30_MouseUp(object sender, MouseEventArgs e) => TextBox_key.UseSystemPasswordChar = true;

        /// <summary>
        /// Pauses one second on the UI thread, then calls the server's GetCode with the URL-encoded
        /// profile extra info and the trimmed user.
        /// </summary>
        private void CommandButton_SendKey_Click(object sender, EventArgs e)
        {
            bool flag = LicensingGlobals.Culture == CapCulture.Brazil;
            System.Threading.Thread.Sleep(1000);
            string str1 = LicenseApi.RestApiQueryBlueways("GetCode", "extrainfo=" + LicenseApi.UrlEncode(LicensingGlobals.ProfileExtraInfo()) + "&user=" + TextBox_user.Text.Trim());
            JObject json;
            // Any reply that fails to parse as JSON, such as an empty or non-JSON body, is
            // reported as the server being unreachable.
            try { json = JObject.Parse(str1); }
            catch
            {
                ElbeRelDialog.ShowOk(flag
                    ? "Não foi possível contatar o servidor ElbeRel. Verifique sua conexão à internet e tente novamente; persistindo, contate-nos em team@vendor.example."
                    : "Could not reach the ElbeRel server. Please check your internet connection and try again; if it persists contact us at team@vendor.example.",
                    "", ElbeRelDialog.DialogType.Warning);
                return;
            }
            // On success, a new user sets LicensingGlobals.NewUser. An existing user also gets the
            // key box enabled and highlighted light blue, ready for pasting.
            if (LicenseService.ToBool(json["success"]))
            {
                if (LicenseService.ToBool(json["newUser"]))
                {
                    LicensingGlobals.NewUser = true;
                    ElbeRelDialog.ShowOk(flag ? "Novo usuário criado!\n\nUma key para vinculação com essa máquina acaba de ser enviada para o email fornecido (cheque todas suas caixas de entrada para o email). Copie e cole no campo abaixo para validá-la" : "New user has been created!\n\nA key has just been sent to your email (check all your email folders). Please copy and paste it in the field below and validate it.", "", ElbeRelDialog.DialogType.Info);
                }
                else
                {
                    ElbeRelDialog.ShowOk(flag ? "Usuário válido.\n\nUma nova key para vinculação com essa máquina foi enviada para seu email.\n\nCopie e cole no campo abaixo para validá-la." : "Existing user found. A key has just been sent to your email (sometimes it goes to the spam folder). Please copy and paste it in the field below and validate it.", "", ElbeRelDialog.DialogType.Info);
                    TextBox_key.Enabled = true;
                    TextBox_key.BackColor = Color.LightBlue;
                }
            }
            else
                ElbeRelDialog.ShowOk(flag ? "Algum erro na validação ocorreu - email formato inválido ou grupo não existente?" : "Some validation error has occurred - malformated email ou non-existent group?", "", ElbeRelDialog.DialogType.Warning);
        }

        /// <summary>
        /// Closes the dialog only when ValidateLicense reports success. On failure the form stays
        /// open, and the form is passed in so the service can update the status display.
        /// </summary>
        private void CommandButton_validate_Click(object sender, EventArgs e)
        {
            if (LicenseService.ValidateLicense(TextBox_user.Text.Trim(), TextBox_key.Text.Trim(), showMsg: true, view: this))
                Close();
        }

        private void CommandButton_Trial_Click(object sender, EventArgs e)
        {
            System.Threading.Thread.Sleep(1000);
            // A trial is offered only to email users; group names get a warning and no server
            // call.
            if (!LicenseService.IsValidEmail(TextBox_user.Text.Trim()))
                ElbeRelDialog.ShowOk("Trial only possible for an email address user, not a corporative one", "", ElbeRelDialog.DialogType.Warning);
            else
                LicenseService.TrialActivate(UserPreferences.Read("ElbeRel.User", ""), msg: true, view: this);
        }

        private void CommandButton_buy_Click(object sender, EventArgs e) => OpenWebsite("https://vendor.example/buy");

        /// <summary>
        /// Only after confirmation, the stored user and machine id are read first, then the stored
        /// user and key are cleared, so the FreeUpSlot request still has both values. That request
        /// is skipped when either value is empty. Validation then runs with an empty user, and the
        /// view is reset to not-logged without writing preferences.
        /// </summary>
        private void CommandButton_unlink_Click(object sender, EventArgs e)
        {
            string str = LicensingGlobals.Culture == CapCulture.Brazil
                ? "Sua licença ElbeRel será desconectada deste PC, sendo liberada para outros usuários.\n\nO mesmo pode ser feito remotamente na área \"Gerenciar Licenças\".\n\nPara conectar sua licença novamente, você deverá ter ou gerar um código de ativação via email.\n\nDeseja prosseguir?"
                : "Your ElbeRel license will be disconnected from this PC, making it available for other users.\n\nThe same can be done remotely in the CapAdmin area.\n\nTo reconnect your license, you must have or generate an activation code via email.\n\nDo you want to proceed?";
            if (ElbeRelDialog.ShowYesNo(str, "", ElbeRelDialog.DialogType.Warning))
            {
                string text = UserPreferences.Read("ElbeRel.User", "");
                string capId = LicenseService.GetCapId();
                UserPreferences.Write("ElbeRel.User", "");
                UserPreferences.Write("ElbeRel.Key", "");
                if (capId != "" && text != "")
                {
                    LicenseApi.RestApiQueryBlueways("FreeUpSlot", "key=&CapId=" + capId + "&user=" + text);
                }
                LicenseService.LicenseAndUserValidate("", msg: false, newUser: false, tryToFindRemoteLicense: false, clearUsernameForm: false, view: this);
                LicenseService.FormNotLogged(this, clearUsername: false);
                // After the view reset, sending is re-enabled if the box still holds an email.
                if (LicenseService.IsValidEmail(TextBox_user.Text))
                    CommandButton_SendKey.Enabled = true;
            }
            LicensingGlobals.GLOBAL_MAC_ADDRESS = "";
            LicensingGlobals.ResetSession();
        }

        /// <summary>
        /// Claim codes are only for group users. The stored user is preferred, with the text box as
        /// a fallback, and an email user gets a warning instead. An empty user is not an email, so
        /// it also receives a claim code. Clipboard failures are ignored, and only the English
        /// message includes the code itself.
        /// </summary>
        private void CommandButton4_Click(object sender, EventArgs e)
        {
            bool flag = LicensingGlobals.Culture == CapCulture.Brazil;
            string str = UserPreferences.Read("ElbeRel.User", "");
            if (str == "") str = TextBox_user.Text;
            if (LicenseService.IsValidEmail(str))
            {
                ElbeRelDialog.ShowOk(flag ? "Gerenciador de licenças não aplicável para usuário individual email, apenas para grupos corporativos" : "License manager not applicable to individual email user, only enterprise groups", "", ElbeRelDialog.DialogType.Warning);
            }
            else
            {
                string s = LicenseService.BuildClaimCode();
                try { Clipboard.SetText(s); } catch { }
                ElbeRelDialog.ShowOk(flag ? "Chave copiada para a área de transferência - envie-a ao seu administrador." : "Key " + s + " copied to clipboard - send it to your Administrator.", "", ElbeRelDialog.DialogType.Info);
            }
        }

        /// <summary>
        /// The help text is shown in Portuguese for every culture.
        /// </summary>
        private void Label31_Click(object sender, EventArgs e)
        {
            ElbeRelDialog.ShowOk("No caso de licenças gerenciadas por um Administrador.\n\nEnvie o código gerado para o Admin para habilitação de uma licença neste PC.\n\nO código pode ser reaproveitado, ou seja, o Admin pode manter uma lista de códigos relativos a seus PCs.", "", ElbeRelDialog.DialogType.Info);
        }

        /// <summary>
        /// Resolves the user the same way as CommandButton4, but an empty user is rejected and the
        /// user box is highlighted. For a group, the entered key is passed to
        /// ElberelLicenseAdminForm. Because a cancelled prompt returns null and is passed as an
        /// empty string, the admin form opens even after Cancel.
        /// </summary>
        private void CommandButton_admin_Click(object sender, EventArgs e)
        {
            bool flag = LicensingGlobals.Culture == CapCulture.Brazil;
            string str = UserPreferences.Read("ElbeRel.User", "");
            if (str == "") str = TextBox_user.Text;
            if (LicenseService.IsValidEmail(str))
            {
                ElbeRelDialog.ShowOk(flag ? "Gerenciador de licenças não aplicável para usuário individual email, apenas para grupos corporativos" : "License manager not applicable to individual email user, only enterprise groups", "", ElbeRelDialog.DialogType.Info);
            }
            else if (str == "")
            {
                ElbeRelDialog.ShowOk(flag ? "Entre com usuário" : "Enter username", "", ElbeRelDialog.DialogType.Warning);
                TextBox_user.BackColor = Color.LightBlue;
            }
            else
            {
                string pass = PromptForText(flag ? "Permite visualizar licenças e PCs vinculados a esta conta. Para prosseguir, entre com sua license key:" : "Allow you to manage your CapLicenses linked to this account. To Proceed, please enter your license key:", flag);
                using (var f = new ElberelLicenseAdminForm(pass ?? "", str))
                    f.ShowDialog(this);
            }
        }

        private void CommandButton1_Click(object sender, EventArgs e) => Close();

        /// <summary>
        /// Only calls ResetSession; this handler leaves the stored user and key untouched.
        /// </summary>
        private void CommandButton2_Click(object sender, EventArgs e)
        {
            LicensingGlobals.ResetSession();
            ElbeRelDialog.ShowOk(LicensingGlobals.Culture == CapCulture.Brazil ? "Sessão ElbeRel resetada. Para um reset completo reinicie o CAD." : "ElbeRel session reset. For a full reset restart CAD.", "", ElbeRelDialog.DialogType.Info);
        }

        /// <summary>
        /// Raises UnloadRequested for the host to handle and then closes the form. With no
        /// subscriber, nothing is unloaded but the form still closes.
        /// </summary>
        private void CommandButton3_Click(object sender, EventArgs e)
        {
            if (!ElbeRelDialog.ShowYesNo(LicensingGlobals.Culture == CapCulture.Brazil ? "ElbeRel será descarregado.\nEssa ação é facilmente reversível e não acarreta risco. Licença não será desvinculado deste PC. Deseja prosseguir?" : "ElbeRel will be unloaded.\nThis action is easily reversible and carries no risk. The license will not be unlinked from this PC. Proceed?", "", ElbeRelDialog.DialogType.Info))
                return;
            UnloadRequested?.Invoke(this, EventArgs.Empty);
            Close();
        }

        private void CommandButton5_Click(object sender, EventArgs e)
        {
            bool flag = LicensingGlobals.Culture == CapCulture.Brazil;
            if (!ElbeRelDialog.ShowYesNo(flag ? "Prosseguir com desinstalação do ElbeRel?" : "Proceed with ElbeRel uninstall?", "", ElbeRelDialog.DialogType.Info))
                return;
            string failMessage = flag ? "Não foi possível desinstalar, favor remover manualmente." : "Could not uninstall - please remove manually.";
            try
            {
                string asmDir = System.IO.Path.GetDirectoryName(
                    System.Reflection.Assembly.GetExecutingAssembly().Location) ?? "";
                int bundleIdx = asmDir.IndexOf(".bundle", StringComparison.OrdinalIgnoreCase);
                if (bundleIdx >= 0)
                {
                    string bundleRoot = asmDir.Substring(0, bundleIdx + ".bundle".Length);
                    string uninstaller = System.IO.Path.Combine(bundleRoot, "Contents", "unins000.exe");
                    if (System.IO.File.Exists(uninstaller))
                    {
                        System.Diagnostics.Process.Start(uninstaller);
                        return;
                    }
                }
                ElbeRelDialog.ShowOk(failMessage, "", ElbeRelDialog.DialogType.Info);
            }
            catch
            {
                ElbeRelDialog.ShowOk(failMessage, "", ElbeRelDialog.DialogType.Info);
            }
        }

        /// <summary>
        /// Only shows instructions; nothing is sent to the server.
        /// </summary>
        private void CommandButton6_Click(object sender, EventArgs e) => ElbeRelDialog.ShowOk(LicensingGlobals.Culture == CapCulture.Brazil ? "Envie um email para team@vendor.example com seu comprovante de matrícula, instituição, período do curso e outros dados que julgar relevantes, que será avaliado e respondido. Válido para fins não comerciais. Obrigado!" : "Please email team@vendor.example with your enrolment proof, institution, course period and any other relevant data. Valid for non-commercial purposes. Thanks!", "", ElbeRelDialog.DialogType.Info);

        private void Label_EULA_Click(object sender, EventArgs e) => OpenWebsite("https://vendor.example/pt-BR/downloads/terms");

        private void Label28_Click(object sender, EventArgs e) => OpenWebsite("https://www.youtube.com/watch?v=9UTseyP9thY");

        /// <summary>
        /// Fills the user box only when the hook is assigned and returns a non-empty name. Setting
        /// the text then runs TextBox_user_TextChanged like typing would.
        /// </summary>
        private void Label29_Click(object sender, EventArgs e)
        {
            string name = GetCadOnlineUserName?.Invoke();
            if (!string.IsNullOrEmpty(name)) TextBox_user.Text = name;
        }

        /// <summary>
        /// Raised by the unload button; subscribers perform the actual unload.
        /// </summary>
        public event EventHandler UnloadRequested;

        /// <summary>Opens a URL in the default browser.</summary>
        internal static void OpenWebsite(string url)
        {
            // On .NET, opening a URL in the default browser needs shell execute because it is off
            // by default. Any launch failure is swallowed.
            try { System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true }); } catch { /* best-effort */ }
        }

        /// <summary>Minimal modal text-entry prompt.</summary>
        internal static string PromptForText(string prompt, bool password)
        {
            // Builds a throwaway fixed-size dialog, and the using declarations dispose the form
            // and its controls on return. AcceptButton and CancelButton map Enter to OK and Esc to
            // Cancel.
            using var f = new Form();
            using var label = new Label();
            using var box = new TextBox();
            using var ok = new Button();
            using var cancel = new Button();
            f.Text = "ElbeRel";
            f.ClientSize = new Size(420, 140);
            f.FormBorderStyle = FormBorderStyle.FixedDialog;
            f.StartPosition = FormStartPosition.CenterParent;
            f.MaximizeBox = false;
            f.MinimizeBox = false;
            label.SetBounds(12, 10, 396, 50);
            label.Text = prompt;
            box.SetBounds(12, 66, 396, 23);
            box.UseSystemPasswordChar = password;
            ok.SetBounds(232, 100, 85, 28);
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            cancel.SetBounds(323, 100, 85, 28);
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            f.Controls.AddRange(new Control[] { label, box, ok, cancel });
            f.AcceptButton = ok;
            f.CancelButton = cancel;
            // Returns the trimmed text on OK. Cancel, Esc or closing the window returns null,
            // which callers must handle.
            return f.ShowDialog() == DialogResult.OK ? box.Text.Trim() : null;
        }

        /// <summary>
        /// Disposes the container when one exists, then lets the base form dispose its child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while controls are added and resumed afterwards to avoid repeated
        /// layout passes. Send, key, validate, trial, buy and unlink start disabled until
        /// LicenseService or the user text enables them. The Tools tab holds unload, reset,
        /// uninstall, the educational request and the EULA link.
        /// </summary>
        private void InitializeComponent()
        {
            tabControl1 = new TabControl();
            tabPageLicenses = new TabPage();
            tabPageTools = new TabPage();
            Label_IsActivated = new Label();
            Label28 = new Label();
            Label_expires = new Label();
            Label29 = new Label();
            Label26 = new Label();
            Label21 = new Label();
            TextBox_user = new TextBox();
            CommandButton_SendKey = new Button();
            Label10 = new Label();
            Label30 = new Label();
            TextBox_key = new TextBox();
            CommandButton_validate = new Button();
            CommandButton_Trial = new Button();
            Label27 = new Label();
            CommandButton_buy = new Button();
            CommandButton_unlink = new Button();
            CommandButton4 = new Button();
            Label31 = new Label();
            CommandButton_admin = new Button();
            Label_antigocapadmin = new Label();
            CommandButton1 = new Button();
            CommandButton3 = new Button();
            CommandButton2 = new Button();
            CommandButton5 = new Button();
            CommandButton6 = new Button();
            Label_EULA = new Label();
            tabControl1.SuspendLayout();
            tabPageLicenses.SuspendLayout();
            tabPageTools.SuspendLayout();
            SuspendLayout();

            tabControl1.Controls.Add(tabPageLicenses);
            tabControl1.Controls.Add(tabPageTools);
            tabControl1.Location = new Point(8, 8);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size(458, 640);
            tabControl1.TabIndex = 0;

            tabPageLicenses.Controls.Add(Label_IsActivated);
            tabPageLicenses.Controls.Add(Label28);
            tabPageLicenses.Controls.Add(Label_expires);
            tabPageLicenses.Controls.Add(Label29);
            tabPageLicenses.Controls.Add(Label26);
            tabPageLicenses.Controls.Add(Label21);
            tabPageLicenses.Controls.Add(TextBox_user);
            tabPageLicenses.Controls.Add(CommandButton_SendKey);
            tabPageLicenses.Controls.Add(Label10);
            tabPageLicenses.Controls.Add(Label30);
            tabPageLicenses.Controls.Add(TextBox_key);
            tabPageLicenses.Controls.Add(CommandButton_validate);
            tabPageLicenses.Controls.Add(CommandButton_Trial);
            tabPageLicenses.Controls.Add(Label27);
            tabPageLicenses.Controls.Add(CommandButton_buy);
            tabPageLicenses.Controls.Add(CommandButton_unlink);
            tabPageLicenses.Controls.Add(CommandButton4);
            tabPageLicenses.Controls.Add(Label31);
            tabPageLicenses.Controls.Add(CommandButton_admin);
            tabPageLicenses.Controls.Add(Label_antigocapadmin);
            tabPageLicenses.Controls.Add(CommandButton1);
            tabPageLicenses.Location = new Point(4, 24);
            tabPageLicenses.Name = "tabPageLicenses";
            tabPageLicenses.Padding = new Padding(3);
            tabPageLicenses.Size = new Size(450, 612);
            tabPageLicenses.TabIndex = 0;
            tabPageLicenses.Text = "Licenses";
            tabPageLicenses.UseVisualStyleBackColor = true;

            tabPageTools.Controls.Add(CommandButton3);
            tabPageTools.Controls.Add(CommandButton2);
            tabPageTools.Controls.Add(CommandButton5);
            tabPageTools.Controls.Add(CommandButton6);
            tabPageTools.Controls.Add(Label_EULA);
            tabPageTools.Location = new Point(4, 24);
            tabPageTools.Name = "tabPageTools";
            tabPageTools.Padding = new Padding(3);
            tabPageTools.Size = new Size(450, 612);
            tabPageTools.TabIndex = 1;
            tabPageTools.Text = "Tools";
            tabPageTools.UseVisualStyleBackColor = true;

            Label_IsActivated.AutoSize = true;
            Label_IsActivated.Font = new Font("Segoe UI", 9.75f, FontStyle.Bold);
            Label_IsActivated.ForeColor = Color.Red;
            Label_IsActivated.Location = new Point(14, 14);
            Label_IsActivated.Name = "Label_IsActivated";
            Label_IsActivated.Size = new Size(99, 17);
            Label_IsActivated.TabIndex = 0;
            Label_IsActivated.Text = "License status";

            Label28.AutoSize = true;
            Label28.Cursor = Cursors.Hand;
            Label28.Font = new Font("Segoe UI", 9.75f, FontStyle.Bold | FontStyle.Italic);
            Label28.ForeColor = Color.Red;
            Label28.Location = new Point(376, 14);
            Label28.Name = "Label28";
            Label28.Size = new Size(56, 17);
            Label28.TabIndex = 1;
            Label28.Text = "Tutorial";
            Label28.Click += Label28_Click;

            Label_expires.AutoSize = true;
            Label_expires.Location = new Point(14, 52);
            Label_expires.Name = "Label_expires";
            Label_expires.Size = new Size(0, 15);
            Label_expires.TabIndex = 2;

            Label29.AutoSize = true;
            Label29.Cursor = Cursors.Hand;
            Label29.Font = new Font("Segoe UI", 7.5f);
            Label29.Location = new Point(200, 92);
            Label29.Name = "Label29";
            Label29.Size = new Size(95, 13);
            Label29.TabIndex = 3;
            Label29.Text = "Use AutoCad Login";
            Label29.Click += Label29_Click;

            Label26.AutoSize = true;
            Label26.Font = new Font("Segoe UI", 7.5f);
            Label26.Location = new Point(352, 92);
            Label26.Name = "Label26";
            Label26.Size = new Size(80, 13);
            Label26.TabIndex = 4;
            Label26.Text = "Case insensitive";

            Label21.AutoSize = true;
            Label21.Location = new Point(8, 114);
            Label21.Name = "Label21";
            Label21.Size = new Size(38, 15);
            Label21.TabIndex = 5;
            Label21.Text = "User:";

            TextBox_user.Location = new Point(190, 110);
            TextBox_user.Name = "TextBox_user";
            TextBox_user.Size = new Size(244, 23);
            TextBox_user.TabIndex = 6;
            TextBox_user.TextChanged += TextBox_user_TextChanged;

            CommandButton_SendKey.Enabled = false;
            CommandButton_SendKey.Location = new Point(190, 140);
            CommandButton_SendKey.Name = "CommandButton_SendKey";
            CommandButton_SendKey.Size = new Size(244, 28);
            CommandButton_SendKey.TabIndex = 7;
            CommandButton_SendKey.Text = "Send verification code to email";
            CommandButton_SendKey.UseVisualStyleBackColor = true;
            CommandButton_SendKey.Click += CommandButton_SendKey_Click;

            Label10.AutoSize = true;
            Label10.Location = new Point(8, 186);
            Label10.Name = "Label10";
            Label10.Size = new Size(72, 15);
            Label10.TabIndex = 8;
            Label10.Text = "License Key:";

            Label30.AutoSize = true;
            Label30.Cursor = Cursors.Hand;
            Label30.Font = new Font("Segoe UI", 11f, FontStyle.Bold);
            Label30.Location = new Point(408, 180);
            Label30.Name = "Label30";
            Label30.Size = new Size(28, 20);
            Label30.TabIndex = 9;
            Label30.Text = "👁";
            Label30.MouseDown += Label30_MouseDown;
            Label30.MouseUp += Label30_MouseUp;

            TextBox_key.Enabled = false;
            TextBox_key.Font = new Font("Segoe UI", 12f);
            TextBox_key.Location = new Point(14, 206);
            TextBox_key.Name = "TextBox_key";
            TextBox_key.Size = new Size(420, 29);
            TextBox_key.TabIndex = 10;
            TextBox_key.UseSystemPasswordChar = true;
            TextBox_key.TextChanged += TextBox_key_TextChanged;

            CommandButton_validate.Enabled = false;
            CommandButton_validate.Font = new Font("Segoe UI", 9.75f, FontStyle.Bold);
            CommandButton_validate.Location = new Point(14, 252);
            CommandButton_validate.Name = "CommandButton_validate";
            CommandButton_validate.Size = new Size(420, 42);
            CommandButton_validate.TabIndex = 11;
            CommandButton_validate.Text = "Validate";
            CommandButton_validate.UseVisualStyleBackColor = true;
            CommandButton_validate.Click += CommandButton_validate_Click;

            CommandButton_Trial.Enabled = false;
            CommandButton_Trial.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            CommandButton_Trial.Location = new Point(38, 322);
            CommandButton_Trial.Name = "CommandButton_Trial";
            CommandButton_Trial.Size = new Size(166, 42);
            CommandButton_Trial.TabIndex = 12;
            CommandButton_Trial.Text = "Request Trial...";
            CommandButton_Trial.UseVisualStyleBackColor = true;
            CommandButton_Trial.Click += CommandButton_Trial_Click;

            Label27.AutoSize = true;
            Label27.Font = new Font("Segoe UI", 7.5f);
            Label27.Location = new Point(38, 368);
            Label27.Name = "Label27";
            Label27.Size = new Size(95, 13);
            Label27.TabIndex = 13;
            Label27.Text = "Starts immediately";

            CommandButton_buy.Enabled = false;
            CommandButton_buy.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            CommandButton_buy.Location = new Point(258, 322);
            CommandButton_buy.Name = "CommandButton_buy";
            CommandButton_buy.Size = new Size(166, 42);
            CommandButton_buy.TabIndex = 14;
            CommandButton_buy.Text = "Buy a license...";
            CommandButton_buy.UseVisualStyleBackColor = true;
            CommandButton_buy.Click += CommandButton_buy_Click;

            CommandButton_unlink.Enabled = false;
            CommandButton_unlink.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            CommandButton_unlink.ForeColor = Color.Red;
            CommandButton_unlink.Location = new Point(38, 396);
            CommandButton_unlink.Name = "CommandButton_unlink";
            CommandButton_unlink.Size = new Size(166, 48);
            CommandButton_unlink.TabIndex = 15;
            CommandButton_unlink.Text = "Disconect license...";
            CommandButton_unlink.UseVisualStyleBackColor = true;
            CommandButton_unlink.Click += CommandButton_unlink_Click;

            CommandButton4.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            CommandButton4.Location = new Point(258, 396);
            CommandButton4.Name = "CommandButton4";
            CommandButton4.Size = new Size(166, 58);
            CommandButton4.TabIndex = 16;
            CommandButton4.Text = "Get remote activation code\r\n(Claim code)";
            CommandButton4.UseVisualStyleBackColor = true;
            CommandButton4.Click += CommandButton4_Click;

            Label31.AutoSize = true;
            Label31.Cursor = Cursors.Hand;
            Label31.Font = new Font("Segoe UI", 9.75f, FontStyle.Bold | FontStyle.Italic);
            Label31.ForeColor = Color.BlueViolet;
            Label31.Location = new Point(428, 404);
            Label31.Name = "Label31";
            Label31.Size = new Size(15, 17);
            Label31.TabIndex = 17;
            Label31.Text = "?";
            Label31.Click += Label31_Click;

            CommandButton_admin.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            CommandButton_admin.Location = new Point(38, 478);
            CommandButton_admin.Name = "CommandButton_admin";
            CommandButton_admin.Size = new Size(166, 48);
            CommandButton_admin.TabIndex = 18;
            CommandButton_admin.Text = "Licenses management...";
            CommandButton_admin.UseVisualStyleBackColor = true;
            CommandButton_admin.Click += CommandButton_admin_Click;

            Label_antigocapadmin.AutoSize = true;
            Label_antigocapadmin.Font = new Font("Segoe UI", 7.5f);
            Label_antigocapadmin.Location = new Point(38, 530);
            Label_antigocapadmin.Name = "Label_antigocapadmin";
            Label_antigocapadmin.Size = new Size(92, 13);
            Label_antigocapadmin.TabIndex = 19;
            Label_antigocapadmin.Text = "Antigo CapAdmin";
            Label_antigocapadmin.Visible = false;

            CommandButton1.Font = new Font("Segoe UI", 9f, FontStyle.Bold);
            CommandButton1.Location = new Point(258, 478);
            CommandButton1.Name = "CommandButton1";
            CommandButton1.Size = new Size(166, 48);
            CommandButton1.TabIndex = 20;
            CommandButton1.Text = "Exit";
            CommandButton1.UseVisualStyleBackColor = true;
            CommandButton1.Click += CommandButton1_Click;

            // Tools tab
            CommandButton3.Location = new Point(38, 30);
            CommandButton3.Name = "CommandButton3";
            CommandButton3.Size = new Size(180, 44);
            CommandButton3.TabIndex = 0;
            CommandButton3.Text = "Unload ElbeRel...";
            CommandButton3.UseVisualStyleBackColor = true;
            CommandButton3.Click += CommandButton3_Click;

            CommandButton2.Location = new Point(38, 90);
            CommandButton2.Name = "CommandButton2";
            CommandButton2.Size = new Size(180, 44);
            CommandButton2.TabIndex = 1;
            CommandButton2.Text = "System reset...";
            CommandButton2.UseVisualStyleBackColor = true;
            CommandButton2.Click += CommandButton2_Click;

            CommandButton5.Location = new Point(38, 150);
            CommandButton5.Name = "CommandButton5";
            CommandButton5.Size = new Size(180, 44);
            CommandButton5.TabIndex = 2;
            CommandButton5.Text = "Uninstall ElbeRel...";
            CommandButton5.UseVisualStyleBackColor = true;
            CommandButton5.Click += CommandButton5_Click;

            CommandButton6.Location = new Point(38, 210);
            CommandButton6.Name = "CommandButton6";
            CommandButton6.Size = new Size(180, 44);
            CommandButton6.TabIndex = 3;
            CommandButton6.Text = "Request educational license...";
            CommandButton6.UseVisualStyleBackColor = true;
            CommandButton6.Click += CommandButton6_Click;

            Label_EULA.AutoSize = true;
            Label_EULA.Cursor = Cursors.Hand;
            Label_EULA.ForeColor = Color.Blue;
            Label_EULA.Location = new Point(38, 280);
            Label_EULA.Name = "Label_EULA";
            Label_EULA.Size = new Size(160, 15);
            Label_EULA.TabIndex = 4;
            Label_EULA.Text = "Read user agreement (EULA)";
            Label_EULA.Click += Label_EULA_Click;

            AutoScaleDimensions = new SizeF(7f, 15f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(474, 656);
            Controls.Add(tabControl1);
            Font = new Font("Segoe UI", 9f);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ElberelLicenseForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "CadCad Account & License Manager";
            Load += ElberelLicenseForm_Load;
            tabControl1.ResumeLayout(false);
            tabPageLicenses.ResumeLayout(false);
            tabPageLicenses.PerformLayout();
            tabPageTools.ResumeLayout(false);
            tabPageTools.PerformLayout();
            ResumeLayout(false);
        }
    }
}
