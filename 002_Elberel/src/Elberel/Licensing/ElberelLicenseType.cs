namespace ElbeRel.Licensing;

// Domínio de acesso das licenças do CADCap — o `ElberelLicenseTypes` na
// config ("Free ElbeRel", "Urbano ElbeRel", "Rodoviario_ElbeRel",
// "CapSign_ElbeRel") do form legado (source/gui/FormLicense.cs).
// "Urbano_Elberel" aparece ad.hoc só em buildLicenseString.
public enum ElberelLicenseType
{
    Free_Elberel = 0,
    Trial = 1,
    Urbano_Elberel = 2,
    Rodoviario_Elberel = 4,
    CapSign_Elberel = 8,
}
