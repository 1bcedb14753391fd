namespace ElbeRel.Resources
{
    // Interface texts the style editor reads.
    public static class Strings
    {
        public const string btnSave = "Salvar";
        public const string openAnotherFile = "abrir outro arquivo";
    }

    public static class Constants
    {
        public const string Message = "Mensagem";
    }
}
