/*
 * Builds a small fixed-size dialog in code with a label, a text box and OK and Cancel buttons. The
 * caller sets the texts through Init, may preset the name through FractalName, shows the dialog,
 * and reads FractalName back after it closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenleZa;

namespace FractalLibrary
{
    /// <summary>
    /// Asks the name under which the current fractal is added to the favourites.
    /// </summary>
    public class FractalNameForm : Form
    {
        private Label lblName = new Label();
        private TextBox txtName = new TextBox();
        private Button btnOK = new Button();
        private Button btnCancel = new Button();

        public FractalNameForm()
        {
            // Layout is suspended while the controls are placed and resumed without a forced
            // layout pass, since every position and size is set by hand.
            this.SuspendLayout();
            lblName.Location = new Point(8, 12);
            lblName.Size = new Size(80, 20);
            txtName.Location = new Point(92, 10);
            txtName.Size = new Size(220, 20);
            btnOK.Location = new Point(156, 42);
            btnOK.Size = new Size(75, 24);
            btnOK.Text = "OK";
            // Setting DialogResult on each button closes the modal dialog with that result when it
            // is clicked, with no click handler; AcceptButton and CancelButton below map Enter and
            // Escape to them.
            btnOK.DialogResult = DialogResult.OK;
            btnCancel.Location = new Point(237, 42);
            btnCancel.Size = new Size(75, 24);
            btnCancel.DialogResult = DialogResult.Cancel;
            this.Controls.AddRange(new Control[] { lblName, txtName, btnOK, btnCancel });
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
            this.ClientSize = new Size(320, 74);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Until Init runs, the label and the Cancel button have no text; the OK button keeps its
        /// fixed text in every language.
        /// </summary>
        public void Init(int language)
        {
            LP lp = new LP(language);
            this.Text = lp.MenuName(EffectType.AddToFavorites);
            lblName.Text = lp.Text(LanguageItem.Name);
            btnCancel.Text = lp.Text(LanguageItem.Cancel);
        }

        public string FractalName
        {
            get { return txtName.Text; }
            set { txtName.Text = value; }
        }
    }
}
