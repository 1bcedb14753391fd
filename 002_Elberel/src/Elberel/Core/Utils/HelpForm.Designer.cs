namespace ElbeRel.Core.Utils
{
    partial class HelpForm
    {
        private System.ComponentModel.IContainer components = null;
    }
}
