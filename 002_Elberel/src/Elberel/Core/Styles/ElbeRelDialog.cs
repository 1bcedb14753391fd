using System;
using System.Windows.Forms;

namespace ElbeRel.Core.Styles
{
    /// <summary>
    /// Manages ElbeRel custom dialog boxes.
    /// </summary>
    public static class ElbeRelDialog
    {
        /// <summary>
        /// Shows the form modally: centered on the active visible form when there is one;
        /// otherwise through <see cref="ModalShower"/> if it handles the form, else centered on screen.
        /// </summary>
        private static void ShowModal(Form form)
        {
            var owner = Form.ActiveForm;
            if (owner != null && owner != form && owner.Visible)
            {
                form.StartPosition = FormStartPosition.CenterParent;
                form.ShowDialog(owner);
            }
            else
            {
                if (ModalShower != null)
                {
                    try
                    {
                        if (ModalShower(form)) return;
                    }
                    catch
                    {
                    }
                }
                form.StartPosition = FormStartPosition.CenterScreen;
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Shows the custom one-button dialog box (OK).
        /// </summary>
        public static void ShowOk(string message, string title = "", DialogType dialogType = DialogType.Info)
        {
            using var form = new ElbeRelDialogForm(message, title, false, dialogType);
            ShowModal(form);
        }

        /// <summary>Show a debug-only OK dialog titled "DEBUGGING" (shown only on the developer machine).</summary>
        public static void ShowOkDev(string message)
        {
            if (!DevMode.IsMelranor) return;
            using var form = new ElbeRelDialogForm(message, "DEBUGGING", false, DialogType.Admin);
            ShowModal(form);
        }

        /// <summary>
        /// Shows the custom two-state dialog box (OK, Cancel).
        /// </summary>
        /// <param name="message">The dialog's message.</param>
        /// <param name="title">The dialog's title.</param>
        /// <param name="dialogType">The type of the dialog.</param>
        /// <returns>
        /// True if the user pressed OK, false if the user pressed Cancel or if the user closed 
        /// the dialog pressing the X (close) button.
        /// </returns>
        public static bool ShowYesNo(string message, string title = "", DialogType dialogType = DialogType.Info)
        {
            using (var form = new ElbeRelDialogForm(message, title, true, dialogType))
            {
                ShowModal(form);
                return form.Result;
            }
        }

        /// <summary>
        /// Shows the custom three-state dialog box.
        /// </summary>
        /// <param name="message">The dialog's message.</param>
        /// <param name="button1">The text on button 1.</param>
        /// <param name="button2">The text on button 2.</param>
        /// <param name="button3">The text on button 3.</param>
        /// <param name="crossButtonIs">The action of the cross button (1, 2 or 3).</param>
        /// <param name="title">The dialog's text.</param>
        /// <param name="dialogType">The type of the dialog.</param>
        /// <returns>
        /// The button that the user selected: 1, 2 or 3. A user selection through CrossButtonIs 
        /// is considered.
        /// </returns>
        public static int ShowThree(string message, string button1, string button2, string button3, 
                                    int crossButtonIs, string title = "", DialogType dialogType = DialogType.Info)
        {

            using (var form = new ElbeRelDialogForm(message, title, false, dialogType))
            {
                form.SetupThree(button1, button2, button3, crossButtonIs);
                ShowModal(form);
                return form.Answer;
            }

        }

        /// <summary>
        /// The kind of dialog being shown.
        /// </summary>
        public enum DialogType
        {
            Info,
            Warning,
            Educative,
            Orientation,
            Error,
            Cap,
            Admin,
        }

        /// <summary>
        /// Optional host hook used when there is no visible active form; returns true when it
        /// has shown the dialog itself.
        /// </summary>
        public static Func<Form, bool>? ModalShower;
    }
}
