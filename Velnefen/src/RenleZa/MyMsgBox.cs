/*
 * Builds and shows the program's message boxes. Each public method joins a localized LP.Text
 * prefix, a file or folder name and the exception message with line breaks, then hands the text to
 * Show. Show uses settings.NAME_VERSION as the caption and gives the box an OK button. If
 * MessageBox.Show fails there, the exception is sent to the trace through ErrorBoxDev instead of
 * reaching the caller.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace RenleZa
{
    /// <summary>
    /// Message boxes of the programs. ErrorBoxDev reports an unexpected fault to the trace
    /// output only; the others show a box over the owner, texts in the language of the
    /// StaticVariables passed.
    /// </summary>
    public static class MyMsgBox
    {
        public static void ErrorBoxDev(Exception ex)
        {
            Trace.WriteLine(ex.ToString());
        }

        /// <summary>
        /// Both overloads that take an owner end in the one-argument ErrorBoxDev, so owner and
        /// staticVariables do not affect the output.
        /// </summary>
        public static void ErrorBoxDev(IWin32Window owner, Exception ex)
        {
            ErrorBoxDev(ex);
        }

        public static void ErrorBoxDev(IWin32Window owner, Exception ex, StaticVariables staticVariables)
        {
            ErrorBoxDev(ex);
        }

        public static void ErrorBox(IWin32Window owner, Exception ex, StaticVariables staticVariables)
        {
            Show(owner, ex.Message, staticVariables, MessageBoxIcon.Error);
        }

        public static void ErrorBox(IWin32Window owner, Exception ex, LanguageItem message, StaticVariables staticVariables)
        {
            // The box shows two lines: the localized text of message, then ex.Message.
            Show(owner, LP.Text(staticVariables.language, message) + "\n" + ex.Message, staticVariables, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Tells that the file could not be opened.
        /// </summary>
        public static void ErrorBoxOpen(IWin32Window owner, string fileName, StaticVariables staticVariables)
        {
            // The box shows two lines: the localized failure text, then the file name.
            Show(owner, LP.Text(staticVariables.language, LanguageItem.MSG_OPEN_FAILED) + "\n" + fileName, staticVariables, MessageBoxIcon.Error);
        }

        public static void ErrorBoxOpen(IWin32Window owner, Exception ex, string fileName, StaticVariables staticVariables)
        {
            // The same two lines as the overload above, with ex.Message added as a third line.
            Show(owner, LP.Text(staticVariables.language, LanguageItem.MSG_OPEN_FAILED) + "\n" + fileName + "\n" + ex.Message, staticVariables, MessageBoxIcon.Error);
        }

        public static void ErrorBoxSave(IWin32Window owner, Exception ex, string fileName, StaticVariables staticVariables)
        {
            Show(owner, LP.Text(staticVariables.language, LanguageItem.MSG_SAVE_FAILED) + "\n" + fileName + "\n" + ex.Message, staticVariables, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Tells that the folder holds no images.
        /// </summary>
        public static void ErrorBoxNoImages(IWin32Window owner, string folder, StaticVariables staticVariables)
        {
            // This box uses the Warning icon; every other box shown through Show uses Error.
            Show(owner, LP.Text(staticVariables.language, LanguageItem.MSG_NO_IMAGES) + "\n" + folder, staticVariables, MessageBoxIcon.Warning);
        }

        public static DialogResult AskYesNo(IWin32Window owner, string question, StaticVariables staticVariables)
        {
            // This call does not go through Show, so an exception from MessageBox.Show reaches the
            // caller. With YesNo buttons the result is Yes or No.
            return MessageBox.Show(owner, question, staticVariables.settings.NAME_VERSION, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        private static void Show(IWin32Window owner, string text, StaticVariables staticVariables, MessageBoxIcon icon)
        {
            try
            {
                MessageBox.Show(owner, text, staticVariables.settings.NAME_VERSION, MessageBoxButtons.OK, icon);
            }
            catch (Exception ex)
            {
                // Keeps a failure while showing a report from spreading to the code that asked for
                // the report.
                ErrorBoxDev(ex);
            }
        }
    }
}
