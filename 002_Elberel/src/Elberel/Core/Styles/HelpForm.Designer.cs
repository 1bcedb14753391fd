namespace ElbeRel.Core.Styles {
    partial class HelpForm {
        private System.ComponentModel.IContainer components = null;
    }
}
