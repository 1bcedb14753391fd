namespace elberel.ini
{
    /// <summary>Which installation the updater refreshes: the server's file set (Cad), the extension of the
    /// session-held files that may be skipped when locked (Ext), and the host's name for the log (App).</summary>
    public sealed class CadInfo
    {
        public string Cad { get; set; }
        public string Ext { get; set; }
        public string App { get; set; }
    }
}
