namespace ElbeRel.Licensing;

// Estado da label "isActivated" do form de licença (source/gui/FormLicense.cs):
// a cor escolhe pelo login e pelo tipo da licença — vermelho se não logado,
// laranja para free, azul para pago. O presenter decide o estado e
// a cor é DETALHE DA UI no adapter (índice resolvido em ARGB por ele).
public enum LicenseFormState
{
    NotLoggedRed,   // login == 0  → FromArgb(192,0,0)
    FreeOrange,     // login != 0, type == 0  → FromArgb(192,64,0)
    PaidBlue,       // login != 0, type != 0  → FromArgb(0,82,157)
}
