/*
 * Builds an about dialog entirely in code, with fixed positions inside a 400 by 147 client area,
 * and fills the name, version and licence lines from the shared StaticVariables. The Loading
 * setter writes to a third label and repaints it at once, so the box can report progress while it
 * serves as a splash screen. The System Info button shows the OS, runtime version and process
 * bitness in a message box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RenleZa
{
    /// <summary>
    /// About box: program name and version, to whom it is licensed (or that it is not), and a
    /// line that tells what is loading while the box serves as a splash screen.
    /// </summary>
    public class FormAbout : Form
    {
        public Button btnOK;
        public Button btnSystemInfo;
        private Label lblName;
        private Label lblLicence;
        private Label lblLoading;

        public FormAbout(StaticVariables staticVariables)
        {
            int language = staticVariables.language;
            lblName = new Label();
            lblName.Font = new Font(Font.FontFamily, 14F, FontStyle.Bold);
            lblName.Text = staticVariables.settings.NAME_VERSION;
            lblName.SetBounds(12, 12, 376, 30);
            lblLicence = new Label();
            // Trial and Unregistered show the registration type itself, split into words; any
            // other type shows "Licensed to: " followed by the registered name.
            lblLicence.Text = staticVariables.regType == RegistrationType.Trial || staticVariables.regType == RegistrationType.Unregistered
                ? LP.SplitWords(staticVariables.regType.ToString())
                : LP.Text(language, LanguageItem.LicensedTo) + ": " + staticVariables.regName;
            lblLicence.SetBounds(12, 50, 376, 20);
            lblLoading = new Label();
            lblLoading.SetBounds(12, 80, 376, 20);
            btnSystemInfo = new Button();
            btnSystemInfo.Text = "System Info";
            btnSystemInfo.SetBounds(200, 110, 90, 25);
            btnSystemInfo.Click += new EventHandler(btnSystemInfo_Click);
            btnOK = new Button();
            btnOK.Text = "OK";
            // A button with a DialogResult closes a modally shown form with that result, and
            // AcceptButton below lets Enter press it.
            btnOK.DialogResult = DialogResult.OK;
            btnOK.SetBounds(298, 110, 90, 25);
            Controls.AddRange(new Control[] { lblName, lblLicence, lblLoading, btnSystemInfo, btnOK });
            AcceptButton = btnOK;
            Text = LP.SplitWords("HelpAbout") + " " + staticVariables.settings.NAME;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(400, 147);
        }

        /// <summary>
        /// What the program is loading, shown while the box is a splash screen.
        /// </summary>
        public string Loading
        {
            set
            {
                lblLoading.Text = value;
                // Update paints the label now instead of waiting for a paint message, so the text
                // shows even while the calling thread is busy loading.
                lblLoading.Update();
            }
        }

        private void btnSystemInfo_Click(object sender, EventArgs e)
        {
            // Is64BitProcess describes this process, not the operating system, so a 32-bit process
            // on a 64-bit OS reports 32.
            MessageBox.Show(this, Environment.OSVersion + "\n.NET " + Environment.Version + "\n" + (Environment.Is64BitProcess ? "64" : "32") + " bit", btnSystemInfo.Text);
        }
    }
}
