namespace ElbeRel.Licensing;

// Superfície view-facing do form de licença (`FormLicense.cs`). Expõe estado
// e animações como dados/verbos para o Core (presenter) manipular o widget sem
// tocar Winforms nem assemblies DLL do host — fronteira FROZEN (phase-09, II.2).
// O habilitado (Enabled) de cada controle segue o mapeamento do form original:
//   btnActivate        ← populateButton   |  btnBuy   ← buyButton
//   btnTrial           ← trialButton      |  btnUnlink ← unlinkButton
//   btnSendKey         ← sendKeyButton    |  textKey  ← textBoxKey
public interface ILicenseFormView
{
    string UserText { get; }
    void SetExpires(string text);
    void SetIsActivated(string text, LicenseFormState state);
    void SetUser(string text, bool locked);
    void SetSendKeyEnabled(bool enabled);
    void SetKeyEnabled(bool enabled);
    void ClearKey();
    void SetValidateEnabled(bool enabled);
    void SetUnlinkEnabled(bool enabled);
    void SetBuyEnabled(bool enabled);
    void SetTrialEnabled(bool enabled);
}
