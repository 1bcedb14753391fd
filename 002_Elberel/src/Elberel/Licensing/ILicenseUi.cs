using ElbeRel.Cad;

namespace ElbeRel.Licensing;

// Porta do `FormLicense` para o host (o `CapUi` do widget): licença não é
// comando CAD, então estende `ICadUi` só com os verbos que o form precisa do
// ambiente — conectividade no boot, o específico de gerenciamento de licença e
// a URL do website (o tempo do login, antes no widget, agora é do presenter).
// O widget estende o `CapUi` — NÃO o Core, pois `OpenLicenseManager` abre o
// `CADCapLicense.FormCapLicense`, assembly do host (Core não pode referenciar).
public interface ILicenseUi : ICadUi
{
    // `cadUi.isInternetConnected()` do `FormLicense.IsActivated`.
    bool IsInternetConnected();

    // `new CADCapLicense.FormCapLicense()` + `ShowDialog()` do botão Buy do
    // `FormLicense`.
    void OpenLicenseManager();

    // Msg de 3 botões do Validate do `FormLicense` — devolve o
    // `DialogResult` (`crossButtonIs` é o retorno do X, hoje sempre Yes).
    int Msg3(string message, string button1, string button2, string button3, int crossButtonIs);

    // `cadUi.ShowURLBrowser(url, w, h)` do `FormLicense.Buy`.
    void OpenWebsite(string url);
}
